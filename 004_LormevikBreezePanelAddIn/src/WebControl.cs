using System;
using System.ComponentModel;
using System.Linq;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Web;
using Lormevik.BreezePanel.AddIn.Objects;
using Lormevik.BreezePanel.AddIn.UtilWord;
using Lormevik.BreezePanel.Shared;
using BetterWebBrowser = Lormevik.BreezePanel.Excel2010.BetterWebBrowser;
using WebBrowserNavigateErrorEventArgs = Lormevik.BreezePanel.Excel2010.WebBrowserNavigateErrorEventArgs;
using WebBrowserNavigateErrorEventHandler = Lormevik.BreezePanel.Excel2010.WebBrowserNavigateErrorEventHandler;


namespace Lormevik.BreezePanel.AddIn
{
    /// <summary>
    /// Web browser user control with embeded script support
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(true)] // Visible for scripting
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")] // Full trust OM actions.
    public class WebControl : UserControl
    {

        private static SelectionInformation _lastSelectionInformation;

        private Uri _serverUri;

        private System.ComponentModel.IContainer components = null;
        private BetterWebBrowser BetterWebBrowserControl;
      
        #region Events

        /// <summary>
        /// Successful login event handler
        /// </summary>
        /// <param name="isNtlm">Returns weather configured to authenticate with Windows Authentication or Forms Based Authentication. Possible values are (Windows, Forms) </param>
        public delegate void LoginSuccessEventHandler(string isNtlm);

        /// <summary>
        /// A successful login event
        /// </summary>
        public event LoginSuccessEventHandler LoginSuccess;

        /// <summary>
        /// Failed login event handler
        /// </summary>
        /// <param name="message">Returns the failue message</param>
        public delegate void LoginFailedEventHandler(string message);

        /// <summary>
        /// A login event failure
        /// </summary>
        public event LoginFailedEventHandler LoginFailed;

        public delegate void DisplayTrustedProvidersEventHandler(string providers);
        public event DisplayTrustedProvidersEventHandler DisplayTrustedProviders;

        #endregion

        public WebControl()
        {
            InitializeComponent();
            BetterWebBrowserControl.NavigateError += BetterWebBrowserControl_NavigateError;
            BetterWebBrowserControl.Navigated += new WebBrowserNavigatedEventHandler(BetterWebBrowserControl_Navigated);
        }

        /// <summary>
        /// The main intialize method
        /// </summary>
        /// <param name="serverUrl">The site url to navigate to</param>
        /// <param name="username">Non encrypted username</param>
        /// <param name="password">Non encrypted password</param>
        /// <param name="addInVersion">The current add version for security caching</param>
        public void LoadWeb(string serverUrl, string username, string password, string addInVersion, string trustedProviderName, string serviceTokenUrl, string relyingParty)
        {
            try
            {
                string url = serverUrl + "/_layouts/Lormevik.BreezePanel/Login.aspx";

                Uri.TryCreate(serverUrl, UriKind.Absolute, out _serverUri);

                string encryptedServerUrl = HttpUtility.UrlEncode(Lormevik.Breeze.Encrypt.EncryptionManager.EncryptSHA512(serverUrl));
                string encryptedUsername = HttpUtility.UrlEncode(Lormevik.Breeze.Encrypt.EncryptionManager.EncryptSHA512(username));
                string encrtyptedPassword = HttpUtility.UrlEncode(Lormevik.Breeze.Encrypt.EncryptionManager.EncryptSHA512(password));
                string encryptedAddInVersion = HttpUtility.UrlEncode(Lormevik.Breeze.Encrypt.EncryptionManager.EncryptSHA512(addInVersion));

                string encryptedProviderName = HttpUtility.UrlEncode(Lormevik.Breeze.Encrypt.EncryptionManager.EncryptSHA512(trustedProviderName));
                string encryptedServiceTokenUrl = HttpUtility.UrlEncode(Lormevik.Breeze.Encrypt.EncryptionManager.EncryptSHA512(serviceTokenUrl));
                string encryptedRelyingParty = HttpUtility.UrlEncode(Lormevik.Breeze.Encrypt.EncryptionManager.EncryptSHA512(relyingParty));

                string formData = "" +
                  "Server=" + encryptedServerUrl + "&" +
                  "Username=" + encryptedUsername + "&" +
                  "Password=" + encrtyptedPassword + "&" +
                  "Version=" + encryptedAddInVersion + "&" +
                  "ProviderName=" + encryptedProviderName + "&" +
                  "ServiceTokenUrl=" + encryptedServiceTokenUrl + "&" +
                  "RelyingParty=" + encryptedRelyingParty;

                if (string.IsNullOrEmpty(trustedProviderName) || trustedProviderName.ToLower() == "forms")
                {
                    BetterWebBrowserControl.Navigate(url, null, System.Text.Encoding.UTF8.GetBytes(formData), "Content-Type: application/x-www-form-urlencoded\r\n");
                }
                else
                {
                    string landingUrl = string.Empty;
                    BetterWebBrowserControl.Visible = false;                    

                    //Check if this is a refresh
                    if (BetterWebBrowserControl.Document == null || BetterWebBrowserControl.Document.Cookie == null)
                    {
                        //Not a refresh as no cookie collection yet                        
                        landingUrl = string.Format("{0}/_trust/default.aspx?trust={1}&ReturnUrl=/_layouts/Authenticate.aspx?source={2}", serverUrl, trustedProviderName, serverUrl + "/_layouts/Lormevik.BreezePanel/Home.aspx?firstLanding=yes");
                    }
                    else
                    {
                        string[] breezecookies = BetterWebBrowserControl.Document.Cookie.Split(';');

                        //The issue to is that SharePoint does not seem to always clear the federated cookie on refresh which means we go straight to the
                        //site even when the user is logged off.

                        //We are checking for federated cookies to see if a user is logged in.
                        string fedAuthCookie = breezecookies.FirstOrDefault(x => x.Contains("FedAuth"));

                        if (fedAuthCookie == null)
                        {
                            landingUrl = string.Format("{0}/_trust/default.aspx?trust={1}&ReturnUrl=/_layouts/Authenticate.aspx?source={2}", serverUrl, trustedProviderName,
                                serverUrl + "/_layouts/Lormevik.BreezePanel/Home.aspx?firstLanding=yes");
                        }
                        else
                        {
                            // Federated cookie exists but may we be logging off so look at users email cookie to determine non-login
                            string breezeUserEmailCookie = breezecookies.FirstOrDefault(x => x.Contains("BreezeUserEmail"));
                            string breezeUserEmail = string.Empty;

                            if (!string.IsNullOrEmpty(breezeUserEmailCookie))
                            {
                                if (breezeUserEmailCookie.Split('=').Length == 2)
                                {
                                    // index 0 = name
                                    // index 1 = value
                                    breezeUserEmail = breezeUserEmailCookie.Split('=')[1];
                                }
                            }

                            if (!string.IsNullOrEmpty(breezeUserEmail))
                            {
                                // Redirect to the Home page
                                landingUrl = string.Format(serverUrl + "/_layouts/Lormevik.BreezePanel/Home.aspx?firstLanding=yes");
                            }
                            else
                            {
                                // Redirect to the trusted provider login
                                landingUrl = string.Format("{0}/_trust/default.aspx?trust={1}&ReturnUrl=/_layouts/Authenticate.aspx?source={2}", serverUrl, trustedProviderName,
                                    serverUrl + "/_layouts/Lormevik.BreezePanel/Home.aspx?firstLanding=yes");
                            }
                            
                        }                        
                    }

                    BetterWebBrowserControl.Navigate(landingUrl);
                }

                BetterWebBrowserControl.DocumentCompleted -= BetterWebBrowserControl_DocumentCompleted;
                BetterWebBrowserControl.DocumentCompleted += BetterWebBrowserControl_DocumentCompleted;
                BetterWebBrowserControl.ObjectForScripting = this;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Breeze Panel");
            }
        }

        #region Browser Event Handlers
        /// <summary>
        /// Event to handle after the html page has loaded
        /// </summary>
        void BetterWebBrowserControl_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            BetterWebBrowserControl.ObjectForScripting = IsServerPage(e.Url) ? this : null;

            if (BetterWebBrowserControl.Document.Url.ToString().ToLower().Contains("/pages/welcome.aspx"))
            {
                BetterWebBrowserControl.Navigate(string.Format(BetterWebBrowserControl.Document.Url.Scheme + "://" + BetterWebBrowserControl.Document.Url.Authority + "/_layouts/Lormevik.BreezePanel/Home.aspx?firstLanding=yes"));
            }

            BetterWebBrowserControl.Visible = true;
        }

        /// <summary>
        /// Event to handle document completed
        /// </summary>
        void BetterWebBrowserControl_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            BetterWebBrowserControl.Visible = true;
            if (BetterWebBrowserControl.Document != null)
            {
                BetterWebBrowserControl.Document.Focusing -= new HtmlElementEventHandler(Document_Focusing);
                BetterWebBrowserControl.Document.Focusing += new HtmlElementEventHandler(Document_Focusing);

                if (BetterWebBrowserControl.Document.Url.ToString().ToLower().Contains("wsignout1.0"))
                {
                    Uri myUri = new Uri(BetterWebBrowserControl.Document.Url.ToString());
                    string wreply = HttpUtility.ParseQueryString(myUri.Query).Get("wreply");

                    if (!string.IsNullOrEmpty(wreply))
                    {
                        BetterWebBrowserControl.Navigate(wreply);
                    }
                }
            }
        }

        /// <summary>
        /// Event to handle when the browser navigates to the login page but the AddIn provided username or password was invalid
        /// </summary>
        void BetterWebBrowserControl_NavigateError(object sender, WebBrowserNavigateErrorEventArgs e)
        {
            BetterWebBrowserControl.Visible = true;
            int queryIndex = e.Url.IndexOf('?');
            string url = queryIndex >= 0 ? e.Url.Substring(0, queryIndex) : e.Url;
            OnLoginFailed("Cannot navigate to " + url);
        }
        #endregion

        private bool IsServerPage(Uri pageUrl)
        {
            return pageUrl != null && _serverUri != null && pageUrl.IsAbsoluteUri &&
                Uri.Compare(pageUrl, _serverUri, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0;
        }

        void Document_Focusing(object sender, HtmlElementEventArgs e)
        {
            this.GetContainerControl().ActivateControl(this);
        }

        public void OnLoginSuccess(string isNtlm)
        {
            LoginSuccess(isNtlm.ToLower());
        }

        public void OnLoginFailed(string message)
        {
            LoginFailed(message);
        }

        public void OnDisplayTrustedProviders(string providers)
        {
            DisplayTrustedProviders(providers);
        }

        /// <summary>
        /// Method which provides a string based reference to the current addin version for passing to the security URL's
        /// which allows a new set of securtiy tokens to be retrieved across server restarts and double version increments.
        /// </summary>
        /// <returns>String value of version (e.g. 5.5.4.4)</returns>
        public string AssemblyVersion()
        {
            var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            return version;
        }

        /// <summary>
        /// Method to capture the parent page URL which already knows about the the site URL
        /// </summary>
        public string GetBreezeUrl()
        {
            string browserUrl = BetterWebBrowserControl.Url.ToString();
            string url = browserUrl.Substring(0, browserUrl.LastIndexOf('/'));
            return url;
        }

        /// <summary>
        /// Method to capture the current document URL
        /// </summary>
        public string GetDocumentUrl()
        {
            return UtilDocument.GetActiveDocumentUrl();
        }
       
        /// <summary>
        /// Method that instructs the add in to finilize the document and release allocations
        /// </summary>
        /// <returns>Success state</returns>
        public bool FinalizeDocument()
        {
            return Allocations.Finalize();
        }

        /// <summary>
        /// Method to invoke webpage logout
        /// </summary>
        public void Logout()
        {
        }

        /// <summary>
        /// Method that instructs the add in to save the document
        /// </summary>
        /// <returns>Success state</returns>
        public bool SaveDocument()
        {
            try
            {
                Globals.ThisAddIn.Application.ActiveDocument.Save();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public void AdjustTaskPaneWidth(int width)
        {
            Globals.ThisAddIn.AdjustTaskPaneWidth(width);
        }

        /// <summary>
        /// Method that instructs the add in to get the URL of the document (as it is on the upload panel page)
        /// </summary>
        /// <returns>The document URL</returns>
        public string GetPanelDocumentUrl()
        {
            if (BetterWebBrowserControl != null)
            {
                var returnValue = BetterWebBrowserControl.Document.InvokeScript("GetDocumentUrl");

                if (returnValue == null)
                {
                    return string.Empty;
                }

                return returnValue.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Method that instructs the add in to request a save to the document
        /// </summary>
        public void DocumentSave()
        {
            BetterWebBrowserControl.Document.InvokeScript("DocumentSave");
        }

        /// <summary>
        /// Method that instructs the add in to stop the document time tracking
        /// </summary>
        public void StopTimer()
        {
            BetterWebBrowserControl.Document.InvokeScript("StopTimer");
        }

        /// <summary>
        /// Method that instructs the add in to restart the document time tracking
        /// </summary>
        public void RestartTimer()
        {
            BetterWebBrowserControl.Document.InvokeScript("RestartTimer");
        }

        /// <summary>
        /// Method that instructs the add in to update the document time tracking
        /// </summary>
        /// <param name="eventType">Mouse or Doc focus events</param>
        /// <param name="timeToDecrease">The amount of time to remove from the heartbeat timer</param>
        public void UpdateTimer(string eventType, int timeToDecrease)
        {
            object[] args = { eventType, timeToDecrease };

            BetterWebBrowserControl.Document.InvokeScript("UpdateTimer", args);
        }

        /// <summary>
        /// Method that notifies the web page of a document change
        /// </summary>
        /// <param name="url">The document url</param>
        public void DocumentChange(string url)
        {
            object[] args = { url };

            BetterWebBrowserControl.Document.InvokeScript("DocumentChange", args);
        }

        /// <summary>
        /// Method to check if an allocation can be created
        /// </summary>
        public string CanCreatePrivateOrExternalAllocation()
        {
            return Lormevik.BreezePanel.AddIn.Objects.Allocations.CanCreatePrivateOrExternalAllocation();
        }

        /// <summary>
        /// Method to check if an allocation can be created
        /// </summary>
        public string CanCreateAllocation(string contributorName, string contributorEmail, bool isDocumentOwner, string currentUserEmail)
        {
            return Lormevik.BreezePanel.AddIn.Objects.Allocations.CanCreate(contributorName, contributorEmail, isDocumentOwner, currentUserEmail);
        }

        /// <summary>
        /// Method to add an allocation control
        /// </summary>
        public string CreateAllocation(string title, string contributorEmail, string contributor)
        {
            Guid controlId = Allocations.Create(title, contributorEmail, contributor);
            return controlId.ToString();
        }

        /// <summary>
        /// Method to delete an allocation control
        /// </summary>
        public void DeleteAllocation(string controlId, string emailAddress)
        {
            Guid id = new Guid(controlId);
            Allocations.Delete(id, emailAddress);
        }

        /// <summary>
        /// Method to update an allocation control
        /// </summary>
        public void UpdateAllocation(string controlId, string title, string oldEmail, string newEmail)
        {
            Guid id = new Guid(controlId);
            Allocations.Update(id, title, oldEmail, newEmail);
        }

        public void SetSaveRequired()
        {
            Globals.ThisAddIn.SaveRequired = true;
        }

        /// <summary>
        /// Method to update editable regions
        /// </summary>
        public void EnableEditableRegions(string emailAddress)
        {
            if (UtilProtection.IsDocumentProtected())
            {
                object userName = Microsoft.Office.Interop.Word.WdEditorType.wdEditorEveryone;
                UtilEditor.RemoveEditableRanges(userName);
                UtilEditor.EnableEditableRanges(emailAddress);
            }
        }

        /// <summary>
        /// Method to get the current text selection
        /// </summary>
        public string GetTextSelection()
        {
            if (UtilSelection.IsTextSelected() == false)
            {
                return string.Empty;
            }
            else
            {
                return UtilSelection.GetTextSelection();
            }
        }

        /// <summary>
        /// Method to select the allocation
        /// </summary>
        public void Navigate(string controlId)
        {
            Guid id = new Guid(controlId);

            UtilContentControl.NavigateToControl("Allocation_" + id.ToString());
        }

        /// <summary>
        /// Gets Allocation Text from SelectionInformation
        /// </summary>
        /// <param name="controlId"></param>
        /// <returns>string</returns>
        public string GetAllocationBase64Preview(string controlId)
        {
            string result = string.Empty;

            if (_lastSelectionInformation != null)
            {
                result = _lastSelectionInformation.Base64Preview;
            }

            return result;
        }

        /// <summary>
        /// Method to select the allocation
        /// </summary>
        public string RefreshIntelligentSelect(string controlId)
        {
            //select the allocation first to make sure there is an active allocation range
            if (!UtilSelection.IsTextSelected() && !UtilSelection.IsShapeSelected())
            {
                Navigate(controlId);
            }

            var selectedRange = Globals.ThisAddIn.Application.Selection.Range;

            // look down and to the right
            bool validSelection = false;
            while (true)
            {
                if (Globals.ThisAddIn.Application.Selection.Range.End > selectedRange.End)
                {
                    //extends outside of allocation - reselect the allocation
                    break;
                }

                object collapseDirection = Microsoft.Office.Interop.Word.WdCollapseDirection.wdCollapseStart;
                Globals.ThisAddIn.Application.Selection.Collapse(ref collapseDirection);

                object unit = Microsoft.Office.Interop.Word.WdUnits.wdLine;
                object extend = Microsoft.Office.Interop.Word.WdMovementType.wdExtend;
                Globals.ThisAddIn.Application.Selection.EndKey(ref unit, ref extend);

                //https://kb.rightfax.com/display/KBPUB/Delete+empty+paragraphs+in+a+Microsoft+Word+document+using+VBA+or+Macro
                var phraseToTest = Globals.ThisAddIn.Application.Selection.Text;

                if (phraseToTest != null)
                {
                    //remove empty spaces
                    phraseToTest = phraseToTest.Replace(" ", string.Empty);
                    validSelection = (phraseToTest != string.Empty && phraseToTest != "\r" && phraseToTest != Convert.ToString(Convert.ToChar(12) + "\r")) || UtilSelection.IsShapeSelected(); // Shapes have no text
                }

                if (validSelection == false)
                {
                    object unitDown = Microsoft.Office.Interop.Word.WdUnits.wdLine;
                    object countDown = 1;
                    object extendDown = Microsoft.Office.Interop.Word.WdMovementType.wdMove;
                    Globals.ThisAddIn.Application.Selection.MoveDown(ref unitDown, ref countDown, ref extendDown);
                }
                else
                {
                    break;
                }
            };

            if (validSelection)
            {
                object beginUnitLine = Microsoft.Office.Interop.Word.WdUnits.wdLine;
                object beginExtend = Microsoft.Office.Interop.Word.WdMovementType.wdMove;
                Globals.ThisAddIn.Application.Selection.HomeKey(ref beginUnitLine, ref beginExtend);
                Globals.ThisAddIn.Application.Selection.SetRange(Globals.ThisAddIn.Application.Selection.Range.Start, selectedRange.End);
                Globals.ThisAddIn.Application.Selection.Select();
            }
            else
            {
                this.Navigate(controlId);
            }
            try
            {
                _lastSelectionInformation = Suggestions.GetSelectedContentRange(Globals.ThisAddIn.Application.ActiveDocument, false);
            }
            catch (Exception ex)
            {
                BreezeLogHelper.Error(ex);
            }
            string result = (_lastSelectionInformation != null) ? _lastSelectionInformation.SelectionSummary : string.Empty;

            if (!UtilSelection.IsTextSelected() && !validSelection)
            {
                Navigate(controlId);
            }
            else
            {
                selectedRange.Select();
            }

            return result;

        }

        /// <summary>
        /// Method to intelligently add text to the allocation selection
        /// </summary>
        public string IntelligentSelectControl(string controlId)
        {
            //clear any last selection information
            _lastSelectionInformation = null;

            //Clear the result summary
            String ResultSummary = string.Empty;

            //make sure we start at the allocation control
            Navigate(controlId);
            Microsoft.Office.Interop.Word.Range selectedRange = Globals.ThisAddIn.Application.Selection.Range;

            try
            {
                #region Logic
                // Available cursor used for main logic
                Microsoft.Office.Interop.Word.Range rangeSelection;

                // Range from the previous pages up to the end of the allocation control
                Microsoft.Office.Interop.Word.Range tempSelection;
                object Target = Microsoft.Office.Interop.Word.WdGoToItem.wdGoToPage;
                object Direction = Microsoft.Office.Interop.Word.WdGoToDirection.wdGoToPrevious;
                object Name = 2;
                object Missing = System.Reflection.Missing.Value;

                Globals.ThisAddIn.Application.Selection.GoTo(ref Target, ref Direction, ref Name, ref Missing);
                Globals.ThisAddIn.Application.Selection.SetRange(Globals.ThisAddIn.Application.Selection.Range.Start, selectedRange.End);

                tempSelection = Globals.ThisAddIn.Application.Selection.Range;

                selectedRange.Select();

                /* Test - Is is a table currently selected - first thing - we don't really care */
                if ((bool)Globals.ThisAddIn.Application.Selection.get_Information(Microsoft.Office.Interop.Word.WdInformation.wdWithInTable))
                {
                    Globals.ThisAddIn.Application.Selection.SelectRow();

                }
                else if (UtilSelection.IsSelectionInTextBox() == false) // Not in a table
                {
                    #region Sentence / Paragraph

                    /* Sets the range to allows us to check the style tag */
                    bool checkStyle = false;

                    //go to the previous heading
                    object gotoTarget = Microsoft.Office.Interop.Word.WdGoToItem.wdGoToHeading;
                    object gotoDirection = Microsoft.Office.Interop.Word.WdGoToDirection.wdGoToPrevious;
                    Object gotoName = System.Reflection.Missing.Value;
                    Object gotoMissing = System.Reflection.Missing.Value;
                    Globals.ThisAddIn.Application.Selection.GoTo(ref gotoTarget, ref gotoDirection, ref gotoName, ref gotoMissing);

                    //move to the start of the line
                    object beginUnitLine = Microsoft.Office.Interop.Word.WdUnits.wdLine;
                    Object beginMissing = System.Reflection.Missing.Value;
                    Globals.ThisAddIn.Application.Selection.HomeKey(ref beginUnitLine, ref beginMissing);

                    //select to the end of the line
                    object endUnitLine = Microsoft.Office.Interop.Word.WdUnits.wdLine;
                    object endExtend = Microsoft.Office.Interop.Word.WdMovementType.wdExtend;
                    Globals.ThisAddIn.Application.Selection.EndKey(ref endUnitLine, ref endExtend);

                    // Stops Errors when the start of a document starts with the allocation
                    if (Globals.ThisAddIn.Application.Selection.Style as Microsoft.Office.Interop.Word.Style != null)
                    {                        
                        checkStyle = !(Globals.ThisAddIn.Application.Selection.Style as Microsoft.Office.Interop.Word.Style).NameLocal.IndexOf("heading", 0, StringComparison.CurrentCultureIgnoreCase).Equals(-1);
                    }                   

                    // Check to see if the style is Heading #, and whether it is within 10 pages of the allocation control
                    if (checkStyle)
                    {
                        int i = (int)selectedRange.get_Information(Microsoft.Office.Interop.Word.WdInformation.wdActiveEndPageNumber);
                        int j = (int)Globals.ThisAddIn.Application.Selection.get_Information(Microsoft.Office.Interop.Word.WdInformation.wdActiveEndPageNumber);
                        if (i - j <= 10)
                        {
                            Globals.ThisAddIn.Application.Selection.SetRange(Globals.ThisAddIn.Application.Selection.Range.Start, selectedRange.End);
                            Globals.ThisAddIn.Application.Selection.Select();
                        }
                        else
                        {
                            checkStyle = false;
                        }
                    }


                    // If heading or style above allocation control has not been detected - continue heading to check
                    if (!checkStyle)
                    {

                        // Searches the the text between the the start of the range and the allocation for the last bold text which suggests a potential heading
                        bool boldTextFound = false;
                        rangeSelection = tempSelection;
                        bool newLine = false;
                        int priorStart = tempSelection.Start;

                        // While the seach may be broken down into a range above, this should prevent, bypass sub headings.
                        while(true)
                        {
                            rangeSelection.Find.Font.Bold = -1;
                            rangeSelection.Find.Forward = false;
                            rangeSelection.Find.IgnoreSpace = true;
                            Object findCase = true;
                            Object findWrap = Microsoft.Office.Interop.Word.WdFindWrap.wdFindStop;
                            Object findFormat = false;
                            Object findReplace = System.Reflection.Missing.Value;
                            Object findFind = System.Reflection.Missing.Value;
                            Object findFindText = System.Reflection.Missing.Value;
                            Object findReplaceText = System.Reflection.Missing.Value;
                            Object findMatchCase = System.Reflection.Missing.Value;
                            Object findMatchWholeWord = System.Reflection.Missing.Value;
                            Object findMatchWildcards = System.Reflection.Missing.Value;
                            Object findMatchSoungLike = System.Reflection.Missing.Value;
                            Object findMatchAllWordForms = System.Reflection.Missing.Value;
                            /* Searches the range for the FIRST instance of bold highlighted text */
                            boldTextFound = rangeSelection.Find.Execute(ref findFind, ref findMatchCase, ref findMatchWholeWord, ref findMatchWildcards, ref findMatchSoungLike, ref findMatchAllWordForms, ref findFormat, ref findWrap, ref findCase, ref findFindText, ref findReplaceText, ref findReplace, ref findMatchCase, ref findMatchWholeWord, ref findMatchWildcards);
                            /* If the first instance of bold highlighted text is found then we need to check if it is a new line and if so we need the next one */
                            if (boldTextFound)
                            {
                                /* Checks if the range between the start of the found bold text is a new line (invalid) and if so continue the search */

                                if (rangeSelection.Text == "\r")
                                {
                                    newLine = true;
                                    int newStart = rangeSelection.Start;

                                    rangeSelection.Start = priorStart;
                                    rangeSelection.End = newStart;                                   

                                }
                                else
                                {
                                    newLine = false;

                                    /* Select the bold text so we can proceed */
                                    rangeSelection.Select();

                                    // Modify the Range to show only from the head to the allocation control.
                                    object moveUnit = Microsoft.Office.Interop.Word.WdUnits.wdSentence;
                                    object moveCount = 1;
                                    object moveExtend = Microsoft.Office.Interop.Word.WdMovementType.wdMove;
                                    Globals.ThisAddIn.Application.Selection.MoveLeft(ref moveUnit, ref moveCount, ref moveExtend);
                                    Globals.ThisAddIn.Application.Selection.SetRange(Globals.ThisAddIn.Application.Selection.Range.Start, selectedRange.End);
                                    Globals.ThisAddIn.Application.Selection.Select();
                                    break;
                                }
                            }


                            else
                            {
                                break;
                            }

                        };

                        /* If no bold heading or style above is found - try bold question */
                        if (!boldTextFound)
                        {
                            // Searches the the text between the previous pages and the allocation for the last question

                            // http://support.microsoft.com/kb/291250
                            object findTargetQuestion = Microsoft.Office.Interop.Word.WdGoToItem.wdGoToPage;
                            object findDirectionQuestion = Microsoft.Office.Interop.Word.WdGoToDirection.wdGoToPrevious;
                            object findNameQuestion = 9;
                            object findMissingQuestion = System.Reflection.Missing.Value;
                            Globals.ThisAddIn.Application.Selection.GoTo(ref findTargetQuestion, ref findDirectionQuestion, ref findNameQuestion, ref findMissingQuestion);

                            Globals.ThisAddIn.Application.Selection.SetRange(Globals.ThisAddIn.Application.Selection.Range.Start, selectedRange.End);
                            Microsoft.Office.Interop.Word.Range findRangeQuestion = Globals.ThisAddIn.Application.Selection.Range;

                            bool searchBeforeQuestion = false;
                            Microsoft.Office.Interop.Word.Range newRange = findRangeQuestion;
                            newRange.Find.Forward = false;
                            newRange.Find.Text = "?";
                            Object findTextQuestion = "?";
                            Object findCaseQuestion = false;
                            Object findForwardQuestion = false;
                            Object findMatchSoungLikeQuestion = System.Reflection.Missing.Value;
                            Object findMatchAllWordFormsQuestion = System.Reflection.Missing.Value;
                            Object findWrapQuestion = System.Reflection.Missing.Value;
                            Object findFormatQuestion = System.Reflection.Missing.Value;
                            Object findReplaceQuestion = System.Reflection.Missing.Value;
                            Object findFindQuestion = System.Reflection.Missing.Value;
                            Object findFindTextQuestion = System.Reflection.Missing.Value;
                            Object findReplaceTextQuestion = System.Reflection.Missing.Value;
                            Object findMatchCaseQuestion = System.Reflection.Missing.Value;
                            Object findMatchWholeWordQuestion = System.Reflection.Missing.Value;
                            Object findMatchWildcardsQuestion = System.Reflection.Missing.Value;
                            searchBeforeQuestion = newRange.Find.Execute(ref findTextQuestion, ref findCaseQuestion, ref findMatchWholeWordQuestion, ref findMatchWildcardsQuestion, ref findMatchSoungLikeQuestion, ref findMatchAllWordFormsQuestion, ref findForwardQuestion, ref findWrapQuestion, ref findFormatQuestion, ref findReplaceTextQuestion, ref findReplaceQuestion, ref findFindQuestion, ref findFindTextQuestion, ref findMatchCaseQuestion, ref findMatchCaseQuestion);
                            if (searchBeforeQuestion)
                            {
                                newRange.Select();
                                object moveUnitLeft = Microsoft.Office.Interop.Word.WdUnits.wdSentence;
                                object moveCountLeft = 1;
                                object moveExtendLeft = Microsoft.Office.Interop.Word.WdMovementType.wdExtend;
                                Globals.ThisAddIn.Application.Selection.MoveLeft(ref moveUnitLeft, ref moveCountLeft, ref moveExtendLeft);
                                Globals.ThisAddIn.Application.Selection.SetRange(Globals.ThisAddIn.Application.Selection.Range.Start, selectedRange.End);
                                Globals.ThisAddIn.Application.Selection.Select();
                            }

                            else
                            {
                                /* Set the control back to the original range - as we have been manipulating the selection */
                                Globals.ThisAddIn.Application.Selection.SetRange(selectedRange.Start, selectedRange.End);
                                Globals.ThisAddIn.Application.Selection.Select();
                                // Remember the page of the allocation before the search
                                int useInSearch = (int)Globals.ThisAddIn.Application.Selection.get_Information(Microsoft.Office.Interop.Word.WdInformation.wdActiveEndPageNumber);
                                int maintainInSearch = useInSearch;

                                // If we PASSES a New Line and HAS A VALID Range(BELOW).
                                bool passAValidRange = false;
                                while(true)
                                {
                                    if (Globals.ThisAddIn.Application.Selection.Range.End > selectedRange.End)
                                    {
                                        //extends outside of allocation - reselect the allocation
                                        break;
                                    }

                                    object collapseDirection = Microsoft.Office.Interop.Word.WdCollapseDirection.wdCollapseStart;
                                    Globals.ThisAddIn.Application.Selection.Collapse(ref collapseDirection);

                                    object unit = Microsoft.Office.Interop.Word.WdUnits.wdLine;
                                    object extend = Microsoft.Office.Interop.Word.WdMovementType.wdExtend;
                                    Globals.ThisAddIn.Application.Selection.EndKey(ref unit, ref extend);

                                    //https://kb.rightfax.com/display/KBPUB/Delete+empty+paragraphs+in+a+Microsoft+Word+document+using+VBA+or+Macro
                                    var phraseToTest = Globals.ThisAddIn.Application.Selection.Text;

                                    if (phraseToTest != null)
                                    {
                                        //remove empty spaces
                                        phraseToTest = phraseToTest.Replace(" ", string.Empty);
                                        passAValidRange = (phraseToTest != string.Empty && phraseToTest != "\r" && phraseToTest != Convert.ToString(Convert.ToChar(12) + "\r")) || UtilSelection.IsShapeSelected(); // Shapes have no text
                                    }

                                    if (passAValidRange == false)
                                    {
                                        object unitDown = Microsoft.Office.Interop.Word.WdUnits.wdLine;
                                        object countDown = 1;
                                        object extendDown = Microsoft.Office.Interop.Word.WdMovementType.wdMove;
                                        Globals.ThisAddIn.Application.Selection.MoveDown(ref unitDown, ref countDown, ref extendDown);
                                    }
                                    else
                                    {
                                         useInSearch = (int)Globals.ThisAddIn.Application.Selection.get_Information(Microsoft.Office.Interop.Word.WdInformation.wdActiveEndPageNumber);
                                         break;
                                    }                           
                                }

                                if (passAValidRange == true && maintainInSearch != useInSearch)
                                {
                                    /* Moves the selection to the start of the line */
                                    object lineUnit = Microsoft.Office.Interop.Word.WdUnits.wdLine;
                                    object lineExtend = Microsoft.Office.Interop.Word.WdMovementType.wdMove;
                                    Globals.ThisAddIn.Application.Selection.HomeKey(ref lineUnit, ref lineExtend);

                                    //test to potentially fix multiple new lines firing head detection
                                    Globals.ThisAddIn.Application.Selection.SetRange(Globals.ThisAddIn.Application.Selection.Range.Start, selectedRange.End);
                                    Globals.ThisAddIn.Application.Selection.Select();
                                }
                                else
                                {
                                    // Strikets to the select mode                                       
                                    this.Navigate(controlId);
                                }
                            }
                        }
                    }
                    #endregion
                }
                _lastSelectionInformation = Suggestions.GetSelectedContentRange(Globals.ThisAddIn.Application.ActiveDocument, false);
                ResultSummary = (_lastSelectionInformation != null) ? _lastSelectionInformation.SelectionSummary : string.Empty;
                Navigate(controlId);
                #endregion
            }
            catch (Exception ex)
            {
                /*
                 * Catch all to get the intelligent select wrong - does find in range so hopefully wont go wrong - cant catch all errors but worth implementing for those days
                 */
                BreezeLogHelper.Error(ex);

                Globals.ThisAddIn.Application.Selection.SetRange(selectedRange.Start, selectedRange.End);
                Globals.ThisAddIn.Application.Selection.Select();
                _lastSelectionInformation = Suggestions.GetSelectedContentRange(Globals.ThisAddIn.Application.ActiveDocument, false);
                ResultSummary = (_lastSelectionInformation != null) ? _lastSelectionInformation.SelectionSummary : string.Empty;
                Navigate(controlId);
            }

            return ResultSummary;
        }

        /// <summary>
        ///  Method attempts to locate the active controls title if it has not been adjusted.
        /// </summary>
        public string IntelligentAllocationTitle()
        {
            string allocationTitle = "No Title Found";
            var selectedRange = Globals.ThisAddIn.Application.Selection.Range;
            try
            {
                if (!UtilSelection.IsTextSelected() && !UtilSelection.IsSelectionInTextBox())
                {
                    /* Test - Is is a table currently selected - use the longest cell text of the first row */
                    if ((bool)Globals.ThisAddIn.Application.Selection.get_Information(Microsoft.Office.Interop.Word.WdInformation.wdWithInTable))
                    {
                        var tables = Globals.ThisAddIn.Application.Selection.Range;
                        if (tables.Tables.Count > 0)
                        {
                            var rows = tables.Rows[1];
                            var cells = rows.Cells;
                            foreach (Microsoft.Office.Interop.Word.Cell cell in cells)
                            {
                                if (cell.Range.Text.Length > allocationTitle.Length)
                                {
                                    allocationTitle = cell.Range.Text;
                                }
                            }
                        }

                    }
                    else // Not in a table
                    {
                        #region Sentence / Paragraph

                        // Range from the previous pages up to the end of the allocation control
                        Microsoft.Office.Interop.Word.Range tempSelection;
                        object Target = Microsoft.Office.Interop.Word.WdGoToItem.wdGoToPage;
                        object Direction = Microsoft.Office.Interop.Word.WdGoToDirection.wdGoToPrevious;
                        object Name = 9;
                        object Missing = System.Reflection.Missing.Value;

                        Globals.ThisAddIn.Application.Selection.GoTo(ref Target, ref Direction, ref Name, ref Missing);
                        Globals.ThisAddIn.Application.Selection.SetRange(Globals.ThisAddIn.Application.Selection.Range.Start, selectedRange.End);

                        tempSelection = Globals.ThisAddIn.Application.Selection.Range;

                        selectedRange.Select();

                        bool identifyBoldStyles = false;

                        //go to the previous heading
                        object gotoTarget = Microsoft.Office.Interop.Word.WdGoToItem.wdGoToHeading;
                        object gotoDirection = Microsoft.Office.Interop.Word.WdGoToDirection.wdGoToPrevious;
                        Object gotoName = System.Reflection.Missing.Value;
                        Object gotoMissing = System.Reflection.Missing.Value;
                        Globals.ThisAddIn.Application.Selection.GoTo(ref gotoTarget, ref gotoDirection, ref gotoName, ref gotoMissing);

                        //move to the start of the line
                        object beginUnitLine = Microsoft.Office.Interop.Word.WdUnits.wdLine;
                        Object beginMissing = System.Reflection.Missing.Value;
                        Globals.ThisAddIn.Application.Selection.HomeKey(ref beginUnitLine, ref beginMissing);

                        //select to the end of the line
                        object endUnitLine = Microsoft.Office.Interop.Word.WdUnits.wdLine;
                        object endExtend = Microsoft.Office.Interop.Word.WdMovementType.wdExtend;
                        Globals.ThisAddIn.Application.Selection.EndKey(ref endUnitLine, ref endExtend);

                        // Stops Errors when the start of a document starts with the allocation
                        if (Globals.ThisAddIn.Application.Selection.Style as Microsoft.Office.Interop.Word.Style != null)
                        {
                            identifyBoldStyles = !(Globals.ThisAddIn.Application.Selection.Style as Microsoft.Office.Interop.Word.Style).NameLocal.IndexOf("heading", 0, StringComparison.CurrentCultureIgnoreCase).Equals(-1);
                        }

                        // Check to see if the style is Heading #, and whether it is within 10 pages of the allocation control
                        if (identifyBoldStyles)
                        {
                            int i = (int)selectedRange.get_Information(Microsoft.Office.Interop.Word.WdInformation.wdActiveEndPageNumber);
                            int j = (int)Globals.ThisAddIn.Application.Selection.get_Information(Microsoft.Office.Interop.Word.WdInformation.wdActiveEndPageNumber);
                            if (i - j <= 10)
                            {
                                object headingUnitLine = Microsoft.Office.Interop.Word.WdUnits.wdLine;
                                Object headingMissing = System.Reflection.Missing.Value;
                                Globals.ThisAddIn.Application.Selection.HomeKey(ref headingUnitLine, ref headingMissing);

                                object headingEndUnitLine = Microsoft.Office.Interop.Word.WdUnits.wdLine;
                                object headingEndExtend = Microsoft.Office.Interop.Word.WdMovementType.wdExtend;
                                Globals.ThisAddIn.Application.Selection.EndKey(ref headingEndUnitLine, ref headingEndExtend);
                            }
                            else
                            {
                                identifyBoldStyles = false;
                            }
                        }

                        if (identifyBoldStyles)
                        {
                            allocationTitle = Globals.ThisAddIn.Application.Selection.Text;
                        }
                        else
                        {
                            // Searches the the text between the the start of the range and the allocation for the last bold text which suggests a potential heading
                            bool boldTitleFound = false;
                            bool searchRange = false;
                            Microsoft.Office.Interop.Word.Range rangeSelection = tempSelection;
                            bool newLine = false;
                            int start = tempSelection.Start;

                            // While the seach may be broken down into a range above, this should prevent, bypass sub headings.
                            while (true)
                            {
                                rangeSelection.Find.Font.Bold = -1;
                                rangeSelection.Find.Forward = false;
                                rangeSelection.Find.IgnoreSpace = true;
                                Object findFormat = true;
                                Object findWrap = Microsoft.Office.Interop.Word.WdFindWrap.wdFindStop;
                                Object findForward = false;
                                Object findFind = System.Reflection.Missing.Value;
                                Object findMatchCase = System.Reflection.Missing.Value;
                                Object findMatchWholeWord = System.Reflection.Missing.Value;
                                Object findMatchWildcards = System.Reflection.Missing.Value;
                                Object findMatchSoungLike = System.Reflection.Missing.Value;
                                Object findMatchAllWordForms = System.Reflection.Missing.Value;
                                Object findReplaceText = System.Reflection.Missing.Value;
                                Object findReplace = System.Reflection.Missing.Value;
                                /* Searches the range for the FIRST instance of bold highlighted text */
                                searchRange = rangeSelection.Find.Execute(ref findFind, ref findMatchCase, ref findMatchWholeWord, ref findMatchWildcards, ref findMatchSoungLike, ref findMatchAllWordForms, ref findForward, ref findWrap, ref findFormat, ref findReplaceText, ref findReplace, ref findMatchCase, ref findMatchWholeWord, ref findMatchWildcards, ref findMatchSoungLike);

                                if (!searchRange)
                                {
                                    break;
                                }

                                /* Checks if the found bold text is a new line (invalid) and if so continue the search */
                                if (rangeSelection.Text == "\r")
                                {
                                    newLine = true;
                                    int newStart = rangeSelection.Start;

                                    rangeSelection.Start = start;
                                    rangeSelection.End = newStart;
                                }
                                else
                                {
                                    /* Select the bold text so we can proceed */
                                    rangeSelection.Select();
                                    newLine = false;
                                    boldTitleFound = true;
                                    break;
                                }
                            }

                            if (boldTitleFound)
                            {
                                /* We have a valid string of text - need to pass this to the add in control */
                                allocationTitle = Globals.ThisAddIn.Application.Selection.Text;

                                // Clear the new lines
                                allocationTitle = allocationTitle.Trim(new char[] { '\r', '\v', '\n' });
                                if (allocationTitle.StartsWith("/") || allocationTitle.StartsWith("\\"))
                                    allocationTitle = allocationTitle.Substring(1, allocationTitle.Length - 1);
                            }
                            else
                            {
                                /* As we have no bold preceeding title look for a preceeding question */
                                object findTargetQuestion = Microsoft.Office.Interop.Word.WdGoToItem.wdGoToPage;
                                object findDirectionQuestion = Microsoft.Office.Interop.Word.WdGoToDirection.wdGoToPrevious;
                                object findNameQuestion = 9;
                                object findMissingQuestion = System.Reflection.Missing.Value;
                                Globals.ThisAddIn.Application.Selection.GoTo(ref findTargetQuestion, ref findDirectionQuestion, ref findNameQuestion, ref findMissingQuestion);
                                Globals.ThisAddIn.Application.Selection.SetRange(Globals.ThisAddIn.Application.Selection.Range.Start, selectedRange.End);

                                // Select the text between the start of the search range and the control.
                                Microsoft.Office.Interop.Word.Range rangeToSearch = Globals.ThisAddIn.Application.Selection.Range;

                                bool foundRange = false;

                                object findTextQuestion = "?";
                                Object findCaseQuestion = false;
                                Object findForwardQuestion = false;
                                Object findMatchWholeWord2 = System.Reflection.Missing.Value;
                                Object findMatchWildcards2 = System.Reflection.Missing.Value;
                                Object findMatchSoungLike2 = System.Reflection.Missing.Value;
                                Object findMatchAllWordForms2 = System.Reflection.Missing.Value;
                                Object findWrap2 = System.Reflection.Missing.Value;
                                Object findFormat2 = System.Reflection.Missing.Value;
                                Object findReplaceText2 = System.Reflection.Missing.Value;
                                Object findReplace2 = System.Reflection.Missing.Value;
                                Object findMatchKashida2 = System.Reflection.Missing.Value;
                                Object findMatchDiacritics2 = System.Reflection.Missing.Value;
                                Object findMatchAlefHamza2 = System.Reflection.Missing.Value;
                                Object findMatchControl2 = System.Reflection.Missing.Value;
                                foundRange = rangeToSearch.Find.Execute(ref findTextQuestion, ref findCaseQuestion, ref findMatchWholeWord2, ref findMatchWildcards2, ref findMatchSoungLike2, ref findMatchAllWordForms2, ref findForwardQuestion, ref findWrap2, ref findFormat2, ref findReplaceText2, ref findReplace2, ref findMatchKashida2, ref findMatchDiacritics2, ref findMatchAlefHamza2, ref findMatchControl2);
                                if (foundRange)
                                {
                                    /* Highlight the Range if found */
                                    rangeToSearch.Select();
                                    /* Extend the selection back over the question sentence */
                                    object moveUnit = Microsoft.Office.Interop.Word.WdUnits.wdSentence;
                                    object moveCount = 1;
                                    object moveExtend = Microsoft.Office.Interop.Word.WdMovementType.wdExtend;
                                    Globals.ThisAddIn.Application.Selection.MoveLeft(ref moveUnit, ref moveCount, ref moveExtend);
                                    allocationTitle = Globals.ThisAddIn.Application.Selection.Text;
                                }
                            }
                        }
                        #endregion
                    }
                    //reset where we've been
                    selectedRange.Select();
                }
                else //IS in a textbox or text is selected
                {
                    allocationTitle = UtilSelection.GetAllocationTitleSelection();
                }
            }
            catch (Exception ex)
            {
                /*
                 * Catch all to get the intelligent select wrong - does find in range so hopefully wont go wrong - cant catch all errors but worth implementing for those days
                 */
                BreezeLogHelper.Error(ex);
                selectedRange.Select();
            }

            //remove new lines etc
            allocationTitle = allocationTitle.Trim().TrimEnd(new char[] { '\r', '\a', '\n' });

            return allocationTitle;
        }

        /// <summary>
        /// Method to return a list of allocation ids that need saving
        /// </summary>
        public string GetUnsavedAllocationControlIds()
        {
            var returnValue = BetterWebBrowserControl.Document.InvokeScript("GetUnsavedAllocationControlIds");

            if (returnValue == null)
            {
                return string.Empty;
            }

            return returnValue.ToString();
        }

        public void UnProtectDocument(string currentUserEmail)
        {
            UtilProtection.UnProtectDocument(currentUserEmail);
        }

        public void ProtectDocument(string currentUserEmail)
        {
            UtilProtection.ProtectDocument(true, currentUserEmail);
        }

        public bool IsDocumentProtected()
        {
            return UtilProtection.IsDocumentProtected();
        }

        public bool IsCurrentSelectionProtected(string currentUserEmail)
        {
            return UtilProtection.IsCurrentSelectionProtected(currentUserEmail);
        }

        #region Attachments
        /// <summary>
        /// Insert remote document URL to ActiveDocument, Main entry point
        /// </summary>
        /// <param name="documentUrl">Remote url location</param>
        public void InsertDocumentShapeObject(string documentUrl, bool linkToFile)
        {
            Globals.ThisAddIn.InsertDocumentShapeObject(documentUrl, linkToFile);
        }

        public void InsertMergedDocument(string documentString, string fileType)
        {
            var documentBytes = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.InsertMergedDocument(documentBytes, fileType);
        }
        public void InsertPdfDocumentContent(string documentString, string fileType)
        {
            var documentBytes = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.InsertPdfContent(documentBytes, fileType);
        }
        public void InsertPdfDocumentContentNextline(string documentString, string fileType)
        {
            var documentBytes = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.InsertPdfContentNextline(documentBytes, fileType);
        }

        
        public void InsertMergedDocumentNextLine(string documentString, string fileType)
        {
            var documentBytes = Convert.FromBase64String(documentString);

            Globals.ThisAddIn.InsertMergedDocumentNextLine(documentBytes, fileType); 
        }

        public void InsertMergedDocumentObject(string documentString, string fileType)
        {
            var documentBytes = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.InsertMergedDocumentObject(documentBytes, fileType);
        }

        public void InsertDownloadedPdfObject(string documentString, bool linkToFile)
        {
            
            var documentBytes = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.InsertDownloadedPdfObject(documentBytes, linkToFile);
        }


        public void InsertMergedDocumentObjectNextLine(string documentString, string fileType)
        {
            var documentBytes = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.InsertMergedDocumentObjectNextLine(documentBytes, fileType);
        }

        public void ExtractMergedDocument(string documentString, string calledFrom, string fileType)
        {
            var documentBytes = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.ExtractMergedDocument(documentBytes, calledFrom, fileType);
        }

        public void OpenMergedDocument(string documentString, string fileType)
        {
            var documentBytes = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.OpenMergedDocument(documentBytes, fileType);
        }


        public void OpenDocument(string documentUrl, string fileType)
        {
            Globals.ThisAddIn.OpenDocument(documentUrl, fileType);
        }

        #endregion

        /* Returns high-level information including status, first line, last line, preamble and postamble */
        public string GetSuggestionSummary()
        {
            SelectSuggested();
            return _lastSelectionInformation == null ? string.Empty : _lastSelectionInformation.SelectionSimpleSummary;
        }

        /* Returns 4 values representing the start and ending values of the selected range */
        public string GetSuggestionStartAndEnd()
        {
            try
            {
                _lastSelectionInformation = Suggestions.GetSelectedContentRange(Globals.ThisAddIn.Application.ActiveDocument, !UtilSelection.IsTextSelected()); 
            }
            catch (Exception ex)
            {
                Shared.BreezeLogHelper.Error(ex);
            }
            return _lastSelectionInformation == null ? string.Empty : _lastSelectionInformation.SelectionSummary;
        }
        
        public void SelectSuggested()
        {
            if (_lastSelectionInformation == null)
                return;

            if (_lastSelectionInformation.WholeDocumentSelected)
            {
                Globals.ThisAddIn.Application.ActiveDocument.ActiveWindow.Selection.SetRange(0, 0);
                Globals.ThisAddIn.Application.ActiveDocument.ActiveWindow.Selection.Select();
            }
            else
            {
                Globals.ThisAddIn.Application.ActiveDocument.ActiveWindow.Selection.SetRange(_lastSelectionInformation.SelectedRange.Start, _lastSelectionInformation.SelectedRange.End);
                Globals.ThisAddIn.Application.ActiveDocument.ActiveWindow.Selection.Select();
            }
        }

        /* Returns the range as a base64 binary blob */
        public string GetSuggestionText()
        {
            SelectSuggested();

            try
            {
                return Convert.ToBase64String(Suggestions.GetSelectedContent(Globals.ThisAddIn.Application.ActiveDocument, UtilSelection.IsTextSelected() == false));
            }
            catch (Exception ex)
            {
                Shared.BreezeLogHelper.Error(ex);
            }
            return string.Empty;
        }

        public bool CheckSuggestionSelection()
        {
            if (UtilSelection.IsTextSelected())
                return true;
            else
                return false;
        }

        public string GetDocumentTitle()
        {
            return Globals.ThisAddIn.Application.ActiveDocument.Name;
        }

        public int GetWordCount()
        {
            try
            {
                object ignoreFieldsAndFootNotes = false;
                return Globals.ThisAddIn.Application.ActiveDocument.ComputeStatistics(Microsoft.Office.Interop.Word.WdStatistic.wdStatisticWords, ref ignoreFieldsAndFootNotes);
            }
            catch (Exception ex)
            {
                if (ex.Message == "This command is not available because no document is open.")
                {
                    return -1;
                }
                return 0;
            }
        }

        public string GetAddinType()
        {
            return "word2010";
        }

        public string GetCoAuthoringUsers()
        {
            return UtilDocument.GetCoAuthoringUsers();
        }

        // Returns weather the document is read only
        public bool IsReadOnly()
        {
            return Globals.ThisAddIn.Application.ActiveDocument.ReadOnly;
        }

        public void EnableAutoStart()
        {
            Globals.ThisAddIn.EnableAutoStart();
        }

        public void DisableAutoStart()
        {
            Globals.ThisAddIn.DisableAutoStart();
        }

        public void GetDocumentEditTimeTracking(bool GetDocumentEditTimeTracking)
        {
            Globals.ThisAddIn.DocumentTimeTrackingEnabled = GetDocumentEditTimeTracking;
        }

        public void GetDocumentEditTimeTrackingAutoPause(bool DocumentEditTimeTrackingAutoPause)
        {
            Globals.ThisAddIn.DocumentEditTimeTrackingAutoPause = DocumentEditTimeTrackingAutoPause;
        }

        public void GetDocumentEditTimeTrackingAutoStart(bool DocumentEditTimeTrackingAutoStart)
        {
            Globals.ThisAddIn.DocumentEditTimeTrackingAutoStart = DocumentEditTimeTrackingAutoStart;
        }

        public void GetDocumentEditTimeTrackingCOMObjects(bool GetDocumentEditTimeTrackingCOMObjects)
        {
            Globals.ThisAddIn.DocumentTimeTrackingCOMObjectsEnabled = GetDocumentEditTimeTrackingCOMObjects;
        }

        /// <summary>
        /// Sinks focus back to the application
        /// </summary>
        public void GetFocus()
        {
            this.Focus();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.BetterWebBrowserControl = new BetterWebBrowser();
            this.SuspendLayout();
            // 
            // BetterWebBrowserControl
            // 
            this.BetterWebBrowserControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BetterWebBrowserControl.Location = new System.Drawing.Point(0, 0);
            this.BetterWebBrowserControl.MinimumSize = new System.Drawing.Size(20, 20);
            this.BetterWebBrowserControl.Name = "BetterWebBrowserControl";
            this.BetterWebBrowserControl.Size = new System.Drawing.Size(150, 150);
            this.BetterWebBrowserControl.TabIndex = 0;
            // 
            // WebControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.BetterWebBrowserControl);
            this.Name = "WebControl";
            this.ResumeLayout(false);
        }

        #endregion
    }
}

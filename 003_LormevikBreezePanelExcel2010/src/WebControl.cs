/*
 * Wraps a browser control that shows the server's panel pages. It registers itself as
 * ObjectForScripting, so page script can call its public methods to act on Excel. LoadWeb starts a
 * session: forms or no provider posts encrypted values to a login page, while any other trusted
 * provider navigates to a sign-in or home URL chosen from existing cookies. Login results leave
 * through three events, raised by the public On... methods that script can call; navigation errors
 * here raise LoginFailed too. Most remaining methods either run named page functions through
 * InvokeScript or pass the call on to the add-in, UtilExcel helpers or Allocations.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Excel;
using Lormevik.Breeze.Encrypt;
using Lormevik.BreezePanel.Excel2010.Objects;
using Lormevik.BreezePanel.Excel2010.UtilExcel;
using Lormevik.BreezePanel.Shared;
using Application = Microsoft.Office.Interop.Excel.Application;
using Workbook = Microsoft.Office.Interop.Excel.Workbook;
using Worksheet = Microsoft.Office.Interop.Excel.Worksheet;
using Range = Microsoft.Office.Interop.Excel.Range;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Web;
using System.Web.Security;
using Word = Microsoft.Office.Interop.Word;

namespace Lormevik.BreezePanel.Excel2010
{
    /// <summary>
    /// ComVisible is required for an object used as the browser's ObjectForScripting; without it,
    /// script on the page could not call these methods.
    /// </summary>
    [ComVisible(true)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public class WebControl : UserControl
    {
        /// <summary>
        /// isNtlm travels as text; BreezePanelControl lowercases it and treats only "false" as a
        /// forms login.
        /// </summary>
        public delegate void LoginSuccessEventHandler(string isNtlm);
        public delegate void LoginFailedEventHandler(string message);
        public delegate void DisplayTrustedProvidersEventHandler(string providers);

        private IContainer components;
        private BetterWebBrowser BetterWebBrowserControl;

        public WebControl()
        {
            this.InitializeComponent();
            // These two handlers are wired once here; DocumentCompleted is wired in LoadWeb
            // instead.
            this.BetterWebBrowserControl.NavigateError += this.BetterWebBrowserControl_NavigateError;
            this.BetterWebBrowserControl.Navigated += this.BetterWebBrowserControl_Navigated;
        }
        private void Document_Focusing(object sender, System.Windows.Forms.HtmlElementEventArgs e)
        {
            // document is going to get focus, give focus to parent control first
            this.GetContainerControl().ActivateControl(this);
        }

        #region Designer
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.BetterWebBrowserControl = new BetterWebBrowser();
            this.SuspendLayout();
            // 
            // BetterWebBrowserControl
            // 
            this.BetterWebBrowserControl.Dock = DockStyle.Fill;
            this.BetterWebBrowserControl.Location = new System.Drawing.Point(0, 0);
            this.BetterWebBrowserControl.MinimumSize = new System.Drawing.Size(20, 20);
            this.BetterWebBrowserControl.Name = "BetterWebBrowserControl";
            this.BetterWebBrowserControl.Size = new System.Drawing.Size(150, 150);
            this.BetterWebBrowserControl.TabIndex = 0;
            // 
            // WebControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.BetterWebBrowserControl);
            this.Name = "WebControl";
            this.ResumeLayout(false);
        }
        #endregion

        #region Events
        public event LoginSuccessEventHandler LoginSuccess;
        public event LoginFailedEventHandler LoginFailed;
        public event DisplayTrustedProvidersEventHandler DisplayTrustedProviders;

        /// <summary>
        /// Every value is encrypted and URL-encoded, even those the chosen route does not post. Any
        /// exception is shown in a message box and not rethrown, so the caller learns the outcome
        /// only through the events.
        /// </summary>
        public void LoadWeb(string serverUrl, string username, string password, string addInVersion, string trustedProviderName, string serviceTokenUrl, string relyingParty)
        {
            try
            {
                string loginUrl = serverUrl + "/_layouts/Lormevik.BreezePanel/Login.aspx";                
                
                string server = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512(serverUrl));
                string encryptedUsername = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512(username));
                string encryptedPassword = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512(password));
                string version = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512(addInVersion));
                string providerName = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512(trustedProviderName));
                string stsUrl = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512(serviceTokenUrl));
                string rp = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512(relyingParty));

                // The body uses application/x-www-form-urlencoded shape, which is why each value
                // was URL-encoded first; it is posted only on the forms route.
                string formData = "Server" + "=" + server + "&" + "Username" + "=" + encryptedUsername + "&" + "Password" + "=" + encryptedPassword + "&" + "Version" + "=" + version + "&" + "ProviderName" + "=" + providerName + "&" + "ServiceTokenUrl" + "=" + stsUrl + "&" + "RelyingParty" + "=" + rp;

                // A null or empty provider, or "forms" in any case, posts the body to Login.aspx;
                // any other provider goes through the cookie checks below and a plain navigation.
                if (string.IsNullOrEmpty(trustedProviderName) || trustedProviderName.ToLower() == "forms")
                {
                    ///// User has successfully logged in with FBA.
                    this.BetterWebBrowserControl.Navigate(loginUrl, null, System.Text.Encoding.UTF8.GetBytes(formData), "Content-Type: application/x-www-form-urlencoded\r\n");
                }
                else
                {
                    string url = string.Empty;
                    // The browser stays hidden while sign-in redirects run; the Navigated,
                    // DocumentCompleted and NavigateError handlers each make it visible again.
                    this.BetterWebBrowserControl.Visible = false;

                    if (this.BetterWebBrowserControl.Document == null || this.BetterWebBrowserControl.Document.Cookie == null)
                    {
                        ///// User has not logged in to get FBA cookie yet                         
                        url = string.Format("{0}/_trust/default.aspx?trust={1}&ReturnUrl=/_layouts/Authenticate.aspx?source={2}", serverUrl, trustedProviderName, serverUrl + "/_layouts/Lormevik.BreezePanel/Home.aspx?firstLanding=yes");                      
                    }
                    else
                    {
                        ///// User has logged in once and has the FBA cookie
                        ///// FBA cookie is expensive so we won't log out user just because cookie is there.
                        ///// If below processes fail then we will prompt user for sign in again.

                        string[] cookies = this.BetterWebBrowserControl.Document.Cookie.Split(';');
                        // Entries are matched with Contains, so the leading space each entry keeps
                        // after splitting on ';' does not stop the match.
                        var fedAuthCookie = cookies.FirstOrDefault(x => x.Contains("FedAuth"));

                        if (fedAuthCookie == null)
                        {
                            ///// FedAuth Cookie does not exist
                            url = string.Format("{0}/_trust/default.aspx?trust={1}&ReturnUrl=/_layouts/Authenticate.aspx?source={2}", serverUrl, trustedProviderName, serverUrl + "/_layouts/Lormevik.BreezePanel/Home.aspx?firstLanding=yes");
                        }
                        else
                        {
                            ///// FedAuth Cookie is there so check for the user's email cookie
                            
                            var userEmailCookie = cookies.FirstOrDefault(x => x.Contains("BreezeUserEmail"));
                            string existingUserEmail = string.Empty;
                            if (!string.IsNullOrEmpty(userEmailCookie))
                            {
                                // The email is taken only when the entry splits into exactly two
                                // parts on '='. For example, " BreezeUserEmail=x" gives "x", but a
                                // value that itself holds '=' is treated as absent and leads to
                                // sign-in.
                                if (userEmailCookie.Split('=').Count() == 2)
                                {
                                    existingUserEmail = userEmailCookie.Split('=')[1];
                                }
                            }
                            
                            // Only a FedAuth cookie together with a non-empty email skips sign-in
                            // and goes straight to Home.aspx; every other case uses the provider's
                            // /_trust URL.
                            if (!string.IsNullOrEmpty(existingUserEmail))
                            {
                                ///// User's email exists in cookie                                
                                url = string.Format(serverUrl + "/_layouts/Lormevik.BreezePanel/Home.aspx?firstLanding=yes");
                            }
                            else
                            {
                                ///// User's email does not exist in cookie
                                url = string.Format("{0}/_trust/default.aspx?trust={1}&ReturnUrl=/_layouts/Authenticate.aspx?source={2}", serverUrl, trustedProviderName, serverUrl + "/_layouts/Lormevik.BreezePanel/Home.aspx?firstLanding=yes");
                            }
                        }
                    }

                    this.BetterWebBrowserControl.Navigate(url);
                }

                // Removing before adding keeps exactly one DocumentCompleted handler however often
                // LoadWeb runs. ObjectForScripting is set on every call so the loaded page can
                // call back into this object.
                this.BetterWebBrowserControl.DocumentCompleted -= this.BetterWebBrowserControl_DocumentCompleted;
                this.BetterWebBrowserControl.DocumentCompleted += this.BetterWebBrowserControl_DocumentCompleted;
                this.BetterWebBrowserControl.ObjectForScripting = this;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Breeze Panel");
            }
        }

        /// <summary>
        /// Runs after every navigation. A Welcome.aspx page on any host is replaced by that host's
        /// Home.aspx?firstLanding=yes, keeping the current scheme and authority.
        /// </summary>
        private void BetterWebBrowserControl_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            if (this.BetterWebBrowserControl.Document.Url.ToString().ToLower().Contains("/pages/welcome.aspx"))
            {
                ////// Make sure that the WebBrowser control does not end up in the welcome page.
                this.BetterWebBrowserControl.Navigate(string.Format(this.BetterWebBrowserControl.Document.Url.Scheme + "://" + this.BetterWebBrowserControl.Document.Url.Authority + "/_layouts/Lormevik.BreezePanel/Home.aspx?firstLanding=yes"));
            }

            this.BetterWebBrowserControl.Visible = true;
        }

        private void BetterWebBrowserControl_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            this.BetterWebBrowserControl.Visible = true;

            //// If a document object has loaded into the element
            if (this.BetterWebBrowserControl.Document != null)
            {
                //// Get control focus / removes focus from document for better usability
                this.BetterWebBrowserControl.Document.Focusing -= Document_Focusing;
                // Removing first keeps a single Focusing handler on a document that completes more
                // than once.
                this.BetterWebBrowserControl.Document.Focusing += Document_Focusing;

                //// Checks redirection for sign-out
                if (this.BetterWebBrowserControl.Document.Url.ToString().ToLower().Contains("wsignout1.0"))
                {
                    // For a sign-out URL the wreply query value, when present, is navigated to
                    // next; without it the page is left as it is.
                    Uri url = new Uri(this.BetterWebBrowserControl.Document.Url.ToString());
                    string wreply = HttpUtility.ParseQueryString(url.Query).Get("wreply");

                    if (!string.IsNullOrEmpty(wreply))
                    {
                        this.BetterWebBrowserControl.Navigate(wreply);
                    }

                    return;
                }
            }
        }

        private void BetterWebBrowserControl_NavigateError(object sender, WebBrowserNavigateErrorEventArgs e)
        {
            this.BetterWebBrowserControl.Visible = true;
            // The query string is cut off before the URL goes into the message, so
            // ".../Login.aspx?x=1" is reported as "Cannot navigate to .../Login.aspx". Since this
            // is not "noCredentials", BreezePanelControl shows the login form with this text.
            string url = e.Url.IndexOf('?') >= 0 ? e.Url.Substring(0, e.Url.IndexOf('?')) : e.Url;
            this.OnLoginFailed("Cannot navigate to " + url);
        }

        /// <summary>
        /// Public so page script can report results through ObjectForScripting; BreezePanelControl
        /// subscribes to all three events in its constructor.
        /// </summary>
        public void OnLoginSuccess(string isNtlm)
        {
            this.LoginSuccess(isNtlm);
        }

        public void OnLoginFailed(string message)
        {
            this.LoginFailed(message);
        }

        public void OnDisplayTrustedProviders(string providers)
        {
            this.DisplayTrustedProviders(providers);
        }
        #endregion

        #region Exposed Controls
        public string AssemblyVersion()
        {
            // Returns the assembly's numeric version, which can differ from the informational
            // version BreezePanelControl passes to LoadWeb.
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        public string GetBreezeUrl()
        {
            string fileBasedSite = this.BetterWebBrowserControl.Url.ToString();
            // Drops everything from the last '/' onward, so a page at ".../BreezePanel/Home.aspx"
            // gives ".../BreezePanel".
            fileBasedSite = fileBasedSite.Substring(0, fileBasedSite.LastIndexOf('/'));
            return fileBasedSite;
        }

        public string GetDocumentUrl()
        {
            return UtilDocument.GetActiveDocumentUrl();
        }

        public void Logout()
        {
        }

        public bool FinalizeDocument()
        {
            return Allocations.Finalize();
        }

        /// <summary>
        /// Saves the active workbook and returns false instead of throwing on any failure,
        /// including when there is no active workbook.
        /// </summary>
        public bool SaveDocument()
        {
            try
            {
                var activeWorkbook = Globals.ThisAddIn.Application.ActiveWorkbook;
                activeWorkbook.Save();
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

        public string GetPanelDocumentUrl()
        {
            // Runs the page's GetDocumentUrl function and returns its result as text, or an empty
            // string when the script returns nothing.
            var result = this.BetterWebBrowserControl.Document.InvokeScript("GetDocumentUrl");
            if (result == null)
            {
                return string.Empty;
            }
            return result.ToString();
        }

        public void DocumentSave()
        {
            this.BetterWebBrowserControl.Document.InvokeScript("DocumentSave");
        }

        public void DocumentChange(string url)
        {            
            object[] parameters = new object[] { url };
            this.BetterWebBrowserControl.Document.InvokeScript("DocumentChange", parameters);
        }

        public void ConfirmDocumentChange(string currentCachedDocumentUrl)
        {
            bool action = true;

            // A user prompt appears only when the active workbook has a non-empty name that
            // differs from the panel's cached URL. OK discards unsaved allocation ranges and
            // reopens the task pane. Cancel, a matching name or an empty name all switch back to
            // the cached workbook.
            if (!string.IsNullOrEmpty(Globals.ThisAddIn.Application.ActiveWorkbook.FullName) && Globals.ThisAddIn.Application.ActiveWorkbook.FullName != currentCachedDocumentUrl)
            {
                action = MessageBox.Show("If you continue without saving your allocation changes will be lost.", "Breeze Panel", MessageBoxButtons.OKCancel) == DialogResult.OK;
            }
            else
            {
                action = false;
            }

            if (action)
            {
                Globals.ThisAddIn.DeleteUnsavedAllocationRanges();
                Globals.ThisAddIn.OpenTaskPane();
            }
            else
            {
                // The activate handler is removed before the loop and added back after it, so the
                // Activate call below runs without that handler attached.
                Globals.ThisAddIn.RemoveWorkbookActivateEventHandler();

                Workbooks workbooks = Globals.ThisAddIn.Application.Workbooks;
                // Every open workbook whose FullName equals the cached URL is activated; if none
                // matches, the active workbook stays as it is.
                foreach (Workbook workbook in workbooks)
                {
                    /// If Breeze Document is already open in Excel then we need to activate it.
                    if (workbook.FullName == currentCachedDocumentUrl)
                    {
                        workbook.Activate();
                    }
                }

                Globals.ThisAddIn.AddWorkbookActivateEventHandler();
            }
        }

        public string GetUnsavedAllocationControlIds()
        {
            var result = this.BetterWebBrowserControl.Document.InvokeScript("GetUnsavedAllocationControlIds");
            if (result == null)
            {
                return string.Empty;
            }
            return result.ToString();
        }

        public bool IsDocumentProtected()
        {
            return UtilProtection.IsDocumentProtected();
        }

        public bool IsCurrentSelectionProtected(string currentUserEmail)
        {
            return UtilProtection.IsDocumentProtected();
        }

        public void InsertDocumentShapeObject(string documentUrl, bool linkToFile)
        {
            Globals.ThisAddIn.InsertDocumentShapeObject(documentUrl, linkToFile);
        }

        public void InsertMergedDocument(string documentString, string fileType)
        {
            // documentString must be Base64; invalid input makes FromBase64String throw a
            // FormatException, which is not caught here. The same holds for the insert, extract
            // and open methods that follow.
            byte[] decodedByteArray = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.InsertMergedDocument(decodedByteArray, fileType);
        }

        public void InsertMergedDocumentNextLine(string documentString, string fileType)
        {
            byte[] decodedByteArray = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.InsertMergedDocumentNextLine(decodedByteArray, fileType);
        }

        public void InsertMergedDocumentObject(string documentString, string fileType)
        {
            byte[] decodedByteArray = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.InsertMergedDocumentObject(decodedByteArray, fileType);
        }

        public void InsertDownloadedPdfObject(string documentString, bool linkToFile)
        {
            byte[] decodedByteArray = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.InsertDownloadedPdfObject(decodedByteArray, linkToFile);
        }

        public void InsertMergedDocumentObjectNextLine(string documentString, string fileType)
        {
            byte[] decodedByteArray = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.InsertMergedDocumentObjectNextLine(decodedByteArray, fileType);
        }

        public void ExtractMergedDocument(string documentString, string calledFrom, string fileType)
        {
            byte[] decodedByteArray = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.ExtractMergedDocument(decodedByteArray, calledFrom, fileType);
        }

        public void OpenMergedDocument(string documentString, string fileType)
        {
            byte[] decodedByteArray = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.OpenMergedDocument(decodedByteArray, fileType);
        }

        public void OpenDocument(string documentUrl, string fileType)
        {
            Globals.ThisAddIn.OpenDocument(documentUrl, fileType);
        }

        public string GetTextSelection()
        {
            return UtilSelection.GetTextSelection();
        }

        /// <summary>
        /// When the arguments are omitted, 0 and false are passed on to Allocations.
        /// </summary>
        public string GetSelectedRangeAddress(int limitRange = 0, bool isHeaderRange = false)
        {
            return Allocations.GetSelectedRangeAddress(limitRange, isHeaderRange);
        }        

        public string GetSelectedAllocationRangeAddress(int limitRange = 0)
        {
            return Allocations.GetAndValidateSelectedAllocationRangeAddress(limitRange);
        }

        public string CreateAllocationRanges(string headerAddress, string allocationAddress, string previewAddress)
        {
            return Allocations.CreateAllocationRanges(headerAddress, allocationAddress, previewAddress);
        }

        public void DeleteAllocation(string controlId)
        {
            Allocations.Delete(controlId);
        }

        public void SelectRangeByAddress(string rangeAddress)
        {
            Allocations.SelectRangeByAddress(rangeAddress);
        }

        public string SelectAllocationRange(string controlId)
        {
            string rangeAddress = string.Empty;
            // Looks up the range name for the control id, moves the selection to that range, and
            // returns its address. An unknown id gives an empty string and no navigation.
            string rangeName = Allocations.GetAllocationRangeName(controlId);

            if (!string.IsNullOrEmpty(rangeName))
            {
                Allocations.NavigateAllocationRange(rangeName);
                rangeAddress = Allocations.GetRangeAddress(rangeName);

                if (!string.IsNullOrEmpty(rangeAddress))
                {
                    return rangeAddress;
                }
            }

            return rangeAddress;
        }

        public string GetHeaderRangeAddress(string controlId)
        {
            string rangeAddress = string.Empty;
            // Same lookup as SelectAllocationRange but for the header range and without
            // navigating; empty when no name is found.
            string rangeName = Allocations.GetHeaderRangeName(controlId);

            if (!string.IsNullOrEmpty(rangeName))
            {
                rangeAddress = Allocations.GetRangeAddress(rangeName);

                if (!string.IsNullOrEmpty(rangeAddress))
                {
                    return rangeAddress;
                }
            }

            return rangeAddress;
        }

        public string GetPreviewRangeAddress(string controlId)
        {
            string rangeAddress = string.Empty;
            // Same as GetHeaderRangeAddress but for the preview range name.
            string rangeName = Allocations.GetPreviewRangeName(controlId);

            if (!string.IsNullOrEmpty(rangeName))
            {
                rangeAddress = Allocations.GetRangeAddress(rangeName);

                if (!string.IsNullOrEmpty(rangeAddress))
                {
                    return rangeAddress;
                }
            }

            return rangeAddress;
        }

        public void SetSaveRequired()
        {
            Globals.ThisAddIn.SaveRequired = true;
        }

        public int GetWordCount()
        {
            var workSheet = Globals.ThisAddIn.Application.ActiveSheet as Worksheet;
            // COUNTA over every cell of the active sheet counts the non-empty cells; its double
            // result is cast to int.
            int count = (int)Globals.ThisAddIn.Application.WorksheetFunction.CountA(workSheet.Cells);
            return count;            
        }

        public string GetAddinType()
        {
            return "excel2010";
        }

        public void GetFocus()
        {
            this.Focus();
        }
        #endregion
    }
}

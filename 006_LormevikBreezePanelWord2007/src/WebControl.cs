/*
 * Hosts a web page inside a Word task pane and exposes this control to that page's script, so the
 * page can call the public methods here to read and change the active Word document. LoadWeb
 * starts the flow: it either posts login form data or navigates to a trust sign-in address, then
 * attaches the DocumentCompleted handler and makes this instance the page's scripting object. The
 * navigation handlers redirect certain landing and sign-out pages, and they report failed
 * navigations through LoginFailed. The selection methods share the static
 * _lastSelectionInformation. IntelligentSelectControl, RefreshIntelligentSelect and
 * GetSuggestionStartAndEnd fill it, and GetAllocationBase64Preview, GetSuggestionSummary,
 * GetSuggestionText and SelectSuggested read it. Most of the remaining methods forward to helper
 * classes, to Globals.ThisAddIn, or to script functions in the loaded page.
 */
namespace Lormevik.BreezePanel.Word2007
{
    using Microsoft.Office.Interop.Word;
    using Lormevik.BreezePanel.Shared;
    using Lormevik.Breeze.Encrypt;
    using Lormevik.BreezePanel.Word2007.Objects;
    using Lormevik.BreezePanel.Word2007.UtilWord;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Reflection.Emit;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;
    using System.Text.RegularExpressions;
    using System.Web;
    using System.Windows.Forms;
    using Match = System.Text.RegularExpressions.Match;
    using Word = Microsoft.Office.Interop.Word;
    using BetterWebBrowser = Lormevik.BreezePanel.Excel2010.BetterWebBrowser;
    using WebBrowserNavigateErrorEventArgs = Lormevik.BreezePanel.Excel2010.WebBrowserNavigateErrorEventArgs;

    /// <summary>
    /// ComVisible(true) is required for an instance to be assigned to the browser's
    /// ObjectForScripting, which is how page script reaches these public methods through
    /// window.external.
    /// </summary>
    [ComVisible(true), PermissionSet(SecurityAction.Demand, Name="FullTrust")]
    public class WebControl : UserControl
    {
        /// <summary>
        /// Created in InitializeComponent and docked to fill the control; every page load, script
        /// call and visibility change goes through this one browser.
        /// </summary>
        private BetterWebBrowser BetterWebBrowserControl;
        /// <summary>
        /// Nothing here assigns it, so it stays null unless set elsewhere, and Dispose skips it in
        /// that case.
        /// </summary>
        private IContainer components = null;
        /// <summary>
        /// Static, so all WebControl instances share one value. It holds the last result of
        /// Suggestions.GetSelectedContentRange, stays null until the first successful call, and is
        /// reset to null at the start of IntelligentSelectControl.
        /// </summary>
        private static SelectionInformation _lastSelectionInformation;
        /// <summary>
        /// Raised by OnDisplayTrustedProviders, which page script calls with the provider list as
        /// one string.
        /// </summary>
        public delegate void DisplayTrustedProvidersEventHandler(string providers);
        public event DisplayTrustedProvidersEventHandler DisplayTrustedProviders;
        public delegate void LoginFailedEventHandler(string message);
        public event LoginFailedEventHandler LoginFailed;
        /// <summary>
        /// isNtlm arrives from page script as a string and is passed on unchanged.
        /// </summary>
        public delegate void LoginSuccessEventHandler(string isNtlm);
        public event LoginSuccessEventHandler LoginSuccess;

        /// <summary>
        /// InitializeComponent must run first, because it creates the browser that the handlers are
        /// attached to. Navigated and NavigateError are wired once here, while DocumentCompleted is
        /// wired in LoadWeb.
        /// </summary>
        public WebControl()
        {
            this.InitializeComponent();
            this.BetterWebBrowserControl.Navigated += this.BetterWebBrowserControl_Navigated;
            this.BetterWebBrowserControl.NavigateError += this.BetterWebBrowserControl_NavigateError;
        }

        /// <summary>
        /// Returns exactly what UtilSelection.IsTextSelected reports; page script uses it to check
        /// for a selection before asking for suggestions.
        /// </summary>
        public bool CheckSuggestionSelection()
        {
            if (UtilSelection.IsTextSelected())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Script cannot take the value from Allocations.Create directly, so it is returned as its
        /// ToString text.
        /// </summary>
        public string CreateAllocation(string title, string contributorEmail, string contributor)
        {
            return Allocations.Create(title, contributorEmail, contributor).ToString();
        }

        /// <summary>
        /// The Guid constructor throws on a null or badly formatted controlId, so
        /// Allocations.Delete is never reached in that case and the exception goes back to the
        /// calling script.
        /// </summary>
        public void DeleteAllocation(string controlId, string emailAddress)
        {
            Guid id = new Guid(controlId);
            Allocations.Delete(id, emailAddress);
        }

        /// <summary>
        /// Disposes the designer container when one exists, then lets the base class release the
        /// browser and the other child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs whenever the hosted page's document takes focus. It makes the containing control
        /// activate this pane, so keyboard focus follows the click into the page.
        /// </summary>
        private void Document_Focusing(object sender, HtmlElementEventArgs e)
        {
            IContainerControl containerControl = this.GetContainerControl();
            containerControl.ActivateControl(this);
        }

        /// <summary>
        /// Returns the result of Allocations.Finalize unchanged to the page.
        /// </summary>
        public bool FinalizeDocument()
        {
            return Allocations.Finalize();
        }

        /// <summary>
        /// A fixed host identifier that the page can read to know which Office add-in is calling
        /// it.
        /// </summary>
        public string GetAddinType()
        {
            return "word2007";
        }

        public string AssemblyVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// Reads only the stored selection information, so it returns the preview of the last range
        /// captured by one of the selection methods, or an empty string when none has been
        /// captured.
        /// </summary>
        public string GetAllocationBase64Preview(string controlId)
        {
            if (_lastSelectionInformation != null)
            {
                return _lastSelectionInformation.Base64Preview;
            }
            return string.Empty;
        }

        public string GetBreezeUrl()
        {
            string fullString = this.BetterWebBrowserControl.Url.ToString();
            fullString = fullString.Substring(0, fullString.LastIndexOf('/'));
            return fullString;
        }

        /// <summary>
        /// Document.Name is the file name without its folder; the _Document cast reaches that
        /// member through the interop interface.
        /// </summary>
        public string GetDocumentTitle()
        {
            return ((_Document)Globals.ThisAddIn.Application.ActiveDocument).Name;
        }

        public string GetDocumentUrl()
        {
            return UtilDocument.GetActiveDocumentUrl();
        }

        public void GetFocus()
        {
            this.Focus();
        }

        /// <summary>
        /// Calls the page's GetDocumentUrl script function. A null result, for example when the
        /// function returns nothing, becomes an empty string.
        /// </summary>
        public string GetPanelDocumentUrl()
        {
            object result = this.BetterWebBrowserControl.Document.InvokeScript("GetDocumentUrl");
            if (result == null)
            {
                return string.Empty;
            }
            return result.ToString();
        }

        /// <summary>
        /// ComputeStatistics takes its option as a boxed object passed by ref, as the Word interop
        /// signature requires; false counts words without ignoring punctuation.
        /// </summary>
        public int GetWordCount()
        {
            object ignorePunct = false;
            try
            {
                return ((_Document)Globals.ThisAddIn.Application.ActiveDocument).ComputeStatistics(WdStatistic.wdStatisticWords, ref ignorePunct);
            }
            catch (Exception exception)
            {
                // The text is compared exactly. Only this no-document case gives -1, and any other
                // failure gives 0, so callers can tell "no document" apart from other errors.
                if (exception.Message == "This command is not available because no document is open.")
                {
                    return -1;
                }
                return 0;
            }
        }

        /// <summary>
        /// Signs the panel in by one of two routes, chosen by trustedProviderName. An empty value
        /// or "forms" posts credentials to the login page; any other value goes through the trust
        /// sign-in page or straight to the home page, depending on cookies. Any exception is shown
        /// in a message box and is not rethrown.
        /// </summary>
        public void LoadWeb(string serverUrl, string username, string password, string addInVersion, string trustedProviderName, string serviceTokenUrl, string relyingParty)
        {
            try
            {
                // Forms login target; serverUrl is used as given, so a trailing slash on it
                // produces a double slash here.
                string url = serverUrl + "/_layouts/Lormevik.BreezePanel/Login.aspx";
                // Each value goes through EncryptionManager.EncryptSHA512 and is then URL-encoded,
                // so any '+', '/' or '=' in the result can sit safely inside the form-urlencoded
                // body built below.
                string server = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512(serverUrl));
                string userName = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512(username));
                string passWord = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512(password));
                string version = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512(addInVersion));
                string providerName = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512(trustedProviderName));
                string tokenUrl = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512(serviceTokenUrl));
                string party = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512(relyingParty));
                // Builds the POST body as key=value pairs joined by '&', seven fields in a fixed
                // order.
                string formData = "Server" + "=" + server + "&" + "Username" + "=" + userName + "&" + "Password" + "=" + passWord + "&" + "Version" + "=" + version + "&" + "ProviderName" + "=" + providerName + "&" + "ServiceTokenUrl" + "=" + tokenUrl + "&" + "RelyingParty" + "=" + party;

                // ToLower makes the "forms" check case-insensitive, so "Forms" and "FORMS" also
                // take the form-post route.
                if (string.IsNullOrEmpty(trustedProviderName) || trustedProviderName.ToLower() == "forms")
                {

                    // Sends formData as the POST body in UTF-8, with null as the target frame and
                    // the content-type header the login page reads the fields by.
                    this.BetterWebBrowserControl.Navigate(url, null, System.Text.Encoding.UTF8.GetBytes(formData), "Content-Type: application/x-www-form-urlencoded\r\n");
                }
                else
                {
                    // Hides the browser during the redirect chain; the Navigated,
                    // DocumentCompleted and NavigateError handlers each make it visible again.
                    string location = string.Empty;
                    this.BetterWebBrowserControl.Visible = false;
                    // With no loaded document or no cookie string, there is nothing to check, so
                    // the trust sign-in page is used.
                    if ((this.BetterWebBrowserControl.Document == null) || (this.BetterWebBrowserControl.Document.Cookie == null))
                    {
                        location = string.Format("{0}/_trust/default.aspx?trust={1}&ReturnUrl=/_layouts/Authenticate.aspx?source={2}", serverUrl, trustedProviderName, serverUrl + "/_layouts/Lormevik.BreezePanel/Home.aspx?firstLanding=yes");
                    }
                    else
                    {
                        // document.cookie is one string of "name=value" entries separated by "; ",
                        // so after splitting every entry except the first keeps a leading space.
                        string[] cookieCollection = BetterWebBrowserControl.Document.Cookie.Split(new[] { ';' });

                        // Contains matches the text anywhere in an entry, value included, and the
                        // first matching entry wins.
                        var fedAuthCookie = cookieCollection.FirstOrDefault(x => x.Contains("FedAuth"));
                        if (fedAuthCookie == null)
                        {
                            // we dont have the cookie - go fetch it
                            location = string.Format("{0}/_trust/default.aspx?trust={1}&ReturnUrl=/_layouts/Authenticate.aspx?source={2}", serverUrl, trustedProviderName, serverUrl + "/_layouts/Lormevik.BreezePanel/Home.aspx?firstLanding=yes");
                        }
                        else
                        {
                            // we have the cookie - but have we validated the user?
                            var userEmailCookie = cookieCollection.FirstOrDefault(x => x.Contains("BreezeUserEmail"));
                            // Stays empty unless an entry with the user-email name splits into
                            // exactly two parts.
                            string validatedUserEmail = string.Empty;
                            if (!string.IsNullOrEmpty(userEmailCookie))
                            {
                                if (userEmailCookie.Split(new[] { '=' }).Count() == 2)
                                {
                                    validatedUserEmail = userEmailCookie.Split(new[] { '=' })[1];
                                }
                            }

                            if (!string.IsNullOrEmpty(validatedUserEmail))
                            {
                                // The federation cookie and a user email are both present, so
                                // sign-in is skipped and the home page loads directly.
                                // string.Format has no arguments here and returns the built text.
                                location = string.Format(serverUrl + "/_layouts/Lormevik.BreezePanel/Home.aspx?firstLanding=yes");
                            }
                            else
                            {
                                // cookie doesnt contain user email - go fetch it
                                location = string.Format("{0}/_trust/default.aspx?trust={1}&ReturnUrl=/_layouts/Authenticate.aspx?source={2}", serverUrl, trustedProviderName, serverUrl + "/_layouts/Lormevik.BreezePanel/Home.aspx?firstLanding=yes");
                            }
                        }
                    }

                    // Navigates to whichever of the two addresses the cookie checks chose.
                    this.BetterWebBrowserControl.Navigate(location);
                }

                // Removing before adding keeps a single DocumentCompleted subscription however
                // often LoadWeb is called; removing a handler that is not attached does nothing.
                this.BetterWebBrowserControl.DocumentCompleted -= this.BetterWebBrowserControl_DocumentCompleted;
                this.BetterWebBrowserControl.DocumentCompleted += this.BetterWebBrowserControl_DocumentCompleted;
                // Makes this instance the page's window.external, which is how the login and home
                // pages call the public methods and the On... event raisers.
                this.BetterWebBrowserControl.ObjectForScripting = this;
            }
            catch (Exception exception)
            {
                // The caption is a fixed panel title; after the message the method simply returns,
                // so the browser may stay hidden if the trust route had started.
                MessageBox.Show(exception.Message, "Breeze Panel");
            }
        }

        /// <summary>
        /// After each navigation, a landing page whose address contains "/pages/welcome.aspx"
        /// (checked case-insensitively) is replaced by the panel home page on the same host.
        /// </summary>
        private void BetterWebBrowserControl_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            if (this.BetterWebBrowserControl.Document.Url.ToString().ToLower().Contains(@"/pages/welcome.aspx"))
            {
                this.BetterWebBrowserControl.Navigate(string.Format(this.BetterWebBrowserControl.Document.Url.Scheme + "://" + this.BetterWebBrowserControl.Document.Url.Authority + "/_layouts/Lormevik.BreezePanel/Home.aspx?firstLanding=yes"));
            }

            // Shows the browser that the trust route of LoadWeb hid.
            this.BetterWebBrowserControl.Visible = true;
        }

        /// <summary>
        /// Attached in LoadWeb. It runs for each completed load, makes the browser visible, wires
        /// the focus handler, and follows WS-Federation sign-out pages back to their reply address.
        /// </summary>
        private void BetterWebBrowserControl_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            this.BetterWebBrowserControl.Visible = true;

            if (this.BetterWebBrowserControl.Document != null)
            {
                // Removing before adding leaves exactly one Focusing subscription on the current
                // document, even though this event fires again for every completed load.
                this.BetterWebBrowserControl.Document.Focusing -= Document_Focusing;
                this.BetterWebBrowserControl.Document.Focusing += Document_Focusing;

                // "wsignout1.0" is the WS-Federation sign-out action value; when it appears in the
                // address, the page is a sign-out response carrying a wreply target.
                if (this.BetterWebBrowserControl.Document.Url.ToString().ToLower().Contains(@"wsignout1.0"))
                {
                    Uri newUri = new Uri(this.BetterWebBrowserControl.Document.Url.ToString());
                    string loginPage = HttpUtility.ParseQueryString(newUri.Query).Get("wreply");

                    // When wreply is missing or empty, the browser stays on the sign-out page.
                    if (!string.IsNullOrEmpty(loginPage))
                    {
                        BetterWebBrowserControl.Navigate(loginPage);
                    }
                }
            }
        }

        private void BetterWebBrowserControl_NavigateError(object sender, WebBrowserNavigateErrorEventArgs e)
        {
            this.BetterWebBrowserControl.Visible = true;
            int queryIndex = e.Url.IndexOf('?');
            string errorUrl = queryIndex >= 0 ? e.Url.Substring(0, queryIndex) : e.Url;
            this.OnLoginFailed("Cannot navigate to " + errorUrl);
        }

        /// <summary>
        /// Restores the stored selection first, then returns the selected content as Base64 so it
        /// can pass to script as a string. Any failure is logged and gives an empty string.
        /// </summary>
        public string GetSuggestionText()
        {
            this.SelectSuggested();

            try
            {
                if (!UtilSelection.IsTextSelected())
                {
                    // The second argument is true only when no text is selected after
                    // SelectSuggested ran.
                    return Convert.ToBase64String(Suggestions.GetSelectedContent(Globals.ThisAddIn.Application.ActiveDocument, true));
                }
                return Convert.ToBase64String(Suggestions.GetSelectedContent(Globals.ThisAddIn.Application.ActiveDocument, false));
            }
            catch (Exception exception)
            {
                BreezeLogHelper.Error(exception);
            }
            return string.Empty;
        }

        /// <summary>
        /// Captures the current selection's range into the shared field and returns its
        /// SelectionSummary. If the capture throws, the field keeps its earlier value, so the
        /// summary can come from a previous call; it is an empty string only when nothing was ever
        /// stored.
        /// </summary>
        public string GetSuggestionStartAndEnd()
        {
            try
            {
                bool requireSelectStart = !UtilSelection.IsTextSelected();
                _lastSelectionInformation = Suggestions.GetSelectedContentRange(Globals.ThisAddIn.Application.ActiveDocument, requireSelectStart);
            }
            catch (Exception exception)
            {
                BreezeLogHelper.Error(exception);
            }

            if (_lastSelectionInformation == null)
            {
                return string.Empty;
            }

            return _lastSelectionInformation.SelectionSummary;
        }

        /// <summary>
        /// Reapplies the stored range to the Word selection, then returns the short summary. It
        /// returns an empty string when nothing has been captured.
        /// </summary>
        public string GetSuggestionSummary()
        {
            this.SelectSuggested();
            if (_lastSelectionInformation == null)
            {
                return string.Empty;
            }
            return _lastSelectionInformation.SelectionSimpleSummary;
        }

        /// <summary>
        /// Returns an empty string instead of calling GetTextSelection when nothing is selected.
        /// </summary>
        public string GetTextSelection()
        {
            if (!UtilSelection.IsTextSelected())
            {
                return string.Empty;
            }
            return UtilSelection.GetTextSelection();
        }

        /// <summary>
        /// Designer layout. The browser fills the whole control, with a 20x20 minimum size and
        /// font-based scaling.
        /// </summary>
        private void InitializeComponent()
        {
            this.BetterWebBrowserControl = new BetterWebBrowser();
            base.SuspendLayout();
            this.BetterWebBrowserControl.Dock = DockStyle.Fill;
            this.BetterWebBrowserControl.Location = new Point(0, 0);
            this.BetterWebBrowserControl.MinimumSize = new Size(20, 20);
            this.BetterWebBrowserControl.Name = "BetterWebBrowserControl";
            this.BetterWebBrowserControl.Size = new Size(150, 150);
            this.BetterWebBrowserControl.TabIndex = 0;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.Controls.Add(this.BetterWebBrowserControl);
            base.Name = "WebControl";
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Passes the address and the link flag straight to the add-in, which does the insertion.
        /// </summary>
        public void InsertDocumentShapeObject(string documentUrl, bool linkToFile)
        {
            Globals.ThisAddIn.InsertDocumentShapeObject(documentUrl, linkToFile);
        }

        /// <summary>
        /// The page sends file content as Base64 text. Convert.FromBase64String throws
        /// FormatException on malformed input before the add-in is called; otherwise the decoded
        /// bytes and file type are handed on unchanged.
        /// </summary>
        public void InsertMergedDocument(string documentString, string fileType)
        {
            byte[] bytes = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.InsertMergedDocument(bytes, fileType);
        }

        /// <summary>
        /// Same Base64 decode as the merged-document insert, passed to the add-in's PDF content
        /// insert.
        /// </summary>
        public void InsertPdfDocumentContent(string documentString, string fileType)
        {
            byte[] bytes = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.InsertPdfContent(bytes, fileType);
        }

        /// <summary>
        /// Variant of the PDF content insert that calls the add-in's next-line method with the same
        /// decoded bytes.
        /// </summary>
        public void InsertPdfDocumentContentNextline(string documentString, string fileType)
        {
            byte[] bytes = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.InsertPdfContentNextline(bytes, fileType);
        }

        /// <summary>
        /// Variant of InsertMergedDocument that calls the add-in's next-line method.
        /// </summary>
        public void InsertMergedDocumentNextLine(string documentString, string fileType)
        {
            byte[] bytes = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.InsertMergedDocumentNextLine(bytes, fileType);
        }

        /// <summary>
        /// Decodes the Base64 file and has the add-in insert it through its object method.
        /// </summary>
        public void InsertMergedDocumentObject(string documentString, string fileType)
        {
            byte[] bytes = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.InsertMergedDocumentObject(bytes, fileType);
        }

        /// <summary>
        /// Decodes the Base64 PDF and passes the link flag through to the add-in.
        /// </summary>
        public void InsertDownloadedPdfObject(string documentString, bool linkToFile)
        {
            byte[] bytes = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.InsertDownloadedPdfObject(bytes, linkToFile);
        }

        /// <summary>
        /// Next-line counterpart of InsertMergedDocumentObject, with the same decoding.
        /// </summary>
        public void InsertMergedDocumentObjectNextLine(string documentString, string fileType)
        {
            byte[] bytes = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.InsertMergedDocumentObjectNextLine(bytes, fileType);
        }

        /// <summary>
        /// Decodes the Base64 file and passes calledFrom and fileType through to the add-in's
        /// extract method.
        /// </summary>
        public void ExtractMergedDocument(string documentString, string calledFrom, string fileType)
        {
            byte[] bytes = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.ExtractMergedDocument(bytes, calledFrom, fileType);
        }

        /// <summary>
        /// Decodes the Base64 file and has the add-in open it.
        /// </summary>
        public void OpenMergedDocument(string documentString, string fileType)
        {
            byte[] bytes = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.OpenMergedDocument(bytes, fileType);
        }

        /// <summary>
        /// Opens by address; no decoding is needed since only the URL is passed.
        /// </summary>
        public void OpenDocument(string documentUrl, string fileType)
        {
            Globals.ThisAddIn.OpenDocument(documentUrl, fileType);
        }

        /// <summary>
        /// Returns UtilProtection's answer for the current selection and user email without change.
        /// </summary>
        public bool IsCurrentSelectionProtected(string currentUserEmail)
        {
            return UtilProtection.IsCurrentSelectionProtected(currentUserEmail);
        }

        /// <summary>
        /// Returns UtilProtection's answer for the whole active document.
        /// </summary>
        public bool IsDocumentProtected()
        {
            return UtilProtection.IsDocumentProtected();
        }

        /// <summary>
        /// Guesses a title for the content at the cursor and returns it as text, starting from "No
        /// Title Found". A text selection or a text box uses UtilSelection. A table uses the
        /// longest cell in the first row. Otherwise it tries, in order, a heading, bold text and a
        /// question sentence before the cursor. The user's selection is restored before returning,
        /// even on failure.
        /// </summary>
        public string IntelligentAllocationTitle()
        {
            string textValue = "No Title Found";
            // These boxed values are reused for several GoTo calls; the page GoTo goes to the
            // previous item with 9 as its count argument.
            object unit = WdGoToItem.wdGoToPage;
            object direction = WdGoToDirection.wdGoToPrevious;
            object countHeadingLevel = 9;
            object nullstr = Missing.Value;
            // Saved so every branch, and the catch block, can put the user's selection back.
            Range originalSelection = Globals.ThisAddIn.Application.ActiveWindow.Selection.Range;

            try
            {
                // With selected text, or a cursor inside a text box, the title comes from
                // UtilSelection instead of the search below.
                if (!UtilSelection.IsTextSelected() && !UtilSelection.IsSelectionInTextBox())
                {
                    if ((bool)Globals.ThisAddIn.Application.ActiveWindow.Selection.get_Information(WdInformation.wdWithInTable))
                    {
                        Range selectionRange = Globals.ThisAddIn.Application.ActiveWindow.Selection.Range;

                        if (selectionRange.Tables.Count > 0)
                        {
                            // Only the first row of the selection is scanned, keeping the longest
                            // cell text. Because the comparison starts against the 14-character
                            // default, a cell must be longer than that to replace it.
                            Row row = selectionRange.Rows[1];
                            Cells cells = row.Cells;
                            foreach (Cell cell in cells)
                            {
                                if (cell.Range.Text.Length > textValue.Length)
                                {
                                    textValue = cell.Range.Text;
                                }
                            }
                        }
                    }
                    else
                    {
                        object Unit1 = WdUnits.wdLine;
                        object Unit2 = WdUnits.wdSentence;
                        object Count = 1;
                        object Extend = WdMovementType.wdExtend;
                        object GotoNextItem = WdGoToItem.wdGoToHeading;

                        // Moves to the previous page position, widens the selection from there to
                        // the end of the original selection, and keeps that span in goToRange as
                        // the search area for the bold and question-mark steps.
                        Globals.ThisAddIn.Application.ActiveWindow.Selection.GoTo(ref unit, ref direction, ref countHeadingLevel, ref nullstr);
                        Globals.ThisAddIn.Application.ActiveWindow.Selection.SetRange(Globals.ThisAddIn.Application.ActiveWindow.Selection.Range.Start, originalSelection.End);
                        Range goToRange = Globals.ThisAddIn.Application.ActiveWindow.Selection.Range;
                        originalSelection.Select();

                        bool originalSelectionFormattedAsHeading = false;
                        // Jumps to the previous heading and selects its whole line by going to the
                        // line start and extending to the line end.
                        Globals.ThisAddIn.Application.ActiveWindow.Selection.GoTo(ref GotoNextItem, ref direction, ref nullstr, ref nullstr);
                        Globals.ThisAddIn.Application.ActiveWindow.Selection.HomeKey(ref Unit1, ref nullstr);
                        Globals.ThisAddIn.Application.ActiveWindow.Selection.EndKey(ref Unit1, ref Extend);
                        // Selection.Style can return something other than a Style object; as gives
                        // null then, and the heading flag stays false.
                        Word.Style s = Globals.ThisAddIn.Application.ActiveWindow.Selection.Style as Word.Style;
                        if (s != null)
                        {
                            // Any style whose local name contains "heading", ignoring case,
                            // counts, for example "Heading 2".
                            originalSelectionFormattedAsHeading = s.NameLocal.IndexOf("heading", 0, StringComparison.CurrentCultureIgnoreCase) != -1;
                        }

                        if (originalSelectionFormattedAsHeading)
                        {
                            // Both values are page numbers. Original page 14 and heading page 5
                            // give 9, so the heading is kept; heading page 3 gives 11, so it is
                            // dropped and the bold search runs instead.
                            int endRowCol = (int)originalSelection.get_Information(WdInformation.wdActiveEndPageNumber);
                            int endRow = (int)Globals.ThisAddIn.Application.ActiveWindow.Selection.get_Information(WdInformation.wdActiveEndPageNumber);

                            if (endRowCol - endRow <= 10)
                            {
                                Globals.ThisAddIn.Application.ActiveWindow.Selection.HomeKey(ref Unit1, ref nullstr);
                                Globals.ThisAddIn.Application.ActiveWindow.Selection.EndKey(ref Unit1, ref Extend);
                            }
                            else
                            {
                                originalSelectionFormattedAsHeading = false;
                            }
                        }

                        if (originalSelectionFormattedAsHeading)
                        {
                            // The heading line selected above becomes the title text.
                            textValue = Globals.ThisAddIn.Application.ActiveWindow.Selection.Text;
                        }
                        else
                        {
                            bool boldFound = false;

                            Range findRange = goToRange;
                            bool findParagraphMarker = false;
                            int goToStart = goToRange.Start;
                            // The values fill Execute's positional slots: false lands in the
                            // Forward slot, wdFindStop in Wrap and true in Format. With no
                            // FindText, the search looks for bold formatting alone, backwards,
                            // without wrapping.
                            object mathFound = true;
                            object matchWrap = WdFindWrap.wdFindStop;
                            object notMatchCase = false;
                            
                            do
                            {
                                // -1 is the Word value for true, so only bold runs match.
                                findRange.Find.Font.Bold = -1;
                                findRange.Find.Forward = false;
                                findRange.Find.IgnoreSpace = true;

                                bool found = findRange.Find.Execute(ref nullstr, ref nullstr, ref nullstr, ref nullstr, ref nullstr, ref nullstr, ref notMatchCase, ref matchWrap, ref mathFound, ref nullstr, ref nullstr, ref nullstr, ref nullstr, ref nullstr, ref nullstr);

                                if (!found)
                                {
                                    break;
                                }
                                else
                                {
                                    // A bold paragraph mark on its own is not a title. The range
                                    // is narrowed to end where that mark starts and the loop
                                    // searches again, so goToStart 100 and a hit at 250 give a
                                    // next search over 100 to 250.
                                    if (findRange.Text == "\r")
                                    {
                                        findParagraphMarker = true;
                                        int goToEnd = findRange.Start;
                                        findRange.Start = goToStart;
                                        findRange.End = goToEnd;
                                    }
                                    else //found a result
                                    {
                                        findParagraphMarker = false;
                                        // Selects the bold hit, extends one line unit to the left,
                                        // then stretches the selection to the original end; that
                                        // text becomes the title.
                                        findRange.Select();
                                        Globals.ThisAddIn.Application.ActiveWindow.Selection.MoveLeft(ref Unit1, ref Count, ref Extend);
                                        Globals.ThisAddIn.Application.ActiveWindow.Selection.SetRange(Globals.ThisAddIn.Application.ActiveWindow.Selection.Range.Start, originalSelection.End);
                                        Globals.ThisAddIn.Application.ActiveWindow.Selection.Select();
                                        boldFound = true;
                                    }
                                }
                            } while (findParagraphMarker);

                            if (boldFound)
                            {
                                textValue = Globals.ThisAddIn.Application.ActiveWindow.Selection.Text;

                                // Strips carriage returns, vertical tabs (Word's manual line
                                // breaks), newlines and spaces from both ends.
                                textValue = textValue.Trim(new char[4] { '\r', '\x0B', '\n', ' ' });

                                //at the begining - 
                                if ((textValue.StartsWith(@"/")) || (textValue.StartsWith(@"\")))
                                {
                                    // Drops one leading slash or backslash, so "\Title" becomes
                                    // "Title".
                                    textValue = textValue.Substring(1, textValue.Length - 1);
                                }
                            }
                            else
                            {
                                // No bold text was found. The previous-page span is rebuilt
                                // because the bold search may have narrowed goToRange.
                                Globals.ThisAddIn.Application.ActiveWindow.Selection.GoTo(ref unit, ref direction, ref countHeadingLevel, ref nullstr);
                                Globals.ThisAddIn.Application.ActiveWindow.Selection.SetRange(Globals.ThisAddIn.Application.ActiveWindow.Selection.Range.Start, originalSelection.End);
                                goToRange = Globals.ThisAddIn.Application.ActiveWindow.Selection.Range;

                                bool foundQuestion = false;
                                Range findQuestion = goToRange;
                                object findText = @"?";
                                object isWholeWord = false;
                                // Searches goToRange for a literal "?". The seventh slot is false
                                // here too, so the search runs backwards.
                                foundQuestion = findQuestion.Find.Execute(ref findText, ref isWholeWord, ref nullstr, ref nullstr, ref nullstr, ref nullstr, ref notMatchCase, ref nullstr, ref nullstr, ref nullstr, ref nullstr, ref nullstr, ref nullstr, ref nullstr, ref nullstr);

                                if (foundQuestion)
                                {
                                    findQuestion.Select();
                                    // Extends from the question mark one sentence to the left, so
                                    // the title is the question sentence before the cursor.
                                    Globals.ThisAddIn.Application.ActiveWindow.Selection.MoveLeft(ref Unit2, ref Count, ref Extend);

                                    textValue = Globals.ThisAddIn.Application.ActiveWindow.Selection.Text;
                                }
                            }
                        }
                    } 
                }
                else
                {
                    textValue = UtilSelection.GetAllocationTitleSelection();
                }

                // Restores the user's original selection once the title text has been read.
                originalSelection.Select();
            }
            catch (Exception exception)
            {
                // The title stays whatever it was when the exception happened, which is the
                // default text if nothing had been found yet.
                BreezeLogHelper.Error(exception);
                originalSelection.Select();
            }

            // The final TrimEnd also removes '\x07', the end-of-cell mark, so "Summary\r\x07" from
            // a table cell becomes "Summary".
            textValue = textValue.Trim();
            textValue = textValue.TrimEnd(new char[] { '\r', '\x07', '\n', ' '});

            return textValue;
        }

        /// <summary>
        /// Moves to the allocation's content control only when no text is selected. It then
        /// captures the current selection into the shared field and returns its summary. On failure
        /// the earlier stored value is kept.
        /// </summary>
        public string RefreshIntelligentSelect(string controlId)
        {
            if (!UtilSelection.IsTextSelected())
            {
                this.Navigate(controlId);
            }

            try
            {
                _lastSelectionInformation = Suggestions.GetSelectedContentRange(Globals.ThisAddIn.Application.ActiveDocument, false);
            }
            catch (Exception exception)
            {
                BreezeLogHelper.Error(exception);
            }

            if (_lastSelectionInformation == null)
            {
                return string.Empty;
            }

            return _lastSelectionInformation.SelectionSummary;
        }

        /// <summary>
        /// Places the selection on the allocation's content control, then widens it backwards to
        /// cover related context: the table row, a nearby heading, bold text or a question
        /// sentence. The widened range is stored in the shared field for later reads, the summary
        /// is returned, and the control is navigated to again.
        /// </summary>
        public string IntelligentSelectControl(string controlId)
        {
            // Cleared first, so readers see no stale range if the capture below does not complete.
            _lastSelectionInformation = null;
            string textValue = string.Empty;

            object Unit = WdGoToItem.wdGoToPage;
            object Direction = WdGoToDirection.wdGoToPrevious;
            object Count = 9;
            object Nullstr = Missing.Value;
            object Extend = WdMovementType.wdExtend;

            this.Navigate(controlId);
            // Taken after Navigate, so it is the content control's position, not where the user
            // was.
            Range originalSelection = Globals.ThisAddIn.Application.ActiveWindow.Selection.Range;
            try
            {
                // Builds the previous-page span in goToRange the same way as
                // IntelligentAllocationTitle, then reselects the control.
                Globals.ThisAddIn.Application.ActiveWindow.Selection.GoTo(ref Unit, ref Direction, ref Count, ref Nullstr);
                Globals.ThisAddIn.Application.ActiveWindow.Selection.SetRange(Globals.ThisAddIn.Application.ActiveWindow.Selection.Range.Start, originalSelection.End);
                Range goToRange = Globals.ThisAddIn.Application.ActiveWindow.Selection.Range;
                originalSelection.Select();

                if ((bool)Globals.ThisAddIn.Application.ActiveWindow.Selection.get_Information(WdInformation.wdWithInTable))
                {
                    // Inside a table, the suggestion is the whole row holding the control.
                    Globals.ThisAddIn.Application.ActiveWindow.Selection.SelectRow();
                    
                }
                else if(!UtilSelection.IsSelectionInTextBox())
                {
                    bool originalSelectionFormattedAsHeading = false;
                    object Goto_heading = WdGoToItem.wdGoToHeading;
                    object Unit1 = WdUnits.wdLine;
                   // Selects the line of the previous heading so its style can be tested.
                   Globals.ThisAddIn.Application.ActiveWindow.Selection.GoTo(ref Goto_heading, ref Direction, ref Nullstr, ref Nullstr);
                   Globals.ThisAddIn.Application.ActiveWindow.Selection.HomeKey(ref Unit1, ref Nullstr);
                   Globals.ThisAddIn.Application.ActiveWindow.Selection.EndKey(ref Unit1, ref Extend);

                    Word.Style s = Globals.ThisAddIn.Application.ActiveWindow.Selection.Style as Word.Style;

                    if (s != null)
                    {
                        originalSelectionFormattedAsHeading = s.NameLocal.IndexOf("heading", 0, StringComparison.CurrentCultureIgnoreCase) != -1;
                    }

                    if (originalSelectionFormattedAsHeading)
                    {
                        int endRowCol;
                        int endRow;
                        endRowCol = (int)originalSelection.get_Information(WdInformation.wdActiveEndPageNumber);
                        endRow = (int)Globals.ThisAddIn.Application.ActiveWindow.Selection.get_Information(WdInformation.wdActiveEndPageNumber);

                        // Within the ten-page window, the selection runs from the heading line
                        // start to the control's end, so the heading and everything after it up to
                        // the control are included.
                        if (endRowCol - endRow <= 10)
                        {
                            Globals.ThisAddIn.Application.ActiveWindow.Selection.SetRange(Globals.ThisAddIn.Application.ActiveWindow.Selection.Range.Start, originalSelection.End);
                            Globals.ThisAddIn.Application.ActiveWindow.Selection.Select();
                        }
                        else
                        {
                            originalSelectionFormattedAsHeading = false;
                        }
                    }

                    if (!originalSelectionFormattedAsHeading)
                    {
                        // found keeps the last Execute result, so after the loop it tells whether
                        // any bold hit ended the search.
                        bool found = false;
                        Range boldSearchRange = goToRange;
                        bool findParagraphMarker = false;
                        int goToStart = goToRange.Start;
                        object mathFound = true;
                        object matchWrap = WdFindWrap.wdFindStop;
                        object notMatchCase = false;
                        object Unit2 = WdUnits.wdSentence;
                        object Count2 = 1;
                        object Move = WdMovementType.wdMove;
                        do
                        {
                            boldSearchRange.Find.Font.Bold = -1;
                            boldSearchRange.Find.Forward = false;
                            boldSearchRange.Find.IgnoreSpace = true;

                            found = boldSearchRange.Find.Execute(ref Nullstr, ref Nullstr, ref Nullstr, ref Nullstr, ref Nullstr, ref Nullstr, ref notMatchCase, ref matchWrap, ref mathFound, ref Nullstr, ref Nullstr, ref Nullstr, ref Nullstr, ref Nullstr, ref Nullstr);

                            if (!found)
                            {
                                break;
                            }
                            else
                            {
                                if (boldSearchRange.Text == "\r")
                                {
                                    findParagraphMarker = true;
                                    int goToEnd = boldSearchRange.Start;
                                    boldSearchRange.Start = goToStart;
                                    boldSearchRange.End = goToEnd;
                                }
                                else //found a result
                                {
                                    findParagraphMarker = false;
                                    boldSearchRange.Select();
                                    // wdMove collapses the selection and moves it back one
                                    // sentence from the bold hit, and the next line extends from
                                    // there to the control's end.
                                    Globals.ThisAddIn.Application.ActiveWindow.Selection.MoveLeft(ref Unit2, ref Count2, ref Move);
                                    Globals.ThisAddIn.Application.ActiveWindow.Selection.SetRange(Globals.ThisAddIn.Application.ActiveWindow.Selection.Range.Start, originalSelection.End);
                                    Globals.ThisAddIn.Application.ActiveWindow.Selection.Select();
                                }
                            }
                        } while (findParagraphMarker);

                        // With no bold hit, it falls back to the nearest question mark before the
                        // control, or to the control's own range.
                        if (!found)
                        {
                            Globals.ThisAddIn.Application.ActiveWindow.Selection.GoTo(ref Unit, ref Direction, ref Count, ref Nullstr);
                            Globals.ThisAddIn.Application.ActiveWindow.Selection.SetRange(Globals.ThisAddIn.Application.ActiveWindow.Selection.Range.Start, originalSelection.End);
                            goToRange = Globals.ThisAddIn.Application.ActiveWindow.Selection.Range;

                            bool foundQuestion = false;
                            Range findRange = goToRange;
                            findRange.Find.Forward = false;
                            findRange.Find.Text = "?";
                            object MatchText = "?";
                            object nullMatchCase = false;

                            // The Execute arguments decide the search. As in the title method, the
                            // seventh slot gives a backwards search for "?".
                            foundQuestion = findRange.Find.Execute(ref MatchText, ref nullMatchCase, ref Nullstr, ref Nullstr, ref Nullstr, ref Nullstr, ref notMatchCase, ref Nullstr, ref Nullstr, ref Nullstr, ref Nullstr, ref Nullstr, ref Nullstr, ref Nullstr, ref Nullstr);
                            if (foundQuestion)
                            {
                                findRange.Select();
                                Globals.ThisAddIn.Application.ActiveWindow.Selection.MoveLeft(ref Unit2, ref Count2, ref Extend);
                                Globals.ThisAddIn.Application.ActiveWindow.Selection.SetRange(Globals.ThisAddIn.Application.ActiveWindow.Selection.Range.Start, originalSelection.End);
                                Globals.ThisAddIn.Application.ActiveWindow.Selection.Select();
                            }
                            else
                            {
                                // No question mark either, so the selection is put back on the
                                // control's original range.
                                Globals.ThisAddIn.Application.ActiveWindow.Selection.SetRange(originalSelection.Start, originalSelection.End);
                                Globals.ThisAddIn.Application.ActiveWindow.Selection.Select();
                            }
                        }
                        else if (originalSelection.Tables.Count > 1)
                        {
                            originalSelection.Select();
                        }
                    }
                }

                // Stores the final selection for later GetAllocationBase64Preview,
                // GetSuggestionSummary and SelectSuggested calls, and reads its summary.
                _lastSelectionInformation = Suggestions.GetSelectedContentRange(Globals.ThisAddIn.Application.ActiveDocument, false);
                textValue = _lastSelectionInformation == null ? string.Empty : _lastSelectionInformation.SelectionSummary;

                this.Navigate(controlId);
            }
            catch (Exception exception)
            {
                // On failure, the control's original range is reselected and captured instead, so
                // the caller still gets a summary. An exception raised inside this block is not
                // caught.
                BreezeLogHelper.Error(exception);
                Globals.ThisAddIn.Application.ActiveWindow.Selection.SetRange(originalSelection.Start, originalSelection.End);
                Globals.ThisAddIn.Application.ActiveWindow.Selection.Select();
                _lastSelectionInformation = Suggestions.GetSelectedContentRange(Globals.ThisAddIn.Application.ActiveDocument, false);
                textValue = _lastSelectionInformation == null ? string.Empty : _lastSelectionInformation.SelectionSummary;

                this.Navigate(controlId);
            }

            return textValue;
        }

        public void Logout()
        {
        }

        /// <summary>
        /// Forwards the width from the page to the add-in, which sizes the task pane.
        /// </summary>
        public void AdjustTaskPaneWidth(int width)
        {
            Globals.ThisAddIn.AdjustTaskPaneWidth(width);
        }

        /// <summary>
        /// Calls the page's DocumentChange script function with the URL as its single argument.
        /// </summary>
        public void DocumentChange(string url)
        {
            object[] paras = new object[] { url };
            this.BetterWebBrowserControl.Document.InvokeScript("DocumentChange", paras);
        }

        /// <summary>
        /// Calls the page's DocumentSave script function with no arguments.
        /// </summary>
        public void DocumentSave()
        {
            this.BetterWebBrowserControl.Document.InvokeScript("DocumentSave");
        }

        /// <summary>
        /// Returns Allocations' string answer to the page unchanged.
        /// </summary>
        public string CanCreatePrivateOrExternalAllocation()
        {
            return Allocations.CanCreatePrivateOrExternalAllocation();
        }

        /// <summary>
        /// Passes all four values straight to Allocations.CanCreate and returns its string result.
        /// </summary>
        public string CanCreateAllocation(string contributorName, string contributorEmail, bool isDocumentOwner, string currentUserEmail)
        {
            return Allocations.CanCreate(contributorName, contributorEmail, isDocumentOwner, currentUserEmail);
        }

        /// <summary>
        /// Calls the page's GetUnsavedAllocationControlIds script function; a null result becomes
        /// an empty string.
        /// </summary>
        public string GetUnsavedAllocationControlIds()
        {
            object result = this.BetterWebBrowserControl.Document.InvokeScript("GetUnsavedAllocationControlIds");
            if (result == null)
            {
                return string.Empty;
            }
            return result.ToString();
        }

        public void UpdateAllocation(string controlId, string title, string oldEmail, string newEmail)
        {
            // Like DeleteAllocation, a bad controlId throws in the Guid constructor before
            // Allocations.Update runs.
            Guid id = new Guid(controlId);
            Allocations.Update(id, title, oldEmail, newEmail);
        }

        /// <summary>
        /// Parsing and reformatting normalise the id, so "{0F8FAD5B-D9CB-469F-A165-70867728950E}"
        /// becomes "Allocation_0f8fad5b-d9cb-469f-a165-70867728950e", the lower-case hyphenated
        /// form used for the control name.
        /// </summary>
        public void Navigate(string controlId)
        {
            Guid guid = new Guid(controlId);
            UtilContentControl.NavigateToControl("Allocation_" + guid.ToString());
        }

        public void UnProtectDocument(string currentUserEmail)
        {
            UtilProtection.UnProtectDocument(currentUserEmail);
        }

        /// <summary>
        /// Passes true and the user's email to UtilProtection.ProtectDocument.
        /// </summary>
        public void ProtectDocument(string currentUserEmail)
        {
            UtilProtection.ProtectDocument(true, currentUserEmail);
        }

        /// <summary>
        /// Acts only on a protected document. It first removes the editable ranges granted to
        /// everyone, then enables ranges for this email; doing it in the other order would remove
        /// what was just enabled if the helpers overlap.
        /// </summary>
        public void EnableEditableRegions(string emailAddress)
        {
            if (UtilProtection.IsDocumentProtected())
            {
                object removeType = WdEditorType.wdEditorEveryone;
                UtilEditor.RemoveEditableRanges(removeType);
                UtilEditor.EnableEditableRanges(emailAddress);
            }
        }

        /// <summary>
        /// Reflects Word's read-only state of the active document.
        /// </summary>
        public bool IsReadOnly()
        {
            return Globals.ThisAddIn.Application.ActiveDocument.ReadOnly;
        }

        /// <summary>
        /// Saves the active document through the _Document interface.
        /// </summary>
        public void SaveDocument()
        {
            ((_Document)Globals.ThisAddIn.Application.ActiveDocument).Save();
        }

        /// <summary>
        /// Only sets the add-in's flag; the save itself is left to the add-in.
        /// </summary>
        public void SetSaveRequired()
        {
            Globals.ThisAddIn.SaveRequired = true;
        }
        
        /// <summary>
        /// Called by page script after a successful login to raise LoginSuccess.
        /// </summary>
        public void OnLoginSuccess(string isNtlm)
        {
            this.LoginSuccess(isNtlm);
        }

        /// <summary>
        /// Called by page script and by the NavigateError handler to raise LoginFailed with a
        /// message.
        /// </summary>
        public void OnLoginFailed(string message)
        {
            this.LoginFailed(message);
        }

        /// <summary>
        /// Called by page script to raise DisplayTrustedProviders with the provider list.
        /// </summary>
        public void OnDisplayTrustedProviders(string providers)
        {
            this.DisplayTrustedProviders(providers);
        }

        /// <summary>
        /// Reapplies the stored suggestion to Word's selection. A whole-document suggestion
        /// collapses the selection to position 0; otherwise the stored range's start and end are
        /// reselected. When nothing is stored, the selection is left as it is.
        /// </summary>
        public void SelectSuggested()
        {
            if (_lastSelectionInformation != null)
            {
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
        }
    }
}

/*
 * Hosts a web page inside a Word task pane and lets that page drive Word. LoadWeb signs in, either
 * by posting an encoded form to the server's Login.aspx or by sending the browser through the
 * server's trust sign-in pages. The Navigated, DocumentCompleted and NavigateError handlers
 * redirect between those pages and report failures through the LoginFailed event. Because LoadWeb
 * sets ObjectForScripting to this control, the page script can then call the public methods, most
 * of which forward to Word helpers or to Globals.ThisAddIn. The selection methods share the static
 * _lastSelectionInformation: IntelligentSelectControl, RefreshIntelligentSelect or
 * GetSuggestionStartAndEnd must fill it before GetAllocationBase64Preview, SelectSuggested,
 * GetSuggestionSummary or GetSuggestionText can use it.
 */
using Microsoft.Office.Interop.Word;
using Lormevik.Breeze.Encrypt;
using Lormevik.BreezePanel.Word2013.Objects;
using Lormevik.BreezePanel.Word2013.UtilWord;
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Web;
using System.Net;
using System.Security.Permissions;
using Lormevik.BreezePanel.Shared;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Net.NetworkInformation;
using System.IO;
using x = Microsoft.Office.Interop.Word;
using BetterWebBrowser = Lormevik.BreezePanel.Excel2010.BetterWebBrowser;
using WebBrowserNavigateErrorEventArgs = Lormevik.BreezePanel.Excel2010.WebBrowserNavigateErrorEventArgs;
using WebBrowserNavigateErrorEventHandler = Lormevik.BreezePanel.Excel2010.WebBrowserNavigateErrorEventHandler;

namespace Lormevik.BreezePanel.Word2013
{
    /// <summary>
    /// The WebBrowser control only accepts a COM-visible object as ObjectForScripting, so this
    /// attribute is what lets page script reach the public methods below.
    /// </summary>
    [ComVisibleAttribute(true)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public class WebControl : UserControl
    {
        /// <summary>
        /// Raised by OnLoginSuccess with the flag string lower-cased, so an input of "True" reaches
        /// subscribers as "true".
        /// </summary>
        public delegate void LoginSuccessEventHandler(string isNtlm);
        public event LoginSuccessEventHandler LoginSuccess;

        /// <summary>
        /// Raised by OnLoginFailed, either from page script or from
        /// BetterWebBrowserControl_NavigateError with a "Cannot navigate to" message.
        /// </summary>
        public delegate void LoginFailedEventHandler(string message);
        public event LoginFailedEventHandler LoginFailed;

        /// <summary>
        /// Raised by OnDisplayTrustedProviders with whatever providers string the page script
        /// passes in.
        /// </summary>
        public delegate void DisplayTrustedProvidersEventHandler(string providers);
        public event DisplayTrustedProvidersEventHandler DisplayTrustedProviders;

        /// <summary>
        /// Static, so every WebControl in the process shares it. It holds the last computed
        /// selection, and a method whose computation throws leaves the previous value in place.
        /// </summary>
        private static SelectionInformation _lastSelectionInformation;

        /// <summary>
        /// Created in InitializeComponent and docked to fill the control; every navigation and
        /// script call goes through it.
        /// </summary>
        private BetterWebBrowser BetterWebBrowserControl;

        /// <summary>
        /// InitializeComponent never assigns this, so Dispose skips it while it stays null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Load Functions and Events

        /// <summary>
        /// InitializeComponent must run first because it creates the browser these handlers attach
        /// to. DocumentCompleted is attached later, in LoadWeb.
        /// </summary>
        public WebControl()
        {
            InitializeComponent();
            this.BetterWebBrowserControl.Navigated += new WebBrowserNavigatedEventHandler(this.BetterWebBrowserControl_Navigated);
            this.BetterWebBrowserControl.NavigateError += new WebBrowserNavigateErrorEventHandler(this.BetterWebBrowserControl_NavigateError);
        }

        /// <summary>
        /// Attached to each completed page. When the page document takes focus, this control
        /// becomes the active control of its container.
        /// </summary>
        void Document_Focusing(object sender, HtmlElementEventArgs e)
        {
            this.GetContainerControl().ActivateControl(this);
        }

        /// <summary>
        /// Chooses one of two sign-in paths from trustedProviderName. After either navigation
        /// starts, it attaches DocumentCompleted and exposes this control to script.
        /// </summary>
        public void LoadWeb(string serverUrl, string username, string password, string addInVersion, string trustedProviderName, string serviceTokenUrl, string relyingParty)
        {
            try
            {
                // Target of the form POST. Only the forms path navigates here.
                var url = serverUrl + "/_layouts/Lormevik.BreezePanel/Login.aspx";
                // Each of the seven values goes through EncryptionManager.EncryptSHA512 and is
                // then URL-encoded. This keeps characters such as '&', '=' or '+' in the output
                // from splitting or altering the form fields.
                var encryptedServerUrl = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512(serverUrl));
                var encryptedUsername = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512(username));
                var encryptedPassword = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512(password));
                var encryptedVersion = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512(addInVersion));
                var encryptedProviderName = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512(trustedProviderName));
                var encryptedServiceTokenUrl = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512(serviceTokenUrl));
                var encryptedRelyingParty = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512(relyingParty));

                // Builds an application/x-www-form-urlencoded body of seven key=value pairs joined
                // by '&', in the order Server, Username, Password, Version, ProviderName,
                // ServiceTokenUrl, RelyingParty.
                var formData = "Server" + "=" + encryptedServerUrl +
                    "&" + "Username" + "=" + encryptedUsername +
                    "&" + "Password" + "=" + encryptedPassword +
                    "&" + "Version" + "=" + encryptedVersion +
                    "&" + "ProviderName" + "=" + encryptedProviderName +
                    "&" + "ServiceTokenUrl" + "=" + encryptedServiceTokenUrl +
                    "&" + "RelyingParty" + "=" + encryptedRelyingParty;

                // A null, empty or "forms" provider takes the POST path; the match ignores case
                // through ToLower, so "Forms" also posts. Any other name, such as "MyProvider",
                // takes the trust path.
                if (string.IsNullOrEmpty(trustedProviderName) || trustedProviderName.ToLower() == "forms")
                {
                    // The Navigate overload passes no target frame, the body as UTF-8 bytes and a
                    // Content-Type header. Without that header the server would not read the body
                    // as form fields.
                    this.BetterWebBrowserControl.Navigate(url, null, System.Text.Encoding.UTF8.GetBytes(formData), "Content-Type: application/x-www-form-urlencoded\r\n");
                }
                else
                {
                    // On the trust path the browser is hidden here. It becomes visible again in
                    // Navigated, DocumentCompleted or NavigateError.
                    var weburl = string.Empty;
                    this.BetterWebBrowserControl.Visible = false;

                    // With no document loaded yet or no cookie string, sign-in starts at the trust
                    // page. For server "S" and provider "P" the target is
                    // "S/_trust/default.aspx?trust=P&ReturnUrl=/_layouts/Authenticate.aspx?source=S/_layouts/Lormevik.BreezePanel/Home.aspx?firstLanding=yes".
                    if (this.BetterWebBrowserControl.Document == null || this.BetterWebBrowserControl.Document.Cookie == null)
                    {
                        weburl = string.Format("{0}/_trust/default.aspx?trust={1}&ReturnUrl=/_layouts/Authenticate.aspx?source={2}", serverUrl, trustedProviderName, serverUrl + "/_layouts/Lormevik.BreezePanel/Home.aspx?firstLanding=yes");
                    }
                    else
                    {
                        // The cookie string is split on ';', so every entry after the first keeps
                        // a leading space. That is why the lookups below use Contains rather than
                        // an exact name match.
                        var cookieString = this.BetterWebBrowserControl.Document.Cookie;
                        var browserCookie = cookieString.Split(';');
                        // Matches the first entry whose text contains "FedAuth" anywhere, in its
                        // name or its value.
                        var fedAuth = browserCookie.FirstOrDefault(x => x.Contains("FedAuth"));

                        // With no FedAuth entry, sign-in restarts at the same trust URL as above.
                        if (fedAuth == null)
                        {
                            weburl = string.Format("{0}/_trust/default.aspx?trust={1}&ReturnUrl=/_layouts/Authenticate.aspx?source={2}", serverUrl, trustedProviderName, serverUrl + "/_layouts/Lormevik.BreezePanel/Home.aspx?firstLanding=yes");
                        }
                        else
                        {
                            // The email is taken only when the entry splits on '=' into exactly
                            // two parts. For example, " BreezeUserEmail=a@b" yields "a@b", while a
                            // value that itself contains '=' gives three parts and leaves the
                            // email empty.
                            var breezeUser = browserCookie.FirstOrDefault(x => x.Contains("BreezeUserEmail"));
                            string userEmail = string.Empty;
                            if (!string.IsNullOrEmpty(breezeUser))
                            {
                                if (breezeUser.Split('=').Count() == 2)
                                {
                                    userEmail = breezeUser.Split('=')[1];
                                }
                            }
                            // Going straight to Home.aspx requires both a FedAuth entry and a
                            // non-empty email. Otherwise sign-in goes back through the trust page.
                            if (!string.IsNullOrEmpty(userEmail))
                            {
                                // The format string has no placeholders, so this is just the
                                // concatenated Home.aspx address.
                                weburl = string.Format(serverUrl + "/_layouts/Lormevik.BreezePanel/Home.aspx?firstLanding=yes");
                            }
                            else
                            {
                                weburl = string.Format("{0}/_trust/default.aspx?trust={1}&ReturnUrl=/_layouts/Authenticate.aspx?source={2}", serverUrl, trustedProviderName, serverUrl + "/_layouts/Lormevik.BreezePanel/Home.aspx?firstLanding=yes");
                            }
                        }
                    }

                    // Plain GET navigation to whichever of the two addresses was chosen above.
                    this.BetterWebBrowserControl.Navigate(weburl);
                }

                // Removing before adding means repeated LoadWeb calls leave one DocumentCompleted
                // subscription rather than stacking them. Removing a handler that is not attached
                // does nothing.
                this.BetterWebBrowserControl.DocumentCompleted -= new WebBrowserDocumentCompletedEventHandler(this.BetterWebBrowserControl_DocumentCompleted);
                this.BetterWebBrowserControl.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(this.BetterWebBrowserControl_DocumentCompleted);
                // Set on every call, after navigation has started. This is what lets the loaded
                // page call this control's public methods through window.external.
                this.BetterWebBrowserControl.ObjectForScripting = this;
            }
            catch (Exception ex)
            {
                // Any exception in building or starting the navigation is shown in a message box.
                // No LoginFailed event is raised for it.
                MessageBox.Show(ex.Message, "Breeze Panel");
            }
        }

        /// <summary>
        /// Runs after each navigation and may start a follow-up navigation, which brings it back
        /// here for the new address.
        /// </summary>
        private void BetterWebBrowserControl_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            if (this.BetterWebBrowserControl.Document.Url.ToString().ToLower().Contains("/pages/welcome.aspx"))
            {
                this.BetterWebBrowserControl.Navigate(string.Format(this.BetterWebBrowserControl.Document.Url.Scheme + "://" + this.BetterWebBrowserControl.Document.Url.Authority + @"/_layouts/Lormevik.BreezePanel/Home.aspx?firstLanding=yes"));
            }
            else if (this.BetterWebBrowserControl.Document.Url.ToString().ToLower().Contains("_trust/login.aspx"))
            {
                // On the trust login page, the BreezeServerUrl cookie is read with the same
                // split-on-'=' rule used for the email. The null-coalescing guards a document with
                // no cookie string.
                var cookieString = this.BetterWebBrowserControl.Document.Cookie ?? string.Empty;
                var browserCookie = cookieString.Split(';');
                var breezeServerUrl = browserCookie.FirstOrDefault(x => x.Contains("BreezeServerUrl"));
                var breezeServer = string.Empty;
                if (!string.IsNullOrEmpty(breezeServerUrl))
                {
                    if (breezeServerUrl.Split('=').Count() == 2)
                    {
                        breezeServer = breezeServerUrl.Split('=')[1];
                    }
                }
                // Redirects to Login.aspx?LogOut=true only when all three hold: the cookie gave a
                // server value, the current address contains that value (ignoring case), and the
                // address has no "wreply" in it.
                if (!string.IsNullOrEmpty(breezeServer) && this.BetterWebBrowserControl.Document.Url.ToString().ToLower().Contains(breezeServer.ToLower()) && !this.BetterWebBrowserControl.Document.Url.ToString().ToLower().Contains("wreply"))
                {
                    this.BetterWebBrowserControl.Navigate(string.Format(this.BetterWebBrowserControl.Document.Url.Scheme + "://" + this.BetterWebBrowserControl.Document.Url.Authority + @"/_layouts/Lormevik.BreezePanel/Login.aspx?LogOut=true"));
                }
            }

            // Visibility is restored after every navigation, including one that has just started a
            // redirect, which undoes the hiding done on the trust path in LoadWeb.
            this.BetterWebBrowserControl.Visible = true;
        }

        /// <summary>
        /// Runs when a page finishes loading. It re-hooks focus handling and follows sign-out
        /// replies.
        /// </summary>
        private void BetterWebBrowserControl_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            this.BetterWebBrowserControl.Visible = true;
            if (this.BetterWebBrowserControl.Document != null)
            {
                // Removing before adding keeps Document_Focusing from being attached twice to the
                // same document.
                this.BetterWebBrowserControl.Document.Focusing -= new HtmlElementEventHandler(Document_Focusing);
                this.BetterWebBrowserControl.Document.Focusing += new HtmlElementEventHandler(Document_Focusing);
                // On a sign-out address containing "wsignout1.0", the browser follows the decoded
                // wreply query value. For "...?wa=wsignout1.0&wreply=R" it navigates to R; without
                // a wreply value it stays on the page.
                if (this.BetterWebBrowserControl.Document.Url.ToString().ToLower().Contains("wsignout1.0"))
                {
                    var uri = new Uri(this.BetterWebBrowserControl.Document.Url.ToString());
                    var wreply = HttpUtility.ParseQueryString(uri.Query).Get("wreply");

                    if (!string.IsNullOrEmpty(wreply))
                    {
                        this.BetterWebBrowserControl.Navigate(wreply);
                    }
                }
            }
        }

        /// <summary>
        /// Any failed navigation, not only the login request, is reported through LoginFailed.
        /// </summary>
        private void BetterWebBrowserControl_NavigateError(object sender, WebBrowserNavigateErrorEventArgs e)
        {
            this.BetterWebBrowserControl.Visible = true;
            // The query string is dropped from the message, so "S/x.aspx?a=1" is reported as
            // "Cannot navigate to S/x.aspx" and encoded form values never appear in it.
            var queryIndex = e.Url.IndexOf('?');
            var url = queryIndex >= 0 ? e.Url.Substring(0, queryIndex) : e.Url;
            this.OnLoginFailed("Cannot navigate to " + url);
        }

        #endregion

        #region Methods That can be Accessed form Outside

        /// <summary>
        /// Called from page script; the lower-cased flag is passed on to LoginSuccess subscribers.
        /// </summary>
        public void OnLoginSuccess(string isNtlm)
        {
            this.LoginSuccess(isNtlm.ToLower());
        }

        /// <summary>
        /// Called from page script, and from BetterWebBrowserControl_NavigateError, to raise
        /// LoginFailed.
        /// </summary>
        public void OnLoginFailed(string message)
        {
            this.LoginFailed(message);
        }

        /// <summary>
        /// Called from page script to pass a providers string to DisplayTrustedProviders
        /// subscribers.
        /// </summary>
        public void OnDisplayTrustedProviders(string providers)
        {
            this.DisplayTrustedProviders(providers);
        }

        /// <summary>
        /// Returns the four-part version string of the assembly that contains this control.
        /// </summary>
        public string AssemblyVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }


        /// <summary>
        /// Cuts the current browser address at its last '/', so
        /// ".../Lormevik.BreezePanel/Home.aspx?firstLanding=yes" becomes
        /// ".../Lormevik.BreezePanel". LastIndexOf searches the whole string, query included.
        /// </summary>
        public string GetBreezeUrl()
        {
            var breezeUrl = this.BetterWebBrowserControl.Url.ToString();
            breezeUrl = breezeUrl.Substring(0, breezeUrl.LastIndexOf('/'));
            return breezeUrl;
        }

        /// <summary>
        /// Reads the active Word document's address through UtilDocument.
        /// </summary>
        public string GetDocumentUrl()
        {
            return UtilDocument.GetActiveDocumentUrl();
        }

        /// <summary>
        /// Passes on the result of Allocations.Finalize unchanged.
        /// </summary>
        public bool FinalizeDocument()
        {
            return Allocations.Finalize();
        }

        public void Logout()
        {

        }

        /// <summary>
        /// Saves the active Word document in place.
        /// </summary>
        public void SaveDocument()
        {
            Globals.ThisAddIn.Application.ActiveDocument.Save();
        }

        /// <summary>
        /// Forwards the requested width to the add-in, which owns the task pane.
        /// </summary>
        public void AdjustTaskPaneWidth(int width)
        {
            Globals.ThisAddIn.AdjustTaskPaneWidth(width);
        }

        /// <summary>
        /// Calls the page's own GetDocumentUrl script function; a null script result becomes an
        /// empty string.
        /// </summary>
        public string GetPanelDocumentUrl()
        {
            if (this.BetterWebBrowserControl != null)
            {
                var docUrl = this.BetterWebBrowserControl.Document.InvokeScript("GetDocumentUrl");
                if (docUrl == null)
                    return string.Empty;
                else
                    return docUrl.ToString();
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// Runs the page's DocumentSave script function and ignores any value it returns.
        /// </summary>
        public void DocumentSave()
        {
            this.BetterWebBrowserControl.Document.InvokeScript("DocumentSave");
        }

        /// <summary>
        /// InvokeScript takes its arguments as an object array, so the url travels as the single
        /// element.
        /// </summary>
        public void DocumentChange(string url)
        {
            object[] args = new object[1];
            args[0] = url;
            this.BetterWebBrowserControl.Document.InvokeScript("DocumentChange", args);
        }

        /// <summary>
        /// Passes on the string that Allocations.CanCreatePrivateOrExternalAllocation returns.
        /// </summary>
        public string CanCreatePrivateOrExternalAllocation()
        {
            return Allocations.CanCreatePrivateOrExternalAllocation();
        }

        /// <summary>
        /// Passes the contributor details and ownership flag to Allocations.CanCreate and returns
        /// its string result.
        /// </summary>
        public string CanCreateAllocation(string contributorName, string contributorEmail, bool isDocumentOwner, string currentUserEmail)
        {
            return Allocations.CanCreate(contributorName, contributorEmail, isDocumentOwner, currentUserEmail);
        }

        /// <summary>
        /// Creates the allocation and returns its result as text for the page script.
        /// </summary>
        public string CreateAllocation(string title, string contributorEmail, string contributor)
        {
            return Allocations.Create(title, contributorEmail, contributor).ToString();
        }

        /// <summary>
        /// controlId must parse as a Guid; otherwise the Guid constructor throws FormatException
        /// before Allocations.Delete runs.
        /// </summary>
        public void DeleteAllocation(string controlId, string emailAddress)
        {
            var id = new Guid(controlId);
            Allocations.Delete(id, emailAddress);
        }

        /// <summary>
        /// Same Guid rule as DeleteAllocation. Both the old and new email are passed so
        /// Allocations.Update receives the change.
        /// </summary>
        public void UpdateAllocation(string controlId, string title, string oldEmail, string newEmail)
        {
            var id = new Guid(controlId);
            Allocations.Update(id, title, oldEmail, newEmail);
        }

        /// <summary>
        /// Only sets the add-in's SaveRequired flag; nothing is saved here.
        /// </summary>
        public void SetSaveRequired()
        {
            Globals.ThisAddIn.SaveRequired = true;
        }

        /// <summary>
        /// Does nothing on an unprotected document. Otherwise it first removes the ranges editable
        /// by everyone and then enables the ranges for emailAddress, in that order.
        /// </summary>
        public void EnableEditableRegions(string emailAddress)
        {
            if (UtilProtection.IsDocumentProtected())
            {
                object everyone = Microsoft.Office.Interop.Word.WdEditorType.wdEditorEveryone;
                UtilEditor.RemoveEditableRanges(everyone);
                UtilEditor.EnableEditableRanges(emailAddress);
            }
        }

        /// <summary>
        /// Returns an empty string when no text is selected; otherwise returns UtilSelection's
        /// text.
        /// </summary>
        public string GetTextSelection()
        {
            if (!UtilSelection.IsTextSelected())
            {
                return string.Empty;
            }
            else
            {
                return UtilSelection.GetTextSelection();
            }
        }

        /// <summary>
        /// Guid.ToString gives the lower-case hyphenated form, so "{ABC...}" and "abc..." both look
        /// up "Allocation_abc...". An unparsable id throws FormatException.
        /// </summary>
        public void Navigate(string controlId)
        {
            var id = new Guid(controlId);
            UtilContentControl.NavigateToControl("Allocation_" + id.ToString());
        }

        /// <summary>
        /// controlId is not used for the lookup. The preview comes from whichever selection was
        /// computed last, or is empty if none is stored.
        /// </summary>
        public string GetAllocationBase64Preview(string controlId)
        {
            if (_lastSelectionInformation != null)
                return _lastSelectionInformation.Base64Preview;
            else
                return string.Empty;
        }

        /// <summary>
        /// With no text selected, it first moves to the allocation's control. It then recomputes
        /// the selection information from the current Word selection; on failure it logs and
        /// returns the summary still held from before.
        /// </summary>
        public string RefreshIntelligentSelect(string controlId)
        {
            if (!UtilSelection.IsTextSelected())
            {
                Navigate(controlId);
            }
            try
            {
                _lastSelectionInformation = Suggestions.GetSelectedContentRange(Globals.ThisAddIn.Application.ActiveDocument, false);
            }
            catch (Exception ex)
            {
                BreezeLogHelper.Error(ex);
            }
            return _lastSelectionInformation != null ? _lastSelectionInformation.SelectionSummary : string.Empty;
        }

        /// <summary>
        /// Widens the selection backwards from an allocation's control to a likely start, tried in
        /// this order: table row, nearby heading, bold text, then a question mark. It stores the
        /// resulting selection information and returns its summary.
        /// </summary>
        public string IntelligentSelectControl(string controlId)
        {
            // Cleared first so a stale value cannot survive if both the main path and the recovery
            // below fail.
            _lastSelectionInformation = null;
            var allocationSummary = string.Empty;
            // Moves to the control first; the Word selection there becomes userSelection, whose
            // End is where every widened range stops.
            Navigate(controlId);

            x.Range userSelection = Globals.ThisAddIn.Application.ActiveWindow.Selection.Range;

            try
            {
                // Goes two pages back, then extends from there to the control. This range is kept
                // as pageUptoControlTag, the region for the bold search, and the user's selection
                // is then restored.
                Globals.ThisAddIn.Application.ActiveWindow.Selection.GoTo(WdGoToItem.wdGoToPage, WdGoToDirection.wdGoToPrevious, 2);
                Globals.ThisAddIn.Application.ActiveWindow.Selection.SetRange(Globals.ThisAddIn.Application.ActiveWindow.Selection.Range.Start, userSelection.End);
                x.Range pageUptoControlTag = Globals.ThisAddIn.Application.ActiveWindow.Selection.Range;
                userSelection.Select();
                // Inside a table the whole row becomes the selection and no heading or bold search
                // runs. Inside a text box the selection stays at the control.
                if (Globals.ThisAddIn.Application.ActiveWindow.Selection.Information[WdInformation.wdWithInTable])
                {
                    Globals.ThisAddIn.Application.ActiveWindow.Selection.SelectRow();
                }
                else if (!UtilSelection.IsSelectionInTextBox())
                {
                    // Moves to the previous heading and selects its line, so the line's style can
                    // be tested below.
                    var isHeading = false;
                    object unit = System.Reflection.Missing.Value;

                    Globals.ThisAddIn.Application.ActiveWindow.Selection.GoTo(WdGoToItem.wdGoToHeading, WdGoToDirection.wdGoToPrevious, unit, unit);
                    Globals.ThisAddIn.Application.ActiveWindow.Selection.HomeKey(WdUnits.wdLine);
                    Globals.ThisAddIn.Application.ActiveWindow.Selection.EndKey(WdUnits.wdLine, WdMovementType.wdExtend);

                    // A style counts as a heading when its local name contains "heading" in any
                    // case, such as "Heading 2". A localized name without that word is treated as
                    // ordinary text.
                    Style selectionStyle = Globals.ThisAddIn.Application.ActiveWindow.Selection.Style as Style;
                    if (selectionStyle != null)
                        isHeading = selectionStyle.NameLocal.IndexOf("heading", 0, StringComparison.CurrentCultureIgnoreCase) == -1 ? false : true;

                    if (isHeading)
                    {
                        // The heading is used only if it is at most 10 pages before the control. A
                        // heading on page 3 with the control on page 12 gives 9 and is used; page
                        // 1 against page 14 gives 13, so the bold search runs instead.
                        var end = userSelection.Information[WdInformation.wdActiveEndPageNumber];
                        var start = Globals.ThisAddIn.Application.ActiveWindow.Selection.Information[WdInformation.wdActiveEndPageNumber];

                        if ((int)end - (int)start <= 10)
                        {
                            Globals.ThisAddIn.Application.ActiveWindow.Selection.SetRange(Globals.ThisAddIn.Application.ActiveWindow.Selection.Range.Start, userSelection.End);
                            Globals.ThisAddIn.Application.ActiveWindow.Selection.Select();
                        }
                        else
                            isHeading = false;
                    }
                    // boldSearchRange and pageUptoControlTag refer to the same Range, and a
                    // successful Find.Execute moves that range onto the match. Both therefore
                    // follow the search.
                    if (!isHeading)
                    {
                        var stop = false;
                        x.Range boldSearchRange = pageUptoControlTag;
                        var newLine = false;
                        int bookmarkStart = pageUptoControlTag.Start;

                        do
                        {
                            // Searches backwards for bold formatting only (Format: true) and stops
                            // at the range edge instead of wrapping.
                            boldSearchRange.Find.Font.Bold = -1;
                            boldSearchRange.Find.Forward = false;
                            boldSearchRange.Find.IgnoreSpace = true;
                            stop = boldSearchRange.Find.Execute(Format: true, Wrap: WdFindWrap.wdFindStop, Forward: false);
                            if (!stop)
                            {
                                break;
                            }
                            // A bold paragraph mark on its own is skipped by shrinking the range
                            // to run from the fixed bookmarkStart up to the mark, then searching
                            // again. Bold text ends the loop: the selection moves back one
                            // sentence and is extended to the control.
                            if (boldSearchRange.Text == "\r")
                            {
                                newLine = true;
                                var currentBookmarkEnd = boldSearchRange.Start;
                                boldSearchRange.Start = bookmarkStart;
                                boldSearchRange.End = currentBookmarkEnd;
                            }
                            else
                            {
                                boldSearchRange.Select();
                                newLine = false;
                                Globals.ThisAddIn.Application.ActiveWindow.Selection.MoveLeft(WdUnits.wdSentence, 1, WdMovementType.wdMove);
                                Globals.ThisAddIn.Application.ActiveWindow.Selection.SetRange(Globals.ThisAddIn.Application.ActiveWindow.Selection.Range.Start, userSelection.End);
                                Globals.ThisAddIn.Application.ActiveWindow.Selection.Select();
                            }
                        } while (newLine);

                        // stop is false only when a search found nothing, including after one or
                        // more paragraph marks were skipped.
                        if (!stop)
                        {
                            // Goes nine pages back and searches backwards for '?'. If one is
                            // found, the selection runs from the start of that sentence to the
                            // control; if not, the user's selection is restored.
                            Globals.ThisAddIn.Application.ActiveWindow.Selection.GoTo(WdGoToItem.wdGoToPage, WdGoToDirection.wdGoToPrevious, 9);
                            Globals.ThisAddIn.Application.ActiveWindow.Selection.SetRange(Globals.ThisAddIn.Application.ActiveWindow.Selection.Range.Start, userSelection.End);
                            pageUptoControlTag = Globals.ThisAddIn.Application.ActiveWindow.Selection.Range;

                            bool questionFound = false;
                            x.Range textFind = pageUptoControlTag;
                            textFind.Find.Forward = false;
                            textFind.Find.Text = "?";
                            questionFound = textFind.Find.Execute(FindText: "?", MatchCase: false, Forward: false);
                            if (questionFound)
                            {
                                textFind.Select();
                                Globals.ThisAddIn.Application.ActiveWindow.Selection.MoveLeft(WdUnits.wdSentence, 1, WdMovementType.wdExtend);
                                Globals.ThisAddIn.Application.ActiveWindow.Selection.SetRange(Globals.ThisAddIn.Application.ActiveWindow.Selection.Range.Start, userSelection.End);
                                Globals.ThisAddIn.Application.ActiveWindow.Selection.Select();
                            }
                            else
                            {
                                Globals.ThisAddIn.Application.ActiveWindow.Selection.SetRange(userSelection.Start, userSelection.End);
                                Globals.ThisAddIn.Application.ActiveWindow.Selection.Select();
                            }
                        }
                    }
                }
                // Reads the information from the final Word selection, then moves back to the
                // control, because the widening left the Word selection elsewhere.
                _lastSelectionInformation = Suggestions.GetSelectedContentRange(Globals.ThisAddIn.Application.ActiveDocument, false);
                allocationSummary = _lastSelectionInformation != null ? _lastSelectionInformation.SelectionSummary : string.Empty;
                Navigate(controlId);
            }
            catch (Exception exp)
            {
                // Any failure in the widening falls back to the control's own selection, so a
                // summary is still produced for it.
                BreezeLogHelper.Error(exp);
                Globals.ThisAddIn.Application.ActiveWindow.Selection.SetRange(userSelection.Start, userSelection.End);
                Globals.ThisAddIn.Application.ActiveWindow.Selection.Select();

                _lastSelectionInformation = Suggestions.GetSelectedContentRange(Globals.ThisAddIn.Application.ActiveDocument, false);
                allocationSummary = _lastSelectionInformation != null ? _lastSelectionInformation.SelectionSummary : string.Empty;
                Navigate(controlId);
            }
            return allocationSummary;
        }

        /// <summary>
        /// Guesses a title for an allocation when nothing is selected and the cursor is outside a
        /// text box; otherwise UtilSelection supplies it. "No Title Found" is returned when no
        /// guess replaces it.
        /// </summary>
        public string IntelligentAllocationTitle()
        {
            var selection = "No Title Found";
            x.Range userSelection = Globals.ThisAddIn.Application.ActiveWindow.Selection.Range;

            try
            {
                if (!UtilSelection.IsTextSelected() && !UtilSelection.IsSelectionInTextBox())
                {
                    // In a table, the longest first-row cell text wins, but only if it is longer
                    // than the 14-character default. A cell reading "Scope" therefore leaves "No
                    // Title Found". Word's Rows collection starts at 1.
                    if (Globals.ThisAddIn.Application.ActiveWindow.Selection.Information[WdInformation.wdWithInTable])
                    {
                        x.Range tableRange = Globals.ThisAddIn.Application.ActiveWindow.Selection.Range;
                        if (tableRange.Tables.Count > 0)
                        {
                            x.Row firstRow = tableRange.Rows[1];
                            x.Cells cells = firstRow.Cells;
                            foreach (x.Cell cell in cells)
                            {
                                if (cell.Range.Text.Length > selection.Length)
                                {
                                    selection = cell.Range.Text;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Nine pages back to the control forms the region searched for bold text
                        // and for '?' below; the user's selection is restored before the heading
                        // lookup.
                        Globals.ThisAddIn.Application.ActiveWindow.Selection.GoTo(WdGoToItem.wdGoToPage, WdGoToDirection.wdGoToPrevious, 9);
                        Globals.ThisAddIn.Application.ActiveWindow.Selection.SetRange(Globals.ThisAddIn.Application.ActiveWindow.Selection.Range.Start, userSelection.End);
                        x.Range paraUptoControlTag = Globals.ThisAddIn.Application.ActiveWindow.Selection.Range;
                        userSelection.Select();
                        var isHeading = false;
                        object unit = System.Reflection.Missing.Value;

                        // The same heading test and 10-page limit as IntelligentSelectControl.
                        // Here the heading's line text itself becomes the title.
                        Globals.ThisAddIn.Application.ActiveWindow.Selection.GoTo(WdGoToItem.wdGoToHeading, WdGoToDirection.wdGoToPrevious, unit, unit);
                        Globals.ThisAddIn.Application.ActiveWindow.Selection.HomeKey(WdUnits.wdLine);
                        Globals.ThisAddIn.Application.ActiveWindow.Selection.EndKey(WdUnits.wdLine, WdMovementType.wdExtend);
                        Style selectionStyle = Globals.ThisAddIn.Application.ActiveWindow.Selection.Style as Style;
                        if (selectionStyle != null)
                            isHeading = selectionStyle.NameLocal.IndexOf("heading", 0, StringComparison.CurrentCultureIgnoreCase) == -1 ? false : true;

                        if (isHeading)
                        {
                            var end = userSelection.Information[WdInformation.wdActiveEndPageNumber];
                            var start = Globals.ThisAddIn.Application.ActiveWindow.Selection.Information[WdInformation.wdActiveEndPageNumber];

                            if ((int)end - (int)start <= 10)
                            {
                                Globals.ThisAddIn.Application.ActiveWindow.Selection.HomeKey(WdUnits.wdLine);
                                Globals.ThisAddIn.Application.ActiveWindow.Selection.EndKey(WdUnits.wdLine, WdMovementType.wdExtend);
                            }
                            else
                                isHeading = false;
                        }
                        if (isHeading)
                        {
                            selection = Globals.ThisAddIn.Application.ActiveWindow.Selection.Text;
                        }
                        else
                        {
                            // Same backwards bold search with paragraph-mark skipping, except that
                            // the match is only selected. foundNewLine becomes true once real bold
                            // text is found.
                            var foundNewLine = false;
                            x.Range boldSearchRange = paraUptoControlTag;
                            var newLine = false;
                            int bookmarkStart = paraUptoControlTag.Start;
                            do
                            {
                                boldSearchRange.Find.Font.Bold = -1;
                                boldSearchRange.Find.Forward = false;
                                boldSearchRange.Find.IgnoreSpace = true;
                                var found = boldSearchRange.Find.Execute(Format: true, Wrap: WdFindWrap.wdFindStop, Forward: false);
                                if (!found)
                                {
                                    break;
                                }
                                if (boldSearchRange.Text == "\r")
                                {
                                    newLine = true;
                                    var bookmarkEnd = boldSearchRange.Start;
                                    boldSearchRange.Start = bookmarkStart;
                                    boldSearchRange.End = bookmarkEnd;
                                }
                                else
                                {
                                    boldSearchRange.Select();
                                    newLine = false;
                                    foundNewLine = true;
                                }
                            } while (newLine);

                            if (foundNewLine)
                            {
                                selection = Globals.ThisAddIn.Application.ActiveWindow.Selection.Text;
                                // Line and paragraph breaks are trimmed and one leading '/' or '\'
                                // is dropped, so "\Scope" followed by a paragraph mark becomes
                                // "Scope".
                                selection = selection.Trim('\r', '\v', '\n');
                                if (selection.StartsWith("/") || selection.StartsWith("\\"))
                                {
                                    selection = selection.Substring(1, selection.Length - 1);
                                }
                            }
                            else
                            {
                                // With no bold text, the title becomes the sentence ending at the
                                // nearest earlier '?' within nine pages. If there is none, the
                                // default title stays.
                                Globals.ThisAddIn.Application.ActiveWindow.Selection.GoTo(WdGoToItem.wdGoToPage, WdGoToDirection.wdGoToPrevious, 9);
                                Globals.ThisAddIn.Application.ActiveWindow.Selection.SetRange(Globals.ThisAddIn.Application.ActiveWindow.Selection.Range.Start, userSelection.End);
                                paraUptoControlTag = Globals.ThisAddIn.Application.ActiveWindow.Selection.Range;

                                bool questionFound = false;
                                x.Range textFind = paraUptoControlTag;
                                textFind.Find.Forward = false;
                                textFind.Find.Text = "?";
                                questionFound = textFind.Find.Execute(FindText: "?", MatchCase: false, Forward: false);
                                if (questionFound)
                                {
                                    textFind.Select();
                                    Globals.ThisAddIn.Application.ActiveWindow.Selection.MoveLeft(WdUnits.wdSentence, 1, WdMovementType.wdExtend);
                                    selection = Globals.ThisAddIn.Application.ActiveWindow.Selection.Text;
                                }
                            }
                        }
                    }
                    // Restores the user's cursor after any of the table, heading, bold or
                    // question-mark searches.
                    userSelection.Select();
                }
                else
                {
                    selection = UtilSelection.GetAllocationTitleSelection();
                }
            }
            catch (Exception exp)
            {
                BreezeLogHelper.Error(exp);
                userSelection.Select();
            }
            // Surrounding whitespace and trailing '\r', '\a' and '\n' are removed, so a table cell
            // text of "Scope\r\a" becomes "Scope".
            selection = selection.Trim().TrimEnd('\r', '\a', '\n');
            return selection;
        }

        public string GetUnsavedAllocationControlIds()
        {
            // Asks the page script for the unsaved control ids; a null result becomes an empty
            // string.
            var result = this.BetterWebBrowserControl.Document.InvokeScript("GetUnsavedAllocationControlIds");
            if (result == null)
                return string.Empty;
            else
                return result.ToString();
        }

        /// <summary>
        /// Forwards to UtilProtection with the current user's email.
        /// </summary>
        public void UnProtectDocument(string currentUserEmail)
        {
            UtilProtection.UnProtectDocument(currentUserEmail);
        }

        /// <summary>
        /// Always passes true as the first argument, together with the user's email, to
        /// UtilProtection.ProtectDocument.
        /// </summary>
        public void ProtectDocument(string currentUserEmail)
        {
            UtilProtection.ProtectDocument(true, currentUserEmail);
        }

        /// <summary>
        /// Reports the protection state from UtilProtection.
        /// </summary>
        public bool IsDocumentProtected()
        {
            return UtilProtection.IsDocumentProtected();
        }

        /// <summary>
        /// Checks the current Word selection against the given user's email through UtilProtection.
        /// </summary>
        public bool IsCurrentSelectionProtected(string currentUserEmail)
        {
            return UtilProtection.IsCurrentSelectionProtected(currentUserEmail);
        }

        /// <summary>
        /// Hands the document address and link choice to the add-in for insertion.
        /// </summary>
        public void InsertDocumentShapeObject(string documentUrl, bool linkToFile)
        {
            Globals.ThisAddIn.InsertDocumentShapeObject(documentUrl, linkToFile);
        }

        /// <summary>
        /// This and the insert, extract and open methods below take Base64 text from page script.
        /// Invalid Base64 throws FormatException before the add-in is called.
        /// </summary>
        public void InsertMergedDocument(string documentString, string fileType)
        {
            byte[] bytes = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.InsertMergedDocument(bytes, fileType);
        }

        /// <summary>
        /// Same decoding as InsertMergedDocument; only the add-in method called differs.
        /// </summary>
        public void InsertMergedDocumentNextLine(string documentString, string fileType)
        {
            byte[] bytes = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.InsertMergedDocumentNextLine(bytes, fileType);
        }

        /// <summary>
        /// Decoded bytes and file type go to the add-in's object-insert method.
        /// </summary>
        public void InsertMergedDocumentObject(string documentString, string fileType)
        {
            byte[] bytes = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.InsertMergedDocumentObject(bytes, fileType);
        }

        /// <summary>
        /// Decoded PDF bytes are passed with the link choice rather than a file type.
        /// </summary>
        public void InsertDownloadedPdfObject(string documentString, bool linkToFile)
        {
            byte[] bytes = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.InsertDownloadedPdfObject(bytes, linkToFile);
        }
        /// <summary>
        /// Decoded PDF bytes go to the add-in's content-insert method with the file type.
        /// </summary>
        public void InsertPdfDocumentContent(string documentString, string fileType)
        {
            byte[] bytes = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.InsertPdfContent(bytes, fileType);
        }

        /// <summary>
        /// Like InsertPdfDocumentContent, but it calls the add-in's next-line variant.
        /// </summary>
        public void InsertPdfDocumentContentNextline(string documentString, string fileType)
        {
            byte[] bytes = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.InsertPdfContentNextline(bytes, fileType);
        }

        /// <summary>
        /// Like InsertMergedDocumentObject, but it calls the add-in's next-line variant.
        /// </summary>
        public void InsertMergedDocumentObjectNextLine(string documentString, string fileType)
        {
            byte[] bytes = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.InsertMergedDocumentObjectNextLine(bytes, fileType);
        }
        /// <summary>
        /// calledFrom is passed through unchanged along with the decoded bytes.
        /// </summary>
        public void ExtractMergedDocument(string documentString, string calledFrom, string fileType)
        {
            byte[] bytes = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.ExtractMergedDocument(bytes, calledFrom, fileType);
        }
        /// <summary>
        /// Decoded bytes are handed to the add-in to open as a document of the given type.
        /// </summary>
        public void OpenMergedDocument(string documentString, string fileType)
        {
            byte[] bytes = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.OpenMergedDocument(bytes, fileType);
        }
        /// <summary>
        /// Takes an address, not content, so nothing is decoded.
        /// </summary>
        public void OpenDocument(string documentUrl, string fileType)
        {
            Globals.ThisAddIn.OpenDocument(documentUrl, fileType);
        }
        #endregion

        #region Suggestion Block

        /// <summary>
        /// Reselects the stored suggestion range first, then returns its simple summary, or an
        /// empty string when nothing is stored.
        /// </summary>
        public string GetSuggestionSummary()
        {
            SelectSuggested();
            if (_lastSelectionInformation == null)
                return string.Empty;
            else
                return _lastSelectionInformation.SelectionSimpleSummary;
        }

        /// <summary>
        /// The flag passed is true when no text is selected. On failure it logs and returns the
        /// summary still stored from before.
        /// </summary>
        public string GetSuggestionStartAndEnd()
        {
            try
            {
                _lastSelectionInformation = Suggestions.GetSelectedContentRange(Globals.ThisAddIn.Application.ActiveDocument, !UtilSelection.IsTextSelected());
            }
            catch (Exception ex)
            {
                BreezeLogHelper.Error(ex);
            }
            return _lastSelectionInformation != null ? _lastSelectionInformation.SelectionSummary : string.Empty;
        }

        /// <summary>
        /// Does nothing when no selection is stored. A whole-document suggestion collapses the
        /// cursor to position 0; any other suggestion reselects the stored start and end.
        /// </summary>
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

        /// <summary>
        /// After SelectSuggested, the flag is true when no text is selected, for example after a
        /// whole-document collapse to 0. The content bytes are returned as Base64, or as an empty
        /// string on failure.
        /// </summary>
        public string GetSuggestionText()
        {
            SelectSuggested();
            try
            {
                if (!UtilSelection.IsTextSelected())
                {
                    return Convert.ToBase64String(Suggestions.GetSelectedContent(Globals.ThisAddIn.Application.ActiveDocument, true));
                }
                else
                {
                    return Convert.ToBase64String(Suggestions.GetSelectedContent(Globals.ThisAddIn.Application.ActiveDocument, false));
                }
            }
            catch (Exception ex)
            {
                BreezeLogHelper.Error(ex);
                return string.Empty;
            }
        }

        public bool CheckSuggestionSelection()
        {
            if (UtilSelection.IsTextSelected())
            {
                return true;
            }
            return false;
        }

        #endregion

        #region Word Panel Info

        /// <summary>
        /// Returns the active document's file name.
        /// </summary>
        public string GetDocumentTitle()
        {
            return Globals.ThisAddIn.Application.ActiveDocument.Name;
        }

        /// <summary>
        /// ComputeStatistics takes its second argument by reference as an object. Passing false
        /// leaves footnotes and endnotes out of the count.
        /// </summary>
        public int GetWordCount()
        {
            object fieldTextIncluded = false;

            try
            {
                return Globals.ThisAddIn.Application.ActiveDocument.ComputeStatistics(x.WdStatistic.wdStatisticWords, ref fieldTextIncluded);
            }
            catch (Exception exp)
            {
                // Only this exact message text returns -1; any other failure returns 0.
                if (exp.Message == "This command is not available because no document is open.")
                {
                    return -1;
                }
                return 0;
            }
        }

        #endregion

        #region Word Report

        /// <summary>
        /// Fixed identifier returned to the page script so it can tell which add-in is calling.
        /// </summary>
        public string GetAddinType()
        {
            return "word2013";
        }

        /// <summary>
        /// Returns UtilDocument's co-authoring users string unchanged.
        /// </summary>
        public string GetCoAuthoringUsers()
        {
            return UtilDocument.GetCoAuthoringUsers();
        }
        #endregion

        #region Open Source Functions

        /// <summary>
        /// Reports whether the active Word document is open read-only.
        /// </summary>
        public bool IsReadOnly()
        {
            return Globals.ThisAddIn.Application.ActiveDocument.ReadOnly;
        }

        /// <summary>
        /// Lets page script move keyboard focus to this control.
        /// </summary>
        public void GetFocus()
        {
            this.Focus();
        }

        #endregion

        /// <summary>
        /// Disposes components only when called from Dispose and components was assigned, then lets
        /// the base class release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the browser and docks it to fill the control. The constructor depends on this
        /// running before it attaches the Navigated and NavigateError handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.BetterWebBrowserControl = new BetterWebBrowser();
            this.SuspendLayout();
            this.BetterWebBrowserControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BetterWebBrowserControl.Location = new System.Drawing.Point(0, 0);
            this.BetterWebBrowserControl.MinimumSize = new System.Drawing.Size(20, 20);
            this.BetterWebBrowserControl.Name = "BetterWebBrowserControl";
            this.BetterWebBrowserControl.Size = new System.Drawing.Size(150, 150);
            this.BetterWebBrowserControl.TabIndex = 0;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.BetterWebBrowserControl);
            this.Name = "WebControl";
            this.ResumeLayout(false);
        }
    }
}

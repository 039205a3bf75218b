/*
 * Hosts the embedded browser that shows the server's panel pages and serves as their bridge to
 * Excel. LoadWeb signs in, either by posting encoded form values to Login.aspx or by navigating to
 * a provider sign-in URL chosen from current cookies, and sets this control as ObjectForScripting
 * so page script can call its public methods. Calls such as OnLoginSuccess, OnLoginFailed and
 * OnDisplayTrustedProviders raise the events BreezePanelControl handles, while the insert,
 * allocation and range methods forward to Globals.ThisAddIn, Allocations and the Util classes. In
 * the other direction, GetPanelDocumentUrl, DocumentSave, DocumentChange and
 * GetUnsavedAllocationControlIds call named functions in the loaded page.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Security.Permissions;
using System.Web;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using Microsoft.Office.Interop.Excel;
using Lormevik.BreezePanel.Excel2007.Objects;
using Lormevik.BreezePanel.Excel2007.UtilExcel;
using Lormevik.BreezePanel.Shared;
using WebBrowserNavigateErrorEventArgs = Lormevik.BreezePanel.Excel2010.WebBrowserNavigateErrorEventArgs;
using Lormevik.Breeze.Encrypt;

namespace Lormevik.BreezePanel.Excel2007
{
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    [ComVisible(true)]
    public partial class WebControl : UserControl
    {
        /// <summary>
        /// Navigated and NavigateError are wired once here; DocumentCompleted is wired in LoadWeb
        /// instead.
        /// </summary>
        public WebControl()
        {
            InitializeComponent();
            this.BetterWebBrowserControl.Navigated += this.BetterWebBrowserControl_Navigated;
            this.BetterWebBrowserControl.NavigateError += this.BetterWebBrowserControl_NavigateError;
        }

        /// <summary>
        /// Attached to each loaded document in DocumentCompleted; makes this control the active one
        /// in its container whenever the page takes focus.
        /// </summary>
        void Document_Focusing(object sender, HtmlElementEventArgs e)
        {
            this.GetContainerControl().ActivateControl(this);
        }

        /// <summary>
        /// Each event carries one string; BreezePanelControl lowercases isNtlm and compares it with
        /// "false", and treats the message "noCredentials" differently from any other text.
        /// </summary>
        public delegate void LoginSuccessEventHandler(string isNtlm);
        public delegate void LoginFailedEventHandler(string message);
        public delegate void DisplayTrustedProvidersEventHandler(string providers);

        public event LoginSuccessEventHandler LoginSuccess;
        public event LoginFailedEventHandler LoginFailed;
        public event DisplayTrustedProvidersEventHandler DisplayTrustedProviders;

        /// <summary>
        /// Chooses the sign-in path by trustedProviderName: empty or "forms" posts the values to
        /// Login.aspx, while any other name navigates by GET to a URL picked from the browser's
        /// current cookies. Exceptions are shown in a message box, not raised to the caller.
        /// </summary>
        public void LoadWeb(string serverUrl, string username, string password, string addInVersion, string trustedProviderName, string serviceTokenUrl, string relyingParty)
        {
            try
            {
                var LoginUrl = serverUrl + "/_layouts/Lormevik.BreezePanel/Login.aspx";

                // Encode all parameters before organizing them into the posted form
                string _serverUrl = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512(serverUrl));
                // URL-encoding is applied after EncryptSHA512 so that reserved characters in its
                // output arrive intact as form field values.
                string _username = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512(username));
                string _passwordSecure = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512(password));
                string _addInVersion = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512(addInVersion));
                string _trustedProviderName = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512(trustedProviderName));
                string _serviceTokenUrl = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512(serviceTokenUrl));
                string _relyingParty = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512(relyingParty));

                // Organizes all the key strings of the form into one string, posted so the credentials stay out of the URL
                var formData = "Server" + "=" + _serverUrl + "&" +
                               "Username" + "=" + _username + "&" +
                               "Password" + "=" + _passwordSecure + "&" +
                               "Version" + "=" + _addInVersion + "&" +
                               "ProviderName" + "=" + _trustedProviderName + "&" +
                               "ServiceTokenUrl" + "=" + _serviceTokenUrl + "&" +
                               "RelyingParty" + "=" + _relyingParty;
                
                if (string.IsNullOrEmpty(trustedProviderName) || trustedProviderName.ToLower() == "forms")
                {
                    // Passing post data makes Navigate send a POST, and the Content-Type header
                    // makes the server read the UTF-8 bytes as form fields.
                    this.BetterWebBrowserControl.Navigate(LoginUrl, null, System.Text.Encoding.UTF8.GetBytes(formData), "Content-Type: application/x-www-form-urlencoded\r\n");
                }
                else
                {
                    string redirectToUrl = string.Empty;

                    // The browser is hidden during the redirect; Navigated, DocumentCompleted or
                    // NavigateError makes it visible again.
                    this.BetterWebBrowserControl.Visible = false;

                    // Before any page has loaded Document is null, so a first sign-in in this
                    // control always takes the provider redirect.
                    if (this.BetterWebBrowserControl.Document == null || this.BetterWebBrowserControl.Document.Cookie == null)
                    {
                        // Does not have a cached trust cookie
                        redirectToUrl =
                            string.Format(
                                "{0}/_trust/default.aspx?trust={1}&ReturnUrl=/_layouts/Authenticate.aspx?source={2}",
                                serverUrl, trustedProviderName, (serverUrl + "/_layouts/Lormevik.BreezePanel/Home.aspx?firstLanding=yes"));
                    }
                    else
                    {
                        // Check for trust cookie
                        string[] cookies = this.BetterWebBrowserControl.Document.Cookie.Split(';');

                        // Cookies are matched by substring, so any entry containing "FedAuth"
                        // anywhere counts. Home.aspx is used directly only with such a cookie and
                        // a non-empty BreezeUserEmail value; every other case goes through
                        // /_trust/default.aspx with a ReturnUrl ending at Home.aspx.
                        var fedAuthCookie = cookies.FirstOrDefault(x => x.Contains("FedAuth"));
                        if (fedAuthCookie == null)
                        {
                            // Does not have a trust cookie
                            redirectToUrl =
                                string.Format(
                                    "{0}/_trust/default.aspx?trust={1}&ReturnUrl=/_layouts/Authenticate.aspx?source={2}",
                                    serverUrl, trustedProviderName, (serverUrl + "/_layouts/Lormevik.BreezePanel/Home.aspx?firstLanding=yes"));
                        }
                        else
                        {
                            // Check for email cookie
                            var emailCookie = cookies.FirstOrDefault(x => x.Contains("BreezeUserEmail"));
                            string emailCookieValue = string.Empty;

                            if (!string.IsNullOrEmpty(emailCookie))
                            {
                                if (emailCookie.Split('=').Count() == 2)
                                {
                                    emailCookieValue = emailCookie.Split('=')[1];
                                }
                            }

                            if (!string.IsNullOrEmpty(emailCookieValue))
                            {
                                // Has a trust cookie and has an email cookie value
                                redirectToUrl =
                                    string.Format(
                                        serverUrl + "/_layouts/Lormevik.BreezePanel/Home.aspx?firstLanding=yes");
                            }
                            else
                            {
                                // Has a trust cookie but does not have an email cookie value
                                redirectToUrl =
                                    string.Format(
                                        "{0}/_trust/default.aspx?trust={1}&ReturnUrl=/_layouts/Authenticate.aspx?source={2}",
                                        serverUrl, trustedProviderName, (serverUrl + "/_layouts/Lormevik.BreezePanel/Home.aspx?firstLanding=yes"));
                            }
                        }
                    }

                    // Plain Navigate sends a GET with no post data.
                    this.BetterWebBrowserControl.Navigate(redirectToUrl);
                }

                // Removing before adding keeps a single DocumentCompleted subscription across
                // repeated LoadWeb calls, so the handler runs once per completed page.
                this.BetterWebBrowserControl.DocumentCompleted -= this.BetterWebBrowserControl_DocumentCompleted;
                this.BetterWebBrowserControl.DocumentCompleted += this.BetterWebBrowserControl_DocumentCompleted;
                // ObjectForScripting exposes the public members of this ComVisible control to page
                // script as window.external.
                this.BetterWebBrowserControl.ObjectForScripting = this;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Breeze Panel");
            }
        }

        void BetterWebBrowserControl_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            if (this.BetterWebBrowserControl.Document.Url.ToString().ToLower().Contains("/pages/welcome.aspx"))
            {
                this.BetterWebBrowserControl.Navigate(string.Format(this.BetterWebBrowserControl.Document.Url.Scheme + "://" + this.BetterWebBrowserControl.Document.Url.Authority + "/_layouts/Lormevik.BreezePanel/Home.aspx?firstLanding=yes"));
            }

            // Visibility is restored on every navigation, which undoes the hide in LoadWeb.
            this.BetterWebBrowserControl.Visible = true;
        }
        
        void BetterWebBrowserControl_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            this.BetterWebBrowserControl.Visible = true;

            if (this.BetterWebBrowserControl.Document != null)
            {
                // Removing then adding on every completed load keeps exactly one Focusing
                // subscription even if the same document object completes more than once.
                this.BetterWebBrowserControl.Document.Focusing -= this.Document_Focusing;
                this.BetterWebBrowserControl.Document.Focusing += this.Document_Focusing;

                // trust cookie removal didn't return a response
                if (this.BetterWebBrowserControl.Document.Url.ToString().ToLower().Contains("wsignout1.0"))
                {
                    // wsignout1.0 is the WS-Federation sign-out action, whose wreply query
                    // parameter holds the return address; without a wreply value the browser stays
                    // on the page.
                    var uri = new Uri(this.BetterWebBrowserControl.Document.Url.ToString());
                    string returnUrl = HttpUtility.ParseQueryString(uri.Query).Get("wreply");
                    if (!string.IsNullOrEmpty(returnUrl))
                    {
                        this.BetterWebBrowserControl.Navigate(returnUrl);
                    }
                }
            }
        }

        void BetterWebBrowserControl_NavigateError(object sender, WebBrowserNavigateErrorEventArgs e)
        {
            this.BetterWebBrowserControl.Visible = true;

            string errorMesssage;

            int queryIndex = e.Url.IndexOf('?');
            if (queryIndex < 0)
            {
                queryIndex = e.Url.Length;
            }
            errorMesssage = "Cannot navigate to " + e.Url.Substring(0, queryIndex);

            // Routed through OnLoginFailed, so BreezePanelControl passes this text to LoginFail
            // and shows the login form again.
            OnLoginFailed(errorMesssage );
        }

        /// <summary>
        /// These three are called by page script through ObjectForScripting and re-raise the
        /// matching event to BreezePanelControl.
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
        
        public string AssemblyVersion()
        {
            // Reads the version from the assembly name, a separate value from the file
            // ProductVersion that BreezePanelControl sends to LoadWeb.
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        public string GetBreezeUrl()
        {
            string strUrl = this.BetterWebBrowserControl.Url.ToString();
            strUrl = strUrl.Substring(0, strUrl.LastIndexOf('/'));

            return strUrl;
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

        public bool SaveDocument()
        {
            // Script gets a bool: any exception from Save becomes false instead of reaching the
            // page.
            try
            {
                Globals.ThisAddIn.Application.ActiveWorkbook.Save();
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
            object result = this.BetterWebBrowserControl.Document.InvokeScript("GetDocumentUrl");
            // A null script result is reported as an empty string so callers always get text.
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
            object[] args = new object[] { url };
            this.BetterWebBrowserControl.Document.InvokeScript("DocumentChange", args);
        }

        /// <summary>
        /// The change is accepted only when the active workbook has a non-empty FullName different
        /// from the cached URL and the user clicks OK; then unsaved allocation ranges are deleted
        /// and the task pane opened. In every other case, including an active workbook that already
        /// matches the cached URL, the workbook whose FullName equals the cached URL is activated
        /// again.
        /// </summary>
        public void ConfirmDocumentChange(string currentCachedDocumentUrl)
        {
            bool canChange = true;

            if (!string.IsNullOrEmpty(Globals.ThisAddIn.Application.ActiveWorkbook.FullName) && Globals.ThisAddIn.Application.ActiveWorkbook.FullName != currentCachedDocumentUrl)
            {
                DialogResult result = MessageBox.Show("If you continue without saving your allocation changes will be lost.", "Breeze Panel", MessageBoxButtons.OKCancel);
                if (result == DialogResult.OK)
                {
                    canChange = true;
                }
                else
                {
                    canChange = false;
                }
            }
            else
            {
                canChange = false;
            }

            if (canChange)
            {
                Globals.ThisAddIn.DeleteUnsavedAllocationRanges();
                Globals.ThisAddIn.OpenTaskPane();
            }
            else
            {
                // Activate is bracketed by RemoveWorkbookActivateEventHandler and
                // AddWorkbookActivateEventHandler, keeping the add-in's activate handling out of
                // the switch back.
                Globals.ThisAddIn.RemoveWorkbookActivateEventHandler();

                Workbooks workbooks = Globals.ThisAddIn.Application.Workbooks;
                
                // Each workbook whose FullName matches is activated; when none match nothing is
                // activated, but the handler is still added back.
                foreach (Workbook workbook in workbooks)
                {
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
            object result = this.BetterWebBrowserControl.Document.InvokeScript("GetUnsavedAllocationControlIds");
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
            // Script sends file contents as Base64 text; Convert.FromBase64String throws
            // FormatException on invalid input, and none of these forwarding methods catches it.
            byte[] document = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.InsertMergedDocument(document, fileType);
        }

        public void InsertMergedDocumentNextLine(string documentString, string fileType)
        {
            byte[] document = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.InsertMergedDocumentNextLine(document, fileType);
        }

        public void InsertMergedDocumentObject(string documentString, string fileType)
        {
            byte[] document = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.InsertMergedDocumentObject(document, fileType);
        }

        public void InsertDownloadedPdfObject(string documentString, bool linkToFile)
        {
            byte[] document = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.InsertDownloadedPdfObject(document, linkToFile);
        }
        
        public void InsertMergedDocumentObjectNextLine(string documentString, string fileType)
        {
            byte[] document = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.InsertMergedDocumentObjectNextLine(document, fileType);
        }

        public void ExtractMergedDocument(string documentString, string calledFrom, string fileType)
        {
            byte[] document = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.ExtractMergedDocument(document, calledFrom, fileType);
        }

        public void OpenMergedDocument(string documentString, string fileType)
        {
            byte[] document = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.OpenMergedDocument(document, fileType);
        }

        public void OpenDocument(string documentUrl, string fileType)
        {
            Globals.ThisAddIn.OpenDocument(documentUrl, fileType);
        }

        public string GetTextSelection()
        {
            return UtilSelection.GetTextSelection();
        }

        public string GetSelectedRangeAddress(int limitRange, bool isHeaderRange)
        {
            return Allocations.GetSelectedRangeAddress(limitRange, isHeaderRange);
        }

        public string GetSelectedAllocationRangeAddress(int limitRange)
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

            // An unknown controlId or an empty address gives an empty string; otherwise the sheet
            // is moved to the named range before its address is returned.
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

            // Same lookup as SelectAllocationRange but for the header range name, and without
            // navigating to it.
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

            // Same lookup as GetHeaderRangeAddress, using the preview range name.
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
            var missing = System.Reflection.Missing.Value;
            Worksheet worksheet = Globals.ThisAddIn.Application.ActiveSheet as Worksheet;
            // CountA counts non-empty cells over every cell of the active sheet, so the result is
            // a count of filled cells; the 29 Missing values fill its remaining optional
            // arguments, which the interop call takes by position.
            int wordCount = (int)Globals.ThisAddIn.Application.WorksheetFunction.CountA(worksheet.Cells,
                missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing,
                missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing,
                missing, missing, missing, missing, missing, missing, missing);

            return wordCount;
        }

        public string GetAddinType()
        {
            // Page script receives this fixed text as the host type.
            return "excel2007";
        }
        
        public void GetFocus()
        {
            this.Focus();
        }
    }
}

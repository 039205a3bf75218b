/*
 * Hosts a browser that signs the user in to the Breeze pages on a server and then links those
 * pages with PowerPoint. LoadWeb either posts encoded credentials to the login page or, for a
 * trusted provider, navigates to a sign-in or home URL chosen from the browser's cookies. The
 * navigation handlers steer welcome, login and sign-out redirects and report failures through
 * LoginFailed. Since the control is the page's ObjectForScripting, page script calls its public
 * methods to raise the login events and to read or insert content through Globals.ThisAddIn.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Web;
using System.Windows.Forms;

using Lormevik.Breeze.Encrypt;
using Lormevik.BreezePanel.Powerpoint2013.Properties;
using Lormevik.BreezePanel.Powerpoint2013.UtilPowerpoint;
using Lormevik.BreezePanel.Shared;
using d = System.Drawing;

namespace Lormevik.BreezePanel.Powerpoint2013
{
    /// <summary>
    /// ComVisible is needed for the instance to be accepted as ObjectForScripting, which exposes
    /// the public methods below to page script.
    /// </summary>
    [ComVisible(true)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public class WebControl : UserControl
    {
        /// <summary>
        /// These events are raised from page script through the matching On methods, which pass the
        /// string argument on unchanged.
        /// </summary>
        public delegate void DisplayTrustedProvidersEventHandler(string providers);
        public delegate void LoginFailedEventHandler(string message);
        public delegate void LoginSuccessEventHandler(string isNtlm);

        public event LoginSuccessEventHandler LoginSuccess;
        public event LoginFailedEventHandler LoginFailed;
        public event DisplayTrustedProvidersEventHandler DisplayTrustedProviders;

        private BetterWebBrowser BetterWebBrowserControl;
        private System.ComponentModel.IContainer components = null;

        public WebControl()
        {
            InitializeComponent();
            // Navigated and NavigateError are wired once here; DocumentCompleted is wired in
            // LoadWeb instead.
            this.BetterWebBrowserControl.Navigated += new WebBrowserNavigatedEventHandler(this.BetterWebBrowserControl_Navigated);
            this.BetterWebBrowserControl.NavigateError += new WebBrowserNavigateErrorEventHandler(this.BetterWebBrowserControl_NavigateError);
        }

        private void Document_Focusing(object sender, HtmlElementEventArgs e)
        {
            // Clicking into the page makes the hosting container activate this control, so the
            // pane becomes its active control.
            this.GetContainerControl().ActivateControl(this);
        }

        public void LoadWeb(string serverUrl, string username, string password, string addInVersion, string trustedProviderName, string serviceTokenUrl, string relyingParty)
        {
            try
            {
                string requestUrl = serverUrl + "/_layouts/Lormevik.BreezePanel/Login.aspx";

                #region Encrypt the input parameters
                // All values, the password included, go into the form body rather than the URL;
                // each is run through EncryptSHA512 and then URL-encoded so characters such as &
                // and = cannot break the name=value pairs.
                string encryptedServerUrl = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512(serverUrl));
                string encryptedUsername = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512(username));
                string encryptedPassword = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512(password));
                string encryptedVersion = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512(addInVersion));
                string encryptedProviderName = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512(trustedProviderName));
                string encryptedServiceTokenUrl = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512(serviceTokenUrl));
                string encryptedRelyingParty = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512(relyingParty));
                #endregion

                string formData = "Server" + "=" + encryptedServerUrl + "&" +
                                "Username" + "=" + encryptedUsername + "&" +
                                 "Password" + "=" + encryptedPassword + "&" +
                                 "Version" + "=" + encryptedVersion + "&" +
                                 "ProviderName" + "=" + encryptedProviderName + "&" +
                                 "ServiceTokenUrl" + "=" + encryptedServiceTokenUrl + "&" +
                                 "RelyingParty" + "=" + encryptedRelyingParty;

                // The name is lowercased before comparing, so "Forms", "FORMS" or no provider at
                // all take the form POST; any other provider takes the sign-in flow below.
                if (string.IsNullOrEmpty(trustedProviderName) || (trustedProviderName.ToLower() == "forms"))
                {
                    // Navigate with post data and a Content-Type header sends the fields as an
                    // HTML form POST to Login.aspx.
                    this.BetterWebBrowserControl.Navigate(requestUrl, null, System.Text.Encoding.UTF8.GetBytes(formData), "Content-Type: application/x-www-form-urlencoded\r\n");
                }
                else
                {
                    string url = string.Empty;
                    // The browser stays hidden while the provider redirects run; the Navigated,
                    // DocumentCompleted and NavigateError handlers show it again.
                    this.BetterWebBrowserControl.Visible = false;

                    // With no loaded page or no cookies yet, as on first use, the user goes to
                    // provider sign-in: for server S and provider P the address is
                    // S/_trust/default.aspx?trust=P&ReturnUrl=/_layouts/Authenticate.aspx?source=S/_layouts/Lormevik.BreezePanel/Home.aspx?firstLanding=yes.
                    if ((this.BetterWebBrowserControl.Document == null) || (this.BetterWebBrowserControl.Document.Cookie == null))
                    {
                        url = string.Format("{0}/_trust/default.aspx?trust={1}&ReturnUrl=/_layouts/Authenticate.aspx?source={2}", serverUrl, trustedProviderName, serverUrl + "/_layouts/Lormevik.BreezePanel/Home.aspx?firstLanding=yes");
                    }
                    else
                    {
                        string cookieValue = this.BetterWebBrowserControl.Document.Cookie;
                        // Entries after the first keep a leading space, as in " FedAuth=x";
                        // matching with Contains still finds them.
                        string[] cookies = cookieValue.Split(';');

                        // Without a FedAuth cookie the sign-in flow is started again.
                        string item = cookies.FirstOrDefault(x => x.Contains("FedAuth"));
                        if (item == null)
                        {
                            url = string.Format("{0}/_trust/default.aspx?trust={1}&ReturnUrl=/_layouts/Authenticate.aspx?source={2}", serverUrl, trustedProviderName, serverUrl + "/_layouts/Lormevik.BreezePanel/Home.aspx?firstLanding=yes");
                        }
                        else
                        {
                            string breezeCookieItem = cookies.FirstOrDefault(x => x.Contains("BreezeUserEmail"));
                            string breezeUserEmail = string.Empty;

                            if (!string.IsNullOrEmpty(breezeCookieItem))
                            {
                                // A value is read only from an entry with exactly one '=', so
                                // "BreezeUserEmail=abc" gives "abc", while a value that itself
                                // contains '=' is treated as missing.
                                if (breezeCookieItem.Split('=').Count() == 2)
                                {
                                    breezeUserEmail = breezeCookieItem.Split('=')[1];
                                }
                            }

                            // With both a FedAuth cookie and a user email cookie the session is
                            // taken as live and the home page loads directly; otherwise sign-in
                            // runs again.
                            if (!String.IsNullOrEmpty(breezeUserEmail))
                            {
                                url = string.Format(serverUrl + "/_layouts/Lormevik.BreezePanel/Home.aspx?firstLanding=yes");
                            }
                            else
                            {
                                url = string.Format("{0}/_trust/default.aspx?trust={1}&ReturnUrl=/_layouts/Authenticate.aspx?source={2}", serverUrl, trustedProviderName, serverUrl + "/_layouts/Lormevik.BreezePanel/Home.aspx?firstLanding=yes");
                            }
                        }
                    }
                    this.BetterWebBrowserControl.Navigate(url);
                }

                // Removing before adding keeps repeated LoadWeb calls from attaching the handler
                // more than once.
                this.BetterWebBrowserControl.DocumentCompleted -= new WebBrowserDocumentCompletedEventHandler(this.BetterWebBrowserControl_DocumentCompleted);
                this.BetterWebBrowserControl.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(this.BetterWebBrowserControl_DocumentCompleted);
                // From here page script can call the public methods of this control through
                // window.external.
                this.BetterWebBrowserControl.ObjectForScripting = this;
            }
            catch (Exception exception)
            {
                // Any failure while building or starting the navigation is shown to the user and
                // not rethrown.
                MessageBox.Show(exception.Message, "Breeze Panel");
            }
        }

        private void BetterWebBrowserControl_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            // Landing on a welcome page redirects to the panel home on the same scheme and
            // authority, so a port in the address is kept.
            if (BetterWebBrowserControl.Document.Url.ToString().ToLower().Contains("/pages/welcome.aspx"))
            {
                this.BetterWebBrowserControl.Navigate(string.Format(this.BetterWebBrowserControl.Document.Url.Scheme + "://" + this.BetterWebBrowserControl.Document.Url.Authority + "/_layouts/Lormevik.BreezePanel/Home.aspx?firstLanding=yes"));
            }
            else if (BetterWebBrowserControl.Document.Url.ToString().ToLower().Contains("_trust/login.aspx"))
            {
                // Cookie may be null on this page, so it falls back to an empty string before
                // splitting.
                string cookieValue = this.BetterWebBrowserControl.Document.Cookie ?? string.Empty;
                string[] cookies = cookieValue.Split(';');

                string breezeCookies = cookies.FirstOrDefault(x => x.Contains("BreezeServerUrl"));
                string breezeUrl = string.Empty;

                if (!string.IsNullOrEmpty(breezeCookies))
                {
                    if (breezeCookies.Split('=').Count() == 2)
                    {
                        breezeUrl = breezeCookies.Split('=')[1];
                    }
                }

                // Only when the BreezeServerUrl cookie value appears in the current address and
                // there is no wreply parameter is the browser sent to Login.aspx?LogOut=true on
                // the same host.
                if (!string.IsNullOrEmpty(breezeUrl) && this.BetterWebBrowserControl.Document.Url.ToString().ToLower().Contains(breezeUrl.ToLower()) && (!this.BetterWebBrowserControl.Document.Url.ToString().ToLower().Contains("wreply")))
                {
                    this.BetterWebBrowserControl.Navigate(string.Format(this.BetterWebBrowserControl.Document.Url.Scheme + "://" + this.BetterWebBrowserControl.Document.Url.Authority + "/_layouts/Lormevik.BreezePanel/Login.aspx?LogOut=true"));
                }
            }
            // Runs after every navigation and undoes the hiding done in LoadWeb.
            this.BetterWebBrowserControl.Visible = true;
        }

        private void BetterWebBrowserControl_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            this.BetterWebBrowserControl.Visible = true;

            if(BetterWebBrowserControl.Document != null)
            {
                BetterWebBrowserControl.Document.Focusing -= new HtmlElementEventHandler(this.Document_Focusing);
                // The Document object can change between loads, so Focusing is attached again on
                // each completed load; removing it first keeps the same document from getting a
                // second handler.
                BetterWebBrowserControl.Document.Focusing += new HtmlElementEventHandler(this.Document_Focusing);
                // On a WS-Federation sign-out page the browser follows the wreply query value, if
                // there is one, as its next address.
                if (this.BetterWebBrowserControl.Document.Url.ToString().ToLower().Contains("wsignout1.0"))
                {
                    Uri uri = new Uri(this.BetterWebBrowserControl.Document.Url.ToString());
                    string valueRetrieved = HttpUtility.ParseQueryString(uri.Query).Get("wreply");
                    if (!string.IsNullOrEmpty(valueRetrieved))
                    {
                        this.BetterWebBrowserControl.Navigate(valueRetrieved);
                    }
                }
            }
        }

        private void BetterWebBrowserControl_NavigateError(object sender, WebBrowserNavigateErrorEventArgs e)
        {
            this.BetterWebBrowserControl.Visible = true;

            int queryIndex = e.Url.IndexOf('?');
            // The query string is dropped from the reported address, so
            // ".../Login.aspx?LogOut=true" is reported as "Cannot navigate to .../Login.aspx".
            string url = (queryIndex >= 0) ? e.Url.Substring(0, queryIndex) : e.Url;
            OnLoginFailed("Cannot navigate to " + url);
        }

        public void OnLoginSuccess(string isNtlm)
        {
            // Public so that page script can report the login outcome.
            LoginSuccess(isNtlm);
        }

        public void OnLoginFailed(string message)
        {
            LoginFailed(message);
        }

        public void OnDisplayTrustedProviders(string providers)
        {
            DisplayTrustedProviders(providers);
        }

        // Methods called from JavaScript
        public string AssemblyVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        public string GetBreezeUrl()
        {
            string url = this.BetterWebBrowserControl.Url.ToString();
            // Drops everything from the last '/', so ".../_layouts/Lormevik.BreezePanel/Home.aspx"
            // becomes ".../_layouts/Lormevik.BreezePanel".
            url = url.Substring(0, url.LastIndexOf('/'));
            return url;
        }

        public string GetDocumentUrl()
        {
            // An empty string means there is no active presentation or its name is not an absolute
            // URI.
            return UtilDocument.GetActiveDocumentUrl();
        }

        public void Logout()
        {
        }

        public void AdjustTaskPaneWidth(int width)
        {
            Globals.ThisAddIn.AdjustTaskPaneWidth(width);
        }

        public string GetPanelDocumentUrl()
        {
            // Calls the page's own GetDocumentUrl script function; a missing result becomes an
            // empty string.
            object objectRetrieved = this.BetterWebBrowserControl.Document.InvokeScript("GetDocumentUrl");
            if (objectRetrieved == null)
            {
                return string.Empty;
            }
            return objectRetrieved.ToString();
        }

        public void DocumentChange(string url)
        {
            object[] args = new object[] { url };
            // Pushes the new document URL into the page by calling its DocumentChange script
            // function.
            this.BetterWebBrowserControl.Document.InvokeScript("DocumentChange", args);
        }

        public bool IsCurrentSelectionProtected(string currentUserEmail)
        {
            return UtilProtection.IsCurrentSelectionProtected(currentUserEmail);
        }

        public void InsertDocumentShapeObject(string documentUrl, bool linkToFile)
        {
            Globals.ThisAddIn.InsertDocumentShapeObject(documentUrl, linkToFile);
        }

        public void InsertImage(string documentUrl)
        {
            Globals.ThisAddIn.InsertImage(documentUrl);
        }

        public void InsertDownloadedImage(string documentString, string fileType)
        {
            // The page sends file content as Base64 text, which this and the next methods decode
            // to bytes before handing it on; invalid Base64 throws FormatException back to the
            // caller.
            byte[] documentBinary = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.InsertDownloadedImage(documentBinary, fileType);
        }

        public void InsertMergedDocument(string documentString, string fileType)
        {
            byte[] documentBinary = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.InsertMergedDocument(documentBinary, fileType);
        }

        public void InsertMergedDocumentObject(string documentString, string fileType)
        {
            byte[] documentBinary = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.InsertMergedDocumentObject(documentBinary, fileType);
        }

        public void InsertDownloadedPdfObject(string documentString, bool linkToFile)
        {
            byte[] documentBinary = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.InsertDownloadedPdfObject(documentBinary, linkToFile);
        }

        public void OpenMergedDocument(string documentString, string fileType)
        {
            byte[] documentBinary = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.OpenMergedDocument(documentBinary, fileType);
        }

        public void OpenDocument(string documentUrl, string fileType)
        {
            Globals.ThisAddIn.OpenDocument(documentUrl, fileType);
        }

        public string GetTextSelection()
        {
            return UtilSelection.GetTextSelection();
        }

        public string GetAddinType()
        {
            // Constant that identifies this host to the page script.
            return "powerpoint2013";
        }

        public void GetFocus()
        {
            this.Focus();
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the container only when called from Dispose(), not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The browser fills the whole control and is added as its only child.
        /// </summary>
        private void InitializeComponent()
        {
            this.BetterWebBrowserControl = new BetterWebBrowser();
            this.components = new System.ComponentModel.Container();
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
    }
}

namespace Lormevik.BreezePanel.Powerpoint2013
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;
    using System.Web;
    using System.Windows.Forms;
    using Microsoft.Office.Tools.Ribbon;
    
    [ComVisibleAttribute(true)]
    [PermissionSet(SecurityAction.Demand, Name="FullTrust")]
    public class WebControl : UserControl
    {
        private System.ComponentModel.IContainer components;
        private BetterWebBrowser BetterWebBrowserControl;
        /// <summary>
        /// I inicialize 
        /// </summary>
        public WebControl()
        {
            this.InitializeComponent();
            BetterWebBrowserControl.Navigated += new WebBrowserNavigatedEventHandler(this.BetterWebBrowserControl_Navigated);
            BetterWebBrowserControl.NavigateError += new WebBrowserNavigateErrorEventHandler(this.BetterWebBrowserControl_NavigateError);
        }

        private void Document_Focusing(object sender, HtmlElementEventArgs e)
        {
            this.GetContainerControl().ActivateControl(this);
        }

        public event LoginSuccessEventHandler LoginSuccess;

        public event LoginFailedEventHandler LoginFailed;

        public event DisplayTrustedProvidersEventHandler DisplayTrustedProviders;

        /// <summary>
        /// Loa dthe page and navigate to the specified url
        /// </summary>
        /// <param name="serverUrl">Server Url</param>
        /// <param name="username">Username</param>
        /// <param name="password">Password</param>
        /// <param name="addInVersion">Add in version</param>
        public void LoadWeb(string serverUrl, string username, string password, string addInVersion, string trustedProviderName, string serviceTokenUrl, string relyingParty)
        {

            try
            {
                var strUrl = serverUrl + "/_layouts/Lormevik.BreezePanel/Login.aspx";
                string encryptedServerUrl = HttpUtility.UrlEncode(Lormevik.Breeze.Encrypt.EncryptionManager.EncryptSHA512(serverUrl));
                string encryptedUsername = HttpUtility.UrlEncode(Lormevik.Breeze.Encrypt.EncryptionManager.EncryptSHA512(username));
                string encryptedPassword = HttpUtility.UrlEncode(Lormevik.Breeze.Encrypt.EncryptionManager.EncryptSHA512(password));
                string encryptedAddInVersion = HttpUtility.UrlEncode(Lormevik.Breeze.Encrypt.EncryptionManager.EncryptSHA512(addInVersion));
                string encryptedProviderName = HttpUtility.UrlEncode(Lormevik.Breeze.Encrypt.EncryptionManager.EncryptSHA512(trustedProviderName));
                string encryptedServiceTokenUrl = HttpUtility.UrlEncode(Lormevik.Breeze.Encrypt.EncryptionManager.EncryptSHA512(serviceTokenUrl));
                string encryptedRelyingParty = HttpUtility.UrlEncode(Lormevik.Breeze.Encrypt.EncryptionManager.EncryptSHA512(relyingParty));

                var strQueryString = "Server" + "=" + encryptedServerUrl + "&" +
                    "Username" + "=" + encryptedUsername + "&" +
                    "Password" + "=" + encryptedPassword + "&" +
                    "Version" + "=" + encryptedAddInVersion + "&" +
                    "ProviderName" + "=" + encryptedProviderName + "&" +
                    "ServiceTokenUrl" + "=" + encryptedServiceTokenUrl + "&" +
                    "RelyingParty" + "=" + encryptedRelyingParty;

                //its windows security login like Ntlm/kerberos
                if (string.IsNullOrEmpty(trustedProviderName)
                    || trustedProviderName.ToLower() == "forms")
                {
                    BetterWebBrowserControl.Navigate(strUrl + "?" + strQueryString);
                }
                else
                {
                    string finalUrl = string.Empty;
                    //else 1: when the WebBrowser'll is loaded first time with about:blank page. it doesn't have any cookie
                    //else 2: when logout happens clear the cookies"FedAuth*". after LogOut it navigates to login page, 
                    //check for FedAuth* cookie in the   login page

                    BetterWebBrowserControl.Visible = false;
                    //if logged out navigate to login page
                    if (BetterWebBrowserControl.Document == null || BetterWebBrowserControl.Document.Cookie == null)
                    {
                        //it'll navigate to sts login form
                        finalUrl = String.Format("{0}/_trust/default.aspx?trust={1}&ReturnUrl=/_layouts/Authenticate.aspx?source={2}"
                                      , serverUrl, trustedProviderName, serverUrl + "/_layouts/Lormevik.BreezePanel/Home.aspx?firstLanding=yes");
                    }
                    else
                    {
                        //Check the cookie contains FedAuth and email cookie
                        var cookiesAvailable = BetterWebBrowserControl.Document.Cookie.Split(';');
                        
                        if (cookiesAvailable.FirstOrDefault(x => x.Contains("FedAuth")) == null)
                        {
                            finalUrl = String.Format("{0}/_trust/default.aspx?trust={1}&ReturnUrl=/_layouts/Authenticate.aspx?source={2}"
                                     , serverUrl, trustedProviderName, serverUrl + "/_layouts/Lormevik.BreezePanel/Home.aspx?firstLanding=yes");
                        }
                        else
                        {                            
                            string userEmailCookie = cookiesAvailable.FirstOrDefault(x => x.Contains("BreezeUserEmail"));

                            string userEmail = string.Empty;
                            //if valid email change the final URL 
                            if (!string.IsNullOrEmpty(userEmailCookie) && userEmailCookie.Split('=').Count() == 2)
                                userEmail = userEmailCookie.Split('=')[1];

                            //if email cookie exists navigate to HOME.aspx
                            if (!string.IsNullOrEmpty(userEmail))
                            {
                                finalUrl = string.Format(serverUrl + "/_layouts/Lormevik.BreezePanel/Home.aspx?firstLanding=yes");
                            }
                            else
                            {
                                //else navigate to STS login form 
                                finalUrl = String.Format("{0}/_trust/default.aspx?trust={1}&ReturnUrl=/_layouts/Authenticate.aspx?source={2}"
                                      , serverUrl, trustedProviderName, serverUrl + "/_layouts/Lormevik.BreezePanel/Home.aspx?firstLanding=yes");
                            }
                        }
                    }

                    BetterWebBrowserControl.Navigate(finalUrl);
                }

                BetterWebBrowserControl.DocumentCompleted += BetterWebBrowserControl_DocumentCompleted;
                BetterWebBrowserControl.ObjectForScripting = this;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Breeze Panel");
            }
        }

        private void BetterWebBrowserControl_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            //navigate to Home.aspx instead of Welcome.aspx
            if (BetterWebBrowserControl.Document.Url.ToString().ToLower().Contains("/pages/welcome.aspx"))
            {
                BetterWebBrowserControl.Navigate(string.Format(BetterWebBrowserControl.Document.Url.Scheme + "://" + BetterWebBrowserControl.Document.Url.Authority + "/_layouts/Lormevik.BreezePanel/Home.aspx?firstLanding=yes"));
            }
            else if (BetterWebBrowserControl.Document.Url.ToString().ToLower().Contains("_trust/login.aspx"))
            {
                var cookieString = BetterWebBrowserControl.Document.Cookie.Split(';');
                var breezeServerCookie = cookieString.FirstOrDefault(x => x.Contains("BreezeServerUrl"));

                string cookieServerUrl = string.Empty;
                if (!string.IsNullOrEmpty(breezeServerCookie) && breezeServerCookie.Split('=').Count() == 2)
                    cookieServerUrl = breezeServerCookie.Split('=')[1];

                if (BetterWebBrowserControl.Document.Url.ToString().ToLower().Contains(cookieServerUrl) == true
                              && BetterWebBrowserControl.Document.Url.ToString().ToLower().Contains("wreply") == false)
                {
                    BetterWebBrowserControl.Navigate(string.Format(BetterWebBrowserControl.Document.Url.Scheme + "://" + BetterWebBrowserControl.Document.Url.Authority + "/_layouts/Lormevik.BreezePanel/Login.aspx?LogOut=true"));
                }
            }

            BetterWebBrowserControl.Visible = true;
        }

        private void BetterWebBrowserControl_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            BetterWebBrowserControl.Visible = true;
            if (BetterWebBrowserControl.Document != null)
            {
                BetterWebBrowserControl.Document.Focusing += this.Document_Focusing;

                //if its federated login and it is in wsignout1.0, navigate the actual url
                if (BetterWebBrowserControl.Document.Url.ToString().ToLower().Contains("wsignout1.0"))
                {
                    Uri documentUri = new Uri(BetterWebBrowserControl.Document.Url.ToString());
                    string modifiedRedirectUrl = HttpUtility.ParseQueryString(documentUri.Query).Get("wreply");
                    if (!string.IsNullOrEmpty(modifiedRedirectUrl))
                        BetterWebBrowserControl.Navigate(HttpUtility.HtmlEncode(modifiedRedirectUrl));
                }
            }
        }
        
        private void BetterWebBrowserControl_NavigateError(object sender, WebBrowserNavigateErrorEventArgs e)
        {
            BetterWebBrowserControl.Visible = true;

            //while navigating to login page, if there is any error found. Show login page with error message in PowerPoint2013.
            //error message needs to be handled efficiently, because of which it's indentifying login page
            int queryIndex = e.Url.IndexOf('?');
            string loginUrl = queryIndex >= 0 ? e.Url.Substring(0, queryIndex) : e.Url;
            this.OnLoginFailed("Cannot navigate to " + loginUrl);

        }

        public void OnLoginSuccess(string isNtlm)
        {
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

        public string AssemblyVersion()
        {
            return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        public string GetBreezeUrl()
        {
            string strUrl = BetterWebBrowserControl.Url.ToString();
            strUrl = strUrl.Substring(0, strUrl.LastIndexOf('/'));
            return strUrl;
        }

        public string GetDocumentUrl()
        {
            return UtilPowerpoint.UtilDocument.GetActiveDocumentUrl();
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
            object value = BetterWebBrowserControl.Document.InvokeScript("GetDocumentUrl");
            if (value == null)
                return string.Empty;

            return value.ToString();
        }

        public void DocumentChange(string url)
        {
            object[] window = new object[] { url };
            BetterWebBrowserControl.Document.InvokeScript("DocumentChange", window);
        }

        public bool IsCurrentSelectionProtected(string currentUserEmail)
        {
            return UtilPowerpoint.UtilProtection.IsCurrentSelectionProtected(currentUserEmail);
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
            byte[] documentBytes = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.InsertDownloadedImage(documentBytes, fileType);
        }

        public void InsertMergedDocument(string documentString, string fileType)
        {
            byte[] documentBytes = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.InsertMergedDocument(documentBytes, fileType);
        }

        public void InsertMergedDocumentObject(string documentString, string fileType)
        {
            byte[] documentBytes = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.InsertMergedDocumentObject(documentBytes, fileType);
        }

        public void InsertDownloadedPdfObject(string documentString, bool linkToFile)
        {
            byte[] documentBytes = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.InsertDownloadedPdfObject(documentBytes, linkToFile);
        }

        public void OpenMergedDocument(string documentString, string fileType)
        {
            byte[] documentBytes = Convert.FromBase64String(documentString);
            Globals.ThisAddIn.OpenMergedDocument(documentBytes, fileType);
        }

        public void OpenDocument(string documentUrl, string fileType)
        {
            Globals.ThisAddIn.OpenDocument(documentUrl, fileType);
        }

        public string GetTextSelection()
        {
            return UtilPowerpoint.UtilSelection.GetTextSelection();
        }

        public string GetAddinType()
        {
            return "powerpoint2013";
        }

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
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
     
            this.BetterWebBrowserControl = new Lormevik.BreezePanel.Powerpoint2013.BetterWebBrowser();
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
        #endregion

        public delegate void LoginSuccessEventHandler(string isNtlm);

        public delegate void LoginFailedEventHandler(string message);

        public delegate void DisplayTrustedProvidersEventHandler(string providers);
    }
}

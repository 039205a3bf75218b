/*
 * Hosts a login form and a browser panel in the same docked space, showing one at a time, and
 * routes sign-in between them. The constructor wires the login and web events, then tries one
 * automatic sign-in from AuthenticationSettings, choosing a path by the stored provider name and
 * the BreezeAuthIsNtlm text. loginControl_Login passes the form's values to webControl.LoadWeb;
 * the web side answers with LoginSuccess, LoginFailed or DisplayTrustedProviders, and each handler
 * swaps visibility and rewrites BreezeAuthIsNtlm so the next start picks a matching path. The
 * public methods forward save, open and activation checks to the web panel.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using Lormevik.BreezePanel.Shared;
using Lormevik.Breeze.Encrypt;
using Lormevik.BreezePanel.Shared.Constants;
using Lormevik.BreezePanel.Excel2007.Objects;
using Lormevik.BreezePanel.Excel2007.UtilExcel;
using Lormevik.BreezePanel.Powerpoint2007;
using System.Drawing.Imaging;
using System.Net.Security;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;

namespace Lormevik.BreezePanel.Excel2007
{
    public partial class BreezePanelControl : UserControl
    {
        public BreezePanelControl()
        {
            InitializeComponent();

            this.loginControl.Login += this.loginControl_Login;
            this.webControl.LoginSuccess += this.webControl_LoginSuccess;
            this.webControl.LoginFailed += this.webControl_LoginFailed;
            this.webControl.DisplayTrustedProviders += webControl_DisplayTrustedProviders;

            // The login form starts visible and the browser hidden; only the web event handlers or
            // loginControl_Login flip them later.
            this.webControl.Visible = false;
            this.loginControl.AutoScroll = true;
            this.loginControl.Visible = true;

            // If a trusted provider is stored, sign in with it automatically
            string trustedProviderName = AuthenticationSettings.Default.BreezeTrustedProviderName;
            // Both tests must pass: the setting must be non-empty and must also give a non-empty
            // result from DecryptSHA512, otherwise the code falls through to the NTLM/forms checks
            // below.
            if (!string.IsNullOrEmpty(trustedProviderName) && !string.IsNullOrEmpty(EncryptionManager.DecryptSHA512(trustedProviderName)))
            {
                loginControl.LoadTrustedDefaults();
                loginControl_Login();
                // Returning here means the constructor starts at most one sign-in.
                return;
            }
            
            // Only the exact lowercased text "false" selects the forms branch; any other value,
            // including the empty string written by webControl_DisplayTrustedProviders, goes to
            // the server-only branch.
            if (AuthenticationSettings.Default.BreezeAuthIsNtlm.ToLower() == "false")
            {
                // When LoadDefaults reports true, sign-in starts at once with the loaded values;
                // otherwise the form is left for manual entry.
                if (this.loginControl.LoadDefaults())
                {
                    this.loginControl_Login();
                    return;
                }
            }
            else
            {
                // Here only a stored server is loaded, and sign-in starts when LoadDefaultServer
                // reports true.
                if (this.loginControl.LoadDefaultServer())
                {
                    this.loginControl_Login();
                    return;
                }
            }
        }

        void webControl_LoginFailed(string message)
        {
            // "noCredentials" reopens the form without calling LoginFail; outside provider mode it
            // also sets BreezeAuthIsNtlm to "false", so the next start takes the constructor's
            // forms branch.
            if (message == "noCredentials")
            {
                this.loginControl.AutoScroll = true;
                this.loginControl.Visible = true;
                this.webControl.Visible = false;

                if (this.loginControl.IsInTrustedMode())
                {
                    this.loginControl.ShowTrustedProviderControls();
                }
                else
                {
                    AuthenticationSettings.Default.BreezeAuthIsNtlm = "false";

                    this.loginControl.PositionControlsForFba();
                    this.loginControl.ShowValidationControls();
                }
            }
            else
            {
                // Any other text, such as the "Cannot navigate to ..." message from WebControl, is
                // handed to LoginFail before the form is shown again.
                this.loginControl.LoginFail(message);
                this.loginControl.AutoScroll = true;
                this.loginControl.Visible = true;
                this.webControl.Visible = false;
            }
        }

        void webControl_DisplayTrustedProviders(string providers)
        {
            // An empty flag is neither "false" nor NTLM text, so the next constructor run takes
            // the server-only branch unless a provider name is stored.
            AuthenticationSettings.Default.BreezeAuthIsNtlm = string.Empty;

            this.loginControl.AutoScroll = true;
            this.loginControl.Visible = true;
            this.webControl.Visible = false;

            this.loginControl.LoadTrustedProviders(providers);
        }

        /// <summary>
        /// Reads ProductVersion from this assembly's file metadata and sends it with the form's
        /// values to LoadWeb.
        /// </summary>
        private void loginControl_Login()
        {
            System.Reflection.Assembly me = System.Reflection.Assembly.GetExecutingAssembly();
            FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(me.Location);
            string addInVersion = fvi.ProductVersion;

            this.webControl.LoadWeb(this.loginControl.ServerUrl, this.loginControl.Username, this.loginControl.Password, addInVersion, this.loginControl.TrustedProviderName, this.loginControl.ServiceTokenUrl, this.loginControl.RelyingParty);

            // For no provider or "forms", the browser stays hidden until webControl_LoginSuccess;
            // for any other provider name it is shown at once so the provider's sign-in page can
            // be used.
            if (!string.IsNullOrEmpty(this.loginControl.TrustedProviderName) && this.loginControl.TrustedProviderName.ToLower() != "forms")
            {
                this.loginControl.Visible = false;
                this.webControl.Visible = true;
            }
        }

        void webControl_LoginSuccess(string isNtlm)
        {
            // The flag is stored lowercased so the constructor's comparison with "false" matches;
            // forms settings are saved only when the reported value is "false".
            AuthenticationSettings.Default.BreezeAuthIsNtlm = isNtlm.ToLower();

            if (isNtlm.ToLower() == "false")
            {
                this.loginControl.SaveFbaSettings();
            }

            this.loginControl.Visible = false;
            this.loginControl.AutoScroll = false;
            this.loginControl.LoginSuccess();

            this.webControl.Visible = true;
        }

        /// <summary>
        /// Exact string comparison of the URL reported by the page script and the active workbook's
        /// URL; an empty panel URL matches only an empty active URL.
        /// </summary>
        public bool IsActiveDocumentAssociated()
        {
            string panelDocumentUrl = this.webControl.GetPanelDocumentUrl();
            string currentDocumentUrl = UtilDocument.GetActiveDocumentUrl();

            if (panelDocumentUrl == currentDocumentUrl)
            {
                return true;
            }

            return false;
        }

        public void DocumentSave()
        {
            this.webControl.DocumentSave();
        }

        public void DocumentOpen(string url)
        {
            this.webControl.DocumentChange(url);
        }

        /// <summary>
        /// Hands the panel's cached document URL to ConfirmDocumentChange, which either accepts the
        /// newly active workbook or switches back to the cached one.
        /// </summary>
        public void ConfirmWorkbookActivate()
        {
            string panelDocumentUrl = this.webControl.GetPanelDocumentUrl();
            this.webControl.ConfirmDocumentChange(panelDocumentUrl);
        }

        public string GetUnsavedAllocationControlIds()
        {
            string controlIds = this.webControl.GetUnsavedAllocationControlIds();

            return controlIds;
        }

        [DllImport("wininet.dll", SetLastError = true)]
        public static extern bool InternetGetCookie(string lpszUrl, string lpszCookieName, StringBuilder lpszCookieData, ref int lpdwSize);
    }
}

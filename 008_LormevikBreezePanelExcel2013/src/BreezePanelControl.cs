/*
 * Hosts a login control and a web control that fill the same area, and switches which one is
 * visible as sign-in proceeds. The constructor wires the events and, depending on saved
 * authentication settings, may sign in at once with trusted-provider, FBA or default-server
 * values. A sign-in passes the server URL, credentials, add-in version and provider details to the
 * web control. The web control answers through LoginSuccess, LoginFailed or
 * DisplayTrustedProviders, whose handlers rewrite the stored BreezeAuthIsNtlm value and swap the
 * visible control. The public methods pass document save, open and allocation queries on to the
 * web control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Lormevik.Breeze.Encrypt;
using Lormevik.BreezePanel.Shared;
using Lormevik.BreezePanel.Powerpoint2007;

namespace Lormevik.BreezePanel.Excel2013
{
    public class BreezePanelControl : UserControl
    {
        private IContainer components;
        private WebControl webControl;
        private LoginControl loginControl;

        public BreezePanelControl()
        {
            this.InitializeComponent();      

            this.loginControl.Login += new LoginControl.LoginEventHandler(this.loginControl_Login);
            this.webControl.LoginSuccess += new WebControl.LoginSuccessEventHandler(this.webControl_LoginSuccess);
            this.webControl.LoginFailed += new WebControl.LoginFailedEventHandler(this.webControl_LoginFailed);
            this.webControl.DisplayTrustedProviders += new WebControl.DisplayTrustedProvidersEventHandler(this.webControl_DisplayTrustedProviders);
            // The panel starts on the login view; the web view appears only after a handler or a
            // trusted sign-in reveals it.
            this.webControl.Visible = false;
            this.loginControl.AutoScroll = true;
            this.loginControl.Visible = true;
            
            string trustedProviderName = AuthenticationSettings.Default.BreezeTrustedProviderName;
            // The trusted path needs a stored name whose decryption is also non-empty; a name that
            // decrypts to empty falls through to the FBA or NTLM checks.
            if (!string.IsNullOrEmpty(trustedProviderName) && !string.IsNullOrEmpty(EncryptionManager.DecryptSHA512(trustedProviderName)))
            {
                ///// User has logged in with a successful Trusted Provider Connection
                this.loginControl.LoadTrustedDefaults();
                this.loginControl_Login();
            }
            else if (AuthenticationSettings.Default.BreezeAuthIsNtlm.ToLower() == "false")
            {
                ///// User has logged in with a successful FBA Connection
                if (this.loginControl.LoadDefaults())
                {
                    // Auto sign-in happens only when LoadDefaults reports that usable saved values
                    // exist; otherwise the user fills in the login form.
                    this.loginControl_Login();
                }
            }
            else
            {
                ///// User may or may not have logged in with a successful NTLM Connection
                if (this.loginControl.LoadDefaultServer())
                {
                    this.loginControl_Login();
                }
            }            
        }

        #region Control
        [DllImport("wininet.dll", EntryPoint = "InternetGetCookie", SetLastError = true)]
        public static extern bool InternetGetCookie(string lpszUrl, string lpszCookieName, StringBuilder lpszCookieData, ref int lpdwSize);

        void webControl_LoginFailed(string message)
        {
            // "noCredentials" is handled apart from other failures: it returns to the login view
            // without passing an error to LoginFail.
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
                    // Storing "false" sends the next constructor run down the FBA branch
                    // (LoadDefaults) instead of the default-server branch.
                    AuthenticationSettings.Default.BreezeAuthIsNtlm = "false";
                    this.loginControl.PositionControlsForFba();
                    this.loginControl.ShowValidationControls();
                }
            }
            else
            {
                // Any other message is passed to the login control, and the login view is shown
                // again so the user can retry.
                this.loginControl.LoginFail(message);
                this.loginControl.AutoScroll = true;
                this.loginControl.Visible = true;
                this.webControl.Visible = false;
            }
        }

        /// <summary>
        /// Clearing BreezeAuthIsNtlm to empty means the next constructor run's check sees "" rather
        /// than "false". Unless a trusted provider name decrypts, it therefore takes the
        /// default-server branch.
        /// </summary>
        void webControl_DisplayTrustedProviders(string providers)
        {
            ///// User has not logged in to get FBA cookie yet 
            AuthenticationSettings.Default.BreezeAuthIsNtlm = string.Empty;
            this.loginControl.AutoScroll = true;
            this.loginControl.Visible = true;
            this.webControl.Visible = false;
            this.loginControl.LoadTrustedProviders(providers);
        }

        /// <summary>
        /// Runs both from the Login event and directly from the constructor's auto sign-in paths.
        /// </summary>
        void loginControl_Login()
        {
            string addInVersion = BreezePanelControl.GetAssemblyInformationalVersion();
            this.webControl.LoadWeb(this.loginControl.ServerUrl, this.loginControl.Username, this.loginControl.Password, addInVersion, this.loginControl.TrustedProviderName, this.loginControl.ServiceTokenUrl, this.loginControl.RelyingParty);
            
            // Only a non-empty provider other than "forms" (any case) reveals the web view at
            // once. Otherwise the view changes only when the web control raises LoginSuccess or
            // LoginFailed.
            if (!string.IsNullOrEmpty(this.loginControl.TrustedProviderName) && this.loginControl.TrustedProviderName.ToLower() != "forms")
            {
                this.loginControl.Visible = false;
                this.webControl.Visible = true;
            }            
        }

        /// <summary>
        /// Returns an empty string when the executing assembly has no informational version
        /// attribute, so LoadWeb always gets a non-null version.
        /// </summary>
        static string GetAssemblyInformationalVersion()
        {
            AssemblyInformationalVersionAttribute versionAttribute = Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyInformationalVersionAttribute)) as AssemblyInformationalVersionAttribute;
            if (versionAttribute == null)
            {
                return string.Empty;
            }
            return versionAttribute.InformationalVersion;
        }

        void webControl_LoginSuccess(string isNtlm)
        {

            // The flag arrives as text and is stored lowercased, which is the form the constructor
            // compares against "false".
            AuthenticationSettings.Default.BreezeAuthIsNtlm = isNtlm.ToLower();
            
            if (isNtlm.ToLower() == "false")
            {
                // Only FBA sign-ins save their settings; NTLM sign-ins store just the flag.
                this.loginControl.SaveFbaSettings();
            }

            this.loginControl.Visible = false;
            this.loginControl.AutoScroll = false;
            this.loginControl.LoginSuccess();  

            this.webControl.Visible = true;
        }
        #endregion

        #region Exposed Methods
        /// <summary>
        /// Exact string comparison of the two URLs; any difference in case or form counts as not
        /// associated.
        /// </summary>
        public bool IsActiveDocumentAssociated()
        {
            string panelDocumentUrl = this.webControl.GetPanelDocumentUrl();
            string activeDocumentUrl = UtilExcel.UtilDocument.GetActiveDocumentUrl();

            if (panelDocumentUrl == activeDocumentUrl)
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

        public string GetUnsavedAllocationControlIds()
        {
            string ids = this.webControl.GetUnsavedAllocationControlIds();
            return ids;
        }
        #endregion

        #region Designer
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both children fill the same 308x463 area. loginControl is added first and so sits in
        /// front, and visibility decides which one the user sees.
        /// </summary>
        private void InitializeComponent()
        {
            this.webControl = new WebControl();
            this.loginControl = new LoginControl();
            this.SuspendLayout();
            // 
            // webControl
            // 
            this.webControl.Dock = DockStyle.Fill;
            this.webControl.Location = new Point(0, 0);
            this.webControl.Name = "webControl";
            this.webControl.Size = new Size(308, 463);
            this.webControl.TabIndex = 0;
            // 
            // loginControl
            // 
            this.loginControl.AutoScroll = true;
            this.loginControl.BackColor = Color.White;
            this.loginControl.BackgroundImageLayout = ImageLayout.None;
            this.loginControl.Dock = DockStyle.Fill;
            this.loginControl.Location = new Point(0, 0);
            this.loginControl.Name = "loginControl";
            this.loginControl.Size = new Size(308, 463);
            this.loginControl.TabIndex = 1;
            // 
            // BreezePanelControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.loginControl);
            this.Controls.Add(this.webControl);
            this.Name = "BreezePanelControl";
            this.Size = new Size(308, 463);
            this.ResumeLayout(false);
        }
        #endregion
    }
}

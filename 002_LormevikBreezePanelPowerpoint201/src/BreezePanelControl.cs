/*
 * Task pane that stacks a login control and a web control in the same space, both docked to fill,
 * and shows one at a time. The constructor wires the events, starts on the login view and may sign
 * in at once from the saved AuthenticationSettings. A saved trusted provider is tried first, then
 * forms defaults when BreezeAuthIsNtlm is "false", and otherwise the default server. Signing in
 * passes the login fields to WebControl.LoadWeb. The web control's success, failure and
 * provider-list callbacks switch the views back and update BreezeAuthIsNtlm, which chooses the
 * path taken on the next start.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Lormevik.Breeze.Encrypt;
using Lormevik.BreezePanel.Powerpoint2007;

namespace Lormevik.BreezePanel.Powerpoint2013
{
    /// <summary>
    /// The Breeze task pane: the login first, then the web control, as in the other add-ins' panels. It signs in
    /// again from the saved settings when it is created.
    /// </summary>
    public class BreezePanelControl : UserControl
    {
        private WebControl webControl;
        private Lormevik.BreezePanel.Powerpoint2007.LoginControl loginControl;

        public BreezePanelControl()
        {
            this.InitializeComponent();

            this.loginControl.Login += new Lormevik.BreezePanel.Powerpoint2007.LoginControl.LoginEventHandler(this.loginControl_Login);
            this.webControl.LoginSuccess += new WebControl.LoginSuccessEventHandler(this.webControl_LoginSuccess);
            this.webControl.LoginFailed += new WebControl.LoginFailedEventHandler(this.webControl_LoginFailed);
            this.webControl.DisplayTrustedProviders += new WebControl.DisplayTrustedProvidersEventHandler(this.webControl_DisplayTrustedProviders);
            this.webControl.Visible = false;
            this.loginControl.AutoScroll = true;
            this.loginControl.Visible = true;

            string trustedProviderName = AuthenticationSettings.Default.BreezeTrustedProviderName;
            // The saved provider name counts only if it is non-empty and
            // EncryptionManager.DecryptSHA512 turns it into a non-empty string; otherwise the mode
            // checks below decide.
            if (!string.IsNullOrEmpty(trustedProviderName) && !string.IsNullOrEmpty(EncryptionManager.DecryptSHA512(trustedProviderName)))
            {
                this.loginControl.LoadTrustedDefaults();
                this.loginControl_Login();
            }
            else if (AuthenticationSettings.Default.BreezeAuthIsNtlm.ToLower() == "false")
            {
                // Signs in automatically only when LoadDefaults reports true; otherwise the login
                // form just stays visible.
                if (this.loginControl.LoadDefaults())
                {
                    this.loginControl_Login();
                }
            }
            else if (this.loginControl.LoadDefaultServer())
            {
                this.loginControl_Login();
            }
        }

        public void DocumentOpen(string url)
        {
            this.webControl.DocumentChange(url);
        }

        private void webControl_LoginFailed(string message)
        {
            // "noCredentials" is not shown as an error. In trusted mode the provider controls are
            // shown again. Otherwise the saved mode becomes "false" and the forms fields are
            // shown, so the next start takes the LoadDefaults path.
            if (message == "noCredentials")
            {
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
                this.loginControl.LoginFail(message);
            }

            this.loginControl.AutoScroll = true;
            this.loginControl.Visible = true;
            this.webControl.Visible = false;
        }

        private void webControl_DisplayTrustedProviders(string providers)
        {
            // An empty mode matches neither "false" nor the trusted check unless a provider name
            // is saved, so the next start falls through to LoadDefaultServer.
            AuthenticationSettings.Default.BreezeAuthIsNtlm = string.Empty;
            this.loginControl.AutoScroll = true;
            this.loginControl.Visible = true;
            this.webControl.Visible = false;
            this.loginControl.LoadTrustedProviders(providers);
        }

        private void loginControl_Login()
        {
            // If the assembly has no informational version attribute, an empty string is sent
            // instead.
            var version = (AssemblyInformationalVersionAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyInformationalVersionAttribute));
            this.webControl.LoadWeb(this.loginControl.ServerUrl, this.loginControl.Username, this.loginControl.Password, version == null ? string.Empty : version.InformationalVersion,
                this.loginControl.TrustedProviderName, this.loginControl.ServiceTokenUrl, this.loginControl.RelyingParty);

            // Only a trusted provider other than "forms" (checked case-insensitively) switches to
            // the web view at once. For forms or no provider, the login view stays until
            // LoginSuccess or LoginFailed arrives.
            if (!string.IsNullOrEmpty(this.loginControl.TrustedProviderName) && this.loginControl.TrustedProviderName.ToLower() != "forms")
            {
                this.loginControl.Visible = false;
                this.webControl.Visible = true;
            }
        }

        private void webControl_LoginSuccess(string isNtlm)
        {
            // Stored in lower case to match the constructor's ToLower comparison with "false";
            // forms settings are saved only in that case.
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
        /// Both controls fill the same area, so the Visible flags set elsewhere decide which one is
        /// seen.
        /// </summary>
        private void InitializeComponent()
        {
            this.webControl = new WebControl();
            this.loginControl = new Lormevik.BreezePanel.Powerpoint2007.LoginControl();
            this.SuspendLayout();
            this.webControl.Dock = DockStyle.Fill;
            this.webControl.Name = "webControl";
            this.loginControl.BackColor = Color.White;
            this.loginControl.Dock = DockStyle.Fill;
            this.loginControl.Name = "loginControl";
            this.Controls.Add(this.loginControl);
            this.Controls.Add(this.webControl);
            this.Name = "BreezePanelControl";
            this.Size = new Size(340, 463);
            this.ResumeLayout(false);
        }
    }
}

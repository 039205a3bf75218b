/*
 * Hosts a login panel and a web panel docked in the same area, and switches which one is visible
 * as a login proceeds. On construction it picks a login path from the stored authentication
 * settings: a stored trusted provider, forms login when the NTLM flag is "false", or else a
 * default server. In each case it starts the login at once when the defaults load. The web panel
 * reports success, failure or a list of trusted providers through events, and each handler updates
 * the stored NTLM flag and the visible panel. Public members forward document and timer calls to
 * the web panel.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Web;
using Microsoft.Office.Core;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.Win32;
using Lormevik.Breeze.Encrypt;
using Lormevik.BreezePanel.AddIn.UtilWord;
using WordApplication = Microsoft.Office.Interop.Word.Application;
using WordDocument = Microsoft.Office.Interop.Word.Document;
using System.Configuration;

namespace Lormevik.BreezePanel.AddIn
{
    /// <summary>
    /// This class provides a Word control class for the Breeze App.
    /// </summary>
    public partial class BreezePanelControl : UserControl
    {
        #region References

        /// <summary>
        /// Win32 import that reads cookie data for a URL from the WinINet store into the given
        /// buffer, with the buffer size passed by reference.
        /// </summary>
        [DllImport("wininet.dll", SetLastError = true)]
        public static extern bool InternetGetCookie(
            string lpszUrl,String lpszCookieName, StringBuilder lpszCookieData, ref int lpdwSize);
        #endregion

        #region Constructor

        public BreezePanelControl()
        {
            InitializeComponent();

            // The handlers are wired before any login starts further down, so events from a login
            // begun in this constructor reach them.
            loginControl.Login += loginControl_Login;

            webControl.LoginSuccess += webControl_LoginSuccess;
            webControl.LoginFailed += webControl_LoginFailed;
            webControl.DisplayTrustedProviders += webControl_DisplayTrustedProviders;

            // Both panels fill the same area, so only one may be visible; the login panel shows
            // first.
            webControl.Visible = false;
            loginControl.AutoScroll = true;
            loginControl.Visible = true;

            // A stored provider counts only when it is non-empty and DecryptSHA512 also returns a
            // non-empty result for it.
            var trustedProvider = Powerpoint2007.AuthenticationSettings.Default.BreezeTrustedProviderName;

            //if we have a trusted provider use it, if not check if FBA/NTLM 
            if (!string.IsNullOrEmpty(trustedProvider) && !string.IsNullOrEmpty(EncryptionManager.DecryptSHA512(trustedProvider)))
            {
                loginControl.LoadTrustedDefaults();
                loginControl_Login();
            }
            else if (Powerpoint2007.AuthenticationSettings.Default.BreezeAuthIsNtlm.ToLower() == "false")
            {
                // Forms path: the login starts only when LoadDefaults returns true; otherwise the
                // login panel stays up for input.
                if (loginControl.LoadDefaults())
                {
                        loginControl_Login();
                }
            }
            else
            {
                // Any other NTLM flag value, including the empty default, takes this path and logs
                // in only when LoadDefaultServer returns true.
                if (loginControl.LoadDefaultServer())
                {
                    loginControl_Login();
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Handles a failed login. The message "noCredentials" returns to the login page: in
        /// trusted mode the provider controls show again; otherwise the flag is forced to "false",
        /// so the next start takes the forms path. Any other message is shown through LoginFail.
        /// </summary>
        private void webControl_LoginFailed(string message)
        {
            if (message == "noCredentials")
            {
                //unsuccesful login, show login page
                loginControl.AutoScroll = true;
                loginControl.Visible = true;
                webControl.Visible = false;
                if (loginControl.IsInTrustedMode())
                {
                    loginControl.ShowTrustedProviderControls();
                }
                else
                {
                    Powerpoint2007.AuthenticationSettings.Default.BreezeAuthIsNtlm = "false";
                    loginControl.PositionControlsForFba();
                    loginControl.ShowValidationControls();
                }
            }
            else
            {
                loginControl.LoginFail(message);
                loginControl.AutoScroll = true;
                loginControl.Visible = true;
                webControl.Visible = false;
            }
        }

        /// <summary>
        /// The NTLM flag is cleared to empty, so unless a trusted provider is stored, the next
        /// start takes the default-server path; the login panel then lists the providers.
        /// </summary>
        private void webControl_DisplayTrustedProviders(string providers)
        {
            Powerpoint2007.AuthenticationSettings.Default.BreezeAuthIsNtlm = string.Empty;
            loginControl.Visible = true;
            webControl.Visible = false;
            loginControl.LoadTrustedProviders(providers);
        }

        /// <summary>
        /// Starts a login with the values the login panel holds now, plus the add-in's
        /// informational version. The view switches to the web panel here only for a trusted
        /// provider other than forms. For example, "Forms" lowers to "forms" and keeps the login
        /// panel up until LoginSuccess swaps the views.
        /// </summary>
        private void loginControl_Login()
        {
            var addinVersion = GetAssemblyInformationalVersion();
            webControl.LoadWeb(loginControl.ServerUrl, loginControl.Username, loginControl.Password, addinVersion, loginControl.TrustedProviderName, loginControl.ServiceTokenUrl, loginControl.RelyingParty);
            if (!string.IsNullOrEmpty(loginControl.TrustedProviderName) && loginControl.TrustedProviderName.ToLower() != "forms")
            {
                loginControl.Visible = false;
                webControl.Visible = true;
            }
        }

        /// <summary>
        /// Reads the executing assembly's informational version attribute; when the assembly has
        /// none, the cast gives null and an empty string is returned.
        /// </summary>
        private static string GetAssemblyInformationalVersion()
        {
            var attr = Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(),
                                                         typeof(AssemblyInformationalVersionAttribute));

            var ver = attr as AssemblyInformationalVersionAttribute;
            if (ver == null)
            {
                return string.Empty;
            }

            return ver.InformationalVersion;
        }

        /// <summary>
        /// The flag is stored lower-cased, so "False" and "false" are treated alike on the next
        /// start; only the "false" (forms) case saves the forms settings.
        /// </summary>
        private void webControl_LoginSuccess(string isNtlm)
        {
            Powerpoint2007.AuthenticationSettings.Default.BreezeAuthIsNtlm = isNtlm.ToLower();

            if (isNtlm.ToLower() == "false")
            {
                //FBA
                loginControl.SaveFbaSettings();
            }
            loginControl.Visible = false;
            loginControl.AutoScroll = false;
            loginControl.LoginSuccess();
            webControl.Visible = true;
        }

        #endregion

        #region Public Methods (Wrapper calls for web control)

        /// <summary>
        /// True when the web panel's document URL equals the active document's URL by exact,
        /// case-sensitive comparison; two nulls also count as equal.
        /// </summary>
        public bool IsActiveDocumentAssociated()
        {
            var webUrl = webControl.GetPanelDocumentUrl();
            var url = UtilDocument.GetActiveDocumentUrl();
            if (webUrl == url)
            {
                return true;
            }
            return false;
        }

        public void DocumentSave()
        {
            webControl.DocumentSave();
        }

        public void StopTimer()
        {
            webControl.StopTimer();
        }

        public void RestartTimer()
        {
            webControl.RestartTimer();
        }

        public void UpdateTimer(string eventType, int timeToDecrease)
        {
            webControl.UpdateTimer(eventType, timeToDecrease);
        }

        public void DocumentOpen(string url)
        {
            webControl.DocumentChange(url);
        }

        /// <summary>
        /// Returns the web panel's string of unsaved allocation control ids unchanged.
        /// </summary>
        public string GetUnsavedAllocationControlIds()
        {
            var ids = webControl.GetUnsavedAllocationControlIds();

            return ids;
        }

        #endregion
    }

    /// <summary>
    /// User-scoped string settings for login data, each with an empty default. Default returns one
    /// shared instance wrapped by ApplicationSettingsBase.Synchronized, which synchronizes access
    /// to it.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed class AuthenticationSettings : global::System.Configuration.ApplicationSettingsBase
    {

        private static AuthenticationSettings defaultInstance = ((AuthenticationSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new AuthenticationSettings())));

        public static AuthenticationSettings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string BreezeAuthUser
        {
            get
            {
                return ((string)(this["BreezeAuthUser"]));
            }
            set
            {
                this["BreezeAuthUser"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string BreezeAuthPass
        {
            get
            {
                return ((string)(this["BreezeAuthPass"]));
            }
            set
            {
                this["BreezeAuthPass"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string BreezeAuthServer
        {
            get
            {
                return ((string)(this["BreezeAuthServer"]));
            }
            set
            {
                this["BreezeAuthServer"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string BreezeAuthIsNtlm
        {
            get
            {
                return ((string)(this["BreezeAuthIsNtlm"]));
            }
            set
            {
                this["BreezeAuthIsNtlm"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string BreezeTrustedProviderName
        {
            get
            {
                return ((string)(this["BreezeTrustedProviderName"]));
            }
            set
            {
                this["BreezeTrustedProviderName"] = value;
            }
        }
    }
}

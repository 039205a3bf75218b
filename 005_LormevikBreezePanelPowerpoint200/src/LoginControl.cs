/*
 * Drives a sign-in panel with three layouts: username and password, a trusted provider picked from
 * a list, and a server-only form that hides the credential boxes. Saved settings fill the fields,
 * with user, password and provider name passed through EncryptionManager. A host loads providers
 * through LoadTrustedProviders or a layout through one of the Load methods. Sign-in starts from
 * the button, Enter or an automatic path, and runs Validate, then SaveSettings, then raises Login
 * on the UI thread. The host then reports back through LoginSuccess or LoginFail. The combo box
 * holds the shared state: each item's key is a '|'-joined string whose first segment is both the
 * saved provider name and the provider type that Validate and the layout methods test against
 * "forms".
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Web;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Lormevik.BreezePanel.Powerpoint2007;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.Office.Interop.PowerPoint;
using Lormevik.Breeze.Encrypt;

namespace Lormevik.BreezePanel.Powerpoint2007
{
    public partial class LoginControl : UserControl
    {
        /// <summary>
        /// Listeners take no arguments and read the entered values back through the public
        /// properties below; the event is raised only through OnLogin.
        /// </summary>
        public delegate void LoginEventHandler();
        /// <summary>
        /// Login event allows callers to attach a listener to detect when the login button is pressed.
        /// </summary>
        public event LoginEventHandler Login;

        /// <summary>
        /// returns the server url
        /// </summary>
        public string ServerUrl
        {
            // Returns a trimmed copy of the box, while Validate and SaveSettings work on the
            // untrimmed Text.
            get
            {
                return textBoxServer.Text.Trim();
            }
        }

        /// <summary>
        /// returns the username
        /// </summary>
        public string Username
        {
            get
            {
                return textBoxUsername.Text.Trim();
            }
        }

        /// <summary>
        /// returns the password
        /// </summary>
        public string Password
        {
            // Not trimmed, so leading or trailing spaces stay part of the password.
            get
            {
                return textBoxPassword.Text;
            }
        }

        /// <summary>
        /// The selected trusted provider name
        /// </summary>
        public string TrustedProviderName
        {
            // Returns the first '|' segment of the selected item's key, or an empty string when
            // nothing is selected or the key has no '|'. For a key "a|c|d" it returns "a".
            get
            {
                if (!object.ReferenceEquals(this.comboBoxProviders.SelectedValue, null))
                {
                    string key = this.comboBoxProviders.SelectedValue.ToString();

                    if (!string.IsNullOrEmpty(key)
                        && key.Contains("|"))
                    {
                        string[] providerSplit = key.Split('|');

                        if (providerSplit.Length > 0)
                        {
                            return providerSplit[0];
                        }
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// The specified service token url
        /// </summary>
        public string ServiceTokenUrl
        {
            get
            {
                // Filled by comboBoxProviders_SelectedIndexChanged from the second segment of the
                // selected key; ShowDebugTrustedControls lets the user see and edit it.
                return this.textBoxSeviceTokenUrl.Text;
            }
        }

        /// <summary>
        /// The speficed relying party
        /// </summary>
        public string RelyingParty
        {
            get
            {
                // Filled from the third segment of the selected key when the selection changes.
                return this.textBoxRelyingParty.Text;
            }
        }

        /// <summary>
        /// raises login event on main thread
        /// </summary>
        public void OnLogin()
        {
            // Call the method on the main thread.
            this.Invoke(new MethodInvoker(() =>
            {
                // Runs on the thread that owns the control's handle, so the handle must exist and
                // Login must have at least one listener; raising an event with no listeners throws
                // NullReferenceException.
                Login();
            }));
        }

        public LoginControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Restores the username and password layout and refills server, username and password from
        /// saved settings. Returns true only when all three are non-empty.
        /// </summary>
        public bool LoadDefaults()
        {
            // Moves the button and the error back below the password box and grows the panel again,
            // undoing the collapsed layout set by LoadDefaultServer or LoginFail.
            this.buttonSignIn.Location = new System.Drawing.Point(25, 235);
            labelLoginError.Location = new System.Drawing.Point(25, 279);
            this.panel2.Height = 345;
            this.textBoxUsername.Visible = true;
            this.lblUserName.Visible = true;
            this.textBoxPassword.Visible = true;
            this.lblPassword.Visible = true;

            string defaultServer = AuthenticationSettings.Default.BreezeAuthServer;
            textBoxServer.Text = defaultServer;

            // Username and password are stored encrypted and decrypted here; the server is stored
            // as plain text.
            string defaultUsername = EncryptionManager.DecryptSHA512(AuthenticationSettings.Default.BreezeAuthUser);
            textBoxUsername.Text = defaultUsername;

            string defaultPassword = EncryptionManager.DecryptSHA512(AuthenticationSettings.Default.BreezeAuthPass);
            textBoxPassword.Text = defaultPassword;

            if (!string.IsNullOrEmpty(textBoxServer.Text)
                && !string.IsNullOrEmpty(textBoxUsername.Text)
                && !string.IsNullOrEmpty(textBoxPassword.Text))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// This is called when the user access the ribbon without entering details
        /// and signing
        /// </summary>
        /// <returns></returns>
        public bool LoadDefaultServer()
        {
            // Collapses the panel to the server box and sign-in button by hiding both credential
            // rows and shrinking panel2 to 200. Returns true when a saved server exists.
            string defaultServer = AuthenticationSettings.Default.BreezeAuthServer;
            textBoxServer.Text = defaultServer;

            this.buttonSignIn.Location = new System.Drawing.Point(25, 95);
            labelLoginError.Location = new System.Drawing.Point(25, 140);
            this.textBoxUsername.Visible = false;
            this.textBoxPassword.Visible = false;
            this.lblUserName.Visible = false;
            this.lblPassword.Visible = false;
            this.panel2.Height = 200;
            
            // Only the server is checked, matching the server-only branch of Validate.
            if (!string.IsNullOrEmpty(textBoxServer.Text))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Fills server and credentials from settings and selects the combo item whose first key
        /// segment equals the saved provider name. Returns true only when such an item exists and
        /// server, username and password are all non-empty; an empty list or no saved name gives
        /// false.
        /// </summary>
        public bool LoadTrustedDefaults()
        {
            string defaultServer = AuthenticationSettings.Default.BreezeAuthServer;
            textBoxServer.Text = defaultServer;

            string defaultUsername = EncryptionManager.DecryptSHA512(AuthenticationSettings.Default.BreezeAuthUser);
            textBoxUsername.Text = defaultUsername;

            string defaultPassword = EncryptionManager.DecryptSHA512(AuthenticationSettings.Default.BreezeAuthPass);
            textBoxPassword.Text = defaultPassword;
            
            string defaultProviderName = EncryptionManager.DecryptSHA512(AuthenticationSettings.Default.BreezeTrustedProviderName);
            if (!string.IsNullOrEmpty(defaultProviderName))
            {
                // Each item must be a KeyValuePair<string, string>, as bound by
                // LoadTrustedProviders; the cast in foreach would throw for any other item type.
                foreach (KeyValuePair<string, string> item in this.comboBoxProviders.Items)
                {
                    if (!string.IsNullOrEmpty(item.Key)
                        && item.Key.Contains("|"))
                    {
                        string[] providerSplit = item.Key.Split('|');

                        if (providerSplit.Length > 0
                            && providerSplit[0] == defaultProviderName)
                        {
                            // The SelectedIndexChanged handler clears the password box, so the
                            // check below sees the password as it stands after that handler has
                            // run.
                            this.comboBoxProviders.SelectedItem = item;

                            if (!string.IsNullOrEmpty(textBoxServer.Text)
                                && !string.IsNullOrEmpty(textBoxUsername.Text)
                                && !string.IsNullOrEmpty(textBoxPassword.Text))
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Detects if the ribbon is managed using a trusted provider
        /// </summary>
        /// <returns></returns>
        public bool IsInTrustedMode()
        {
            // True only when providers are loaded and the combo is shown.
            // ShowTrustedProviderControls shows it only for more than one provider, and
            // ShowDebugTrustedControls hides it otherwise, so a single provider reads as not
            // trusted.
            if (this.comboBoxProviders.Items.Count > 0
                && this.comboBoxProviders.Visible)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Shows the message as an error. The exact text "You have logged out" additionally resets
        /// the panel to the server-only layout and clears the session through LogOut.
        /// </summary>
        public void LoginFail(string message)
        {
            if (message == "You have logged out")
            {
                // This setting is written to disk by the Save call inside LogOut's SaveSettings.
                // Once it is empty, Validate no longer sees "false" and needs only a server.
                AuthenticationSettings.Default.BreezeAuthIsNtlm = string.Empty;
                this.buttonSignIn.Location = new System.Drawing.Point(25, 95);
                labelLoginError.Location = new System.Drawing.Point(25, 140);
                this.textBoxUsername.Visible = false;
                this.textBoxPassword.Visible = false;
                this.lblUserName.Visible = false;
                this.lblPassword.Visible = false;
                this.lblProviders.Visible = false;
                this.comboBoxProviders.Visible = false;
                this.lblServiceTokenUrl.Visible = false;
                this.textBoxSeviceTokenUrl.Visible = false;
                this.lblRelyingParty.Visible = false;
                this.textBoxRelyingParty.Visible = false;
                lblShowDebugTrusted.Text = "+";
                // This grey matches panel2's background, so the "+" toggle is effectively
                // invisible until it is expanded to "-".
                lblShowDebugTrusted.ForeColor = Color.FromArgb(229, 229, 229);
                this.panel2.Height = 200;
                ShowError(message);
                LogOut();
                return;
            }

            ShowError(message);
        }

        /// <summary>
        /// Hides the spinner and brings back the username and password rows with the button below
        /// them at the 345-pixel panel height.
        /// </summary>
        public void ShowValidationControls()
        {
            this.pictureBoxSpinner.Visible = false;
            this.textBoxUsername.Visible = true;
            this.lblUserName.Visible = true;
            this.textBoxPassword.Visible = true;
            this.lblPassword.Visible = true;
            this.buttonSignIn.Location = new System.Drawing.Point(25, 235);
            this.panel2.Height = 345;
        }

        /// <summary>
        /// Credential layout used with at most one provider. It collapses the debug fields and
        /// resets the toggle to "+", then stacks username and password right under the server box.
        /// </summary>
        public void PositionControlsForFba()
        {
            lblShowDebugTrusted.Text = "+";
            lblShowDebugTrusted.ForeColor = Color.FromArgb(229, 229, 229);
            this.lblServiceTokenUrl.Visible = false;
            this.textBoxSeviceTokenUrl.Visible = false;
            this.lblRelyingParty.Visible = false;
            this.textBoxRelyingParty.Visible = false;
            // Rows sit 65 pixels apart, with each label 20 pixels above its box and 3 pixels to
            // its left, e.g. label at 95 and box at 115, then the next label at 160.
            this.lblUserName.Location = new System.Drawing.Point(22, 95);
            this.textBoxUsername.Location = new System.Drawing.Point(25, 115);
            this.lblPassword.Location = new System.Drawing.Point(22, 160);
            this.textBoxPassword.Location = new System.Drawing.Point(25, 180);
            this.buttonSignIn.Location = new System.Drawing.Point(25, 235);
            this.labelLoginError.Location = new System.Drawing.Point(25, 279);
            this.panel2.Height = 345;
        }

        /// <summary>
        /// Collapses the debug fields and shows the credential rows. With two or more providers it
        /// inserts the provider row under the server box and grows the panel to 410; otherwise it
        /// falls back to PositionControlsForFba.
        /// </summary>
        public void ShowTrustedProviderControls()
        {
            lblShowDebugTrusted.Text = "+";
            lblShowDebugTrusted.ForeColor = Color.FromArgb(229, 229, 229);
            this.lblRelyingParty.Visible = false;
            this.lblServiceTokenUrl.Visible = false;
            this.textBoxRelyingParty.Visible = false;
            this.textBoxSeviceTokenUrl.Visible = false;
            this.textBoxUsername.Visible = true;
            this.lblUserName.Visible = true;
            this.textBoxPassword.Visible = true;
            this.lblPassword.Visible = true;
            // One provider needs no choice, so the combo row is only laid out for two or more
            // items.
            if (this.comboBoxProviders.Items.Count > 1)
            {
                this.lblURL.Location = new Point(22, 30);
                this.textBoxServer.Location = new Point(25, 50);
                this.lblUserName.Location = new Point(22, 160);
                this.textBoxUsername.Location = new Point(25, 180);
                this.lblPassword.Location = new Point(22, 225);
                this.textBoxPassword.Location = new Point(25, 245);
                this.buttonSignIn.Location = new Point(25, 300);
                this.labelLoginError.Location = new Point(25, 355);
                this.lblProviders.Visible = true;
                this.comboBoxProviders.Visible = true;
                this.lblProviders.Location = new Point(22, 95);
                this.comboBoxProviders.Location = new Point(25, 115);
                this.panel2.Height = 410;
            }
            else
            {
                PositionControlsForFba();
            }

            // Runs last so the selected provider's type can hide the credential rows and move the
            // button up again.
            HideCredentialTextbox();
        }

        /// <summary>
        /// Expanded layout that adds service token URL and relying party rows between the server
        /// (or provider) row and the credentials. Each extra 65-pixel row pushes the button down,
        /// giving panel heights of 570 with the provider row or 505 without it.
        /// </summary>
        public void ShowDebugTrustedControls()
        {
            this.lblRelyingParty.Visible = true;
            this.lblServiceTokenUrl.Visible = true;
            this.textBoxRelyingParty.Visible = true;
            this.textBoxSeviceTokenUrl.Visible = true;
            lblShowDebugTrusted.ForeColor = Color.FromArgb(102, 102, 102);
            lblShowDebugTrusted.Text = "-";
            this.lblURL.Location = new Point(22, 30);
            this.textBoxServer.Location = new Point(25, 50);

            // With two or more providers the provider row stays at 95/115 and everything else
            // shifts one row down compared with the single-provider branch.
            if (this.comboBoxProviders.Items.Count > 1)
            {
                this.lblProviders.Location = new Point(22, 95);
                this.comboBoxProviders.Location = new Point(25, 115);
                this.lblServiceTokenUrl.Location = new Point(22, 160);
                this.textBoxSeviceTokenUrl.Location = new Point(25, 180);
                this.lblRelyingParty.Location = new Point(22, 225);
                this.textBoxRelyingParty.Location = new Point(25, 245);
                this.lblUserName.Location = new Point(22, 290);
                this.textBoxUsername.Location = new Point(25, 310);
                this.lblPassword.Location = new Point(22, 355);
                this.textBoxPassword.Location = new Point(25, 375);
                this.buttonSignIn.Location = new Point(25, 430);
                this.labelLoginError.Location = new Point(25, 485);
                this.panel2.Height = 570;
            }
            else
            {
                this.lblProviders.Visible = false;
                this.comboBoxProviders.Visible = false;
                this.lblServiceTokenUrl.Location = new Point(22, 95);
                this.textBoxSeviceTokenUrl.Location = new Point(25, 115);
                this.lblRelyingParty.Location = new Point(22, 160);
                this.textBoxRelyingParty.Location = new Point(25, 180);
                this.lblUserName.Location = new Point(22, 225);
                this.textBoxUsername.Location = new Point(25, 245);
                this.lblPassword.Location = new Point(22, 290);
                this.textBoxPassword.Location = new Point(25, 310);
                this.buttonSignIn.Location = new Point(25, 365);
                this.labelLoginError.Location = new Point(25, 420);
                this.panel2.Height = 505;
            }
        }

        /// <summary>
        /// Receives the encrypted provider list, binds it to the combo and selects the saved
        /// provider. It then tries the saved trusted credentials and signs in at once when
        /// LoadTrustedDefaults succeeds.
        /// </summary>
        public void LoadTrustedProviders(string providers)
        {
            providers = EncryptionManager.DecryptSHA512(providers);

            pictureBoxSpinner.Visible = false;

            // Entries are separated by ';' and fields by '|'. An entry "a|B|c|d" becomes key
            // "a|c|d" with display text "B", so the key carries type, token URL and relying party.
            string[] providerNamesIdsLoginUrl = providers.Split(';');
            Dictionary<string, string> dictionaryProviders = new Dictionary<string, string>();
            if (providerNamesIdsLoginUrl.Length > 0)
            {
                foreach (string providerId in providerNamesIdsLoginUrl)
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(providerId) && providerId.Contains("|"))
                        {
                            string[] idSplit = providerId.Split('|');
                            // An entry with fewer than four fields throws
                            // IndexOutOfRangeException, and a repeated key throws on Add. Either
                            // way the exception is swallowed and that entry is skipped, while the
                            // rest still load.
                            dictionaryProviders.Add(idSplit[0] + "|" + idSplit[2] + "|" + idSplit[3], idSplit[1]);
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }

            if (dictionaryProviders.Count > 0)
            {
                // The combo shows each pair's Value (display name) and returns its Key from
                // SelectedValue, which TrustedProviderName and SaveSettings split on '|'.
                this.comboBoxProviders.DisplayMember = "Value";
                this.comboBoxProviders.ValueMember = "Key";
                this.comboBoxProviders.DataSource = new BindingSource(dictionaryProviders, null);
                string defaultProviderName = AuthenticationSettings.Default.BreezeTrustedProviderName;

                if (!string.IsNullOrEmpty(defaultProviderName))
                {
                    defaultProviderName = EncryptionManager.DecryptSHA512(defaultProviderName);

                    if (!string.IsNullOrEmpty(defaultProviderName))
                    {
                        // The loop does not stop at the first match, so if several items share the
                        // saved first segment the last one stays selected.
                        foreach (KeyValuePair<string, string> item in this.comboBoxProviders.Items)
                        {
                            if (!string.IsNullOrEmpty(item.Key)
                                && item.Key.Contains("|"))
                            {
                                string[] providerSplit = item.Key.Split('|');

                                if (providerSplit.Length > 0
                                    && providerSplit[0] == defaultProviderName)
                                {
                                    this.comboBoxProviders.SelectedItem = item;
                                }
                            }
                        }
                    }
                }

                // The credential boxes are emptied here, then LoadTrustedDefaults refills them
                // from saved settings.
                this.textBoxUsername.Text = string.Empty;
                this.textBoxPassword.Text = string.Empty;

                ShowTrustedProviderControls();
            }

            // Runs even when no provider was loaded; with an empty combo LoadTrustedDefaults
            // returns false and no sign-in starts.
            if (LoadTrustedDefaults())
            {
                SignIn();
            }
        }

        /// <summary>
        /// Busy state for a sign-in in progress: clears any earlier error and shows the spinner
        /// until LoginSuccess or LoginFail changes it.
        /// </summary>
        private void DoWork()
        {
            this.labelLoginError.Text = string.Empty;
            this.labelLoginError.Visible = false;
            this.pictureBoxSpinner.Visible = true;
        }

        private void WorkDone()
        {
            this.labelLoginError.Text = string.Empty;
            this.labelLoginError.Visible = false;
            this.pictureBoxSpinner.Visible = false;
        }

        /// <summary>
        /// Every validation failure and LoginFail message ends here, which also stops the spinner.
        /// </summary>
        private void ShowError(string message)
        {
            this.labelLoginError.Text = message;
            this.labelLoginError.Visible = true;
            this.pictureBoxSpinner.Visible = false;
        }

        /// <summary>
        /// Restores server and username from settings, drops the password and the provider list,
        /// then saves. Because the combo is now empty, SaveSettings also clears the saved provider
        /// name.
        /// </summary>
        public void LogOut()
        {
            this.textBoxServer.Text = AuthenticationSettings.Default.BreezeAuthServer;
            this.textBoxUsername.Text = EncryptionManager.DecryptSHA512(AuthenticationSettings.Default.BreezeAuthUser);
            this.textBoxPassword.Text = string.Empty;

            // The DataSource is detached first because the Items collection cannot be modified
            // while a data source is bound.
            this.comboBoxProviders.DataSource = null;
            this.comboBoxProviders.Items.Clear();

            SaveSettings();
        }

        public void LoginSuccess()
        {
            // Same visual state as DoWork undone: spinner hidden and the error label cleared.
            WorkDone();
        }

        public void SaveFbaSettings()
        {
            // Lets the host persist the current field values without starting a sign-in.
            SaveSettings();
        }

        #region button

        private void buttonSignIn_Click(object sender, EventArgs e)
        {
            SignIn();
        }

        #region keydown events

        //pressing Enter causes the sign in else the wrong event is beraking previous behavior
        private void buttonSignIn_KeyDown(object sender, KeyEventArgs e)
        {
            // Key code 13 is Enter; the button, the server box, the username box and the password
            // box all start a sign-in on it.
            if (e.KeyCode == Keys.Enter)
            {
                SignIn();
            }
        }

        //pressing Enter causes the sign in else the wrong event is beraking previous behavior
        private void textBoxServer_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                SignIn();
            }
        }

        //pressing Enter causes the sign in else the wrong event is beraking previous behavior
        private void textBoxUsername_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                SignIn();
            }
        }

        //pressing Enter causes the sign in
        private void textBoxPassword_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                SignIn();
            }
        }
        #endregion


        /// <summary>
        /// Tries to sign in the user
        /// </summary>

        private void SignIn()
        {
            // Nothing is saved or raised when validation fails; Validate has already shown the
            // error.
            if (Validate())
            {
                DoWork();
                // Settings are written before the event, so Login listeners run with the entered
                // values already stored.
                SaveSettings();
                OnLogin();
            }
        }

        /// <summary>
        /// Picks one of three rule sets. The trusted path checks the server and, for a "forms"
        /// provider, both credentials. With BreezeAuthIsNtlm equal to "false" (any case) all three
        /// fields are required; any other value needs only a server.
        /// </summary>
        private bool Validate()
        {
            // && binds tighter than ||, so the trusted path is taken when a saved provider name
            // decrypts to non-empty text, or when the combo has items and one is selected.
            if (!string.IsNullOrEmpty(EncryptionManager.DecryptSHA512(AuthenticationSettings.Default.BreezeTrustedProviderName))
                || this.comboBoxProviders.Items.Count > 0
                    && !object.ReferenceEquals(this.comboBoxProviders.SelectedItem, null))
            {
                // Empty when nothing is selected, for example when only a saved name exists; then
                // no credentials are demanded on this path.
                string providerType = GetProviderType();

                // The layout is rebuilt before the checks so the error label lands under the
                // controls that are currently shown, keeping the debug rows open if the toggle
                // reads "-".
                if (lblShowDebugTrusted.Text == "-")
                {
                    ShowDebugTrustedControls();
                }
                else
                {
                    ShowTrustedProviderControls();
                }

                if (string.IsNullOrEmpty(textBoxServer.Text))
                {
                    ShowError("Please supply a Breeze url");
                    return false;
                }

                // Only the "forms" provider type needs a username and password; other types sign
                // in with the server and provider alone.
                if (!string.IsNullOrEmpty(providerType)
                    && providerType == "forms")
                {
                    if (string.IsNullOrEmpty(textBoxUsername.Text))
                    {
                        ShowError("Please supply a username");
                        return false;
                    }

                    if (string.IsNullOrEmpty(textBoxPassword.Text))
                    {
                        ShowError("Please supply a password");
                        return false;
                    }
                }
            }
            else
            {
                // Moves the error label under the credential layout before any check can show it.
                if (AuthenticationSettings.Default.BreezeAuthIsNtlm.ToLower() == "false")
                {
                    labelLoginError.Location = new System.Drawing.Point(25, 290);

                    if (string.IsNullOrEmpty(textBoxServer.Text))
                    {
                        ShowError("Please supply a Breeze url");
                        return false;
                    }

                    if (string.IsNullOrEmpty(textBoxUsername.Text))
                    {
                        ShowError("Please supply a username");
                        return false;
                    }

                    if (string.IsNullOrEmpty(textBoxPassword.Text))
                    {
                        ShowError("Please supply a password");
                        return false;
                    }
                }
                else
                {
                    // Server-only layout: the error label and panel height match those set by
                    // LoadDefaultServer.
                    if (string.IsNullOrEmpty(textBoxServer.Text))
                    {
                        labelLoginError.Location = new System.Drawing.Point(25, 140);
                        this.panel2.Height = 200;
                        ShowError("Please supply a Breeze url");
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Writes the server as typed and the username and password through EncryptSHA512, even
        /// when empty. The provider name comes from the first key segment of the selected item, and
        /// Save persists everything.
        /// </summary>
        private void SaveSettings()
        {
            AuthenticationSettings.Default.BreezeAuthServer = textBoxServer.Text;
            AuthenticationSettings.Default.BreezeAuthUser = EncryptionManager.EncryptSHA512(textBoxUsername.Text);
            AuthenticationSettings.Default.BreezeAuthPass = EncryptionManager.EncryptSHA512(textBoxPassword.Text);

            // With no items or no selection the saved provider name is blanked. With a selection
            // whose value is null or has no '|', the previously saved name is kept.
            if (this.comboBoxProviders.Items.Count > 0
                && !object.ReferenceEquals(this.comboBoxProviders.SelectedItem, null))
            {
                if (!object.ReferenceEquals(this.comboBoxProviders.SelectedValue, null))
                {
                    string key = this.comboBoxProviders.SelectedValue.ToString();

                    if (!string.IsNullOrEmpty(key)
                        && key.Contains("|"))
                    {
                        string[] providerSplit = key.Split('|');

                        if (providerSplit.Length > 0)
                        {
                            AuthenticationSettings.Default.BreezeTrustedProviderName =
                                EncryptionManager.EncryptSHA512(providerSplit[0]);
                        }
                    }
                }
            }
            else
            {
                // Clearing this makes later calls to Validate and LoadTrustedDefaults treat the
                // panel as non-trusted.
                AuthenticationSettings.Default.BreezeTrustedProviderName = string.Empty;
            }

            // Without Save the assignments above live only for the current session.
            AuthenticationSettings.Default.Save();
        }
        #endregion

        /// <summary>
        /// A new provider invalidates the typed password, so it is cleared. The debug fields are
        /// refilled from the key and the credential rows are shown or hidden for the new type.
        /// </summary>
        private void comboBoxProviders_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.textBoxPassword.Text = string.Empty;

            if (!object.ReferenceEquals(this.comboBoxProviders.SelectedItem, null))
            {
                KeyValuePair<string, string> providerObj = (KeyValuePair<string, string>)this.comboBoxProviders.SelectedItem;
                string[] providerData = providerObj.Key.Split('|');

                // Segments 1 and 2 are the token URL and relying party placed in the key by
                // LoadTrustedProviders; a key with fewer than three segments would throw here.
                this.textBoxSeviceTokenUrl.Text = providerData[1];
                this.textBoxRelyingParty.Text = providerData[2];

                HideCredentialTextbox();
            }
        }

        /// <summary>
        /// Toggles the debug rows. "-" collapses them to the provider or single-provider layout.
        /// "+" expands them only when Ctrl is held and providers are loaded, so a plain click on
        /// the hidden "+" does nothing.
        /// </summary>
        private void lblShowDebugTrusted_Click(object sender, EventArgs e)
        {
            if (lblShowDebugTrusted.Text == "-")
            {
                if (this.comboBoxProviders.Items.Count > 1)
                {
                    ShowTrustedProviderControls();
                }
                else
                {
                    PositionControlsForFba();
                }
            }
            else
            {
                if ((ModifierKeys & Keys.Control) == Keys.Control
                    && this.comboBoxProviders.Items.Count > 0)
                {
                    ShowDebugTrustedControls();
                }
            }
        }

        /// <summary>
        /// Adjusts the layout to the selected provider's type. With no selection nothing changes. A
        /// non-"forms" type hides both credential rows and moves the button up, while "forms" shows
        /// them.
        /// </summary>
        private void HideCredentialTextbox()
        {
            string providerType = GetProviderType();

            if (!string.IsNullOrEmpty(providerType))
            {
                if (providerType != "forms")
                {
                    // With at most one provider the button moves right under the server box (100).
                    // With more it goes under the provider row (170), with the panel at 195 or
                    // 265.
                    if (this.comboBoxProviders.Items.Count <= 1)
                    {
                        this.textBoxUsername.Visible = false;
                        this.lblUserName.Visible = false;
                        this.textBoxPassword.Visible = false;
                        this.lblPassword.Visible = false;
                        this.buttonSignIn.Location = new Point(25, 100);
                        this.labelLoginError.Location = new Point(25, 140);
                        this.panel2.Height = 195;
                    }
                    else
                    {
                        this.textBoxUsername.Visible = false;
                        this.lblUserName.Visible = false;
                        this.textBoxPassword.Visible = false;
                        this.lblPassword.Visible = false;
                        this.buttonSignIn.Location = new Point(25, 170);
                        this.labelLoginError.Location = new Point(25, 210);
                        this.panel2.Height = 265;
                    }

                }
                else
                {
                    // Uses the same positions as the multi-provider layout in
                    // ShowTrustedProviderControls (button at 300, error at 355, panel at 410), or
                    // with one provider those of PositionControlsForFba.
                    this.textBoxUsername.Visible = true;
                    this.lblUserName.Visible = true;
                    this.textBoxPassword.Visible = true;
                    this.lblPassword.Visible = true;
                    this.buttonSignIn.Location = new Point(25, this.comboBoxProviders.Items.Count > 1 ? 300 : 235);
                    this.labelLoginError.Location = new Point(25, this.comboBoxProviders.Items.Count > 1 ? 355 : 279);
                    this.panel2.Height = this.comboBoxProviders.Items.Count > 1 ? 410 : 345;
                }
            }
        }

        /// <summary>
        /// Lower-cases the first key segment so "Forms" and "forms" compare equal; returns an empty
        /// string when nothing is selected.
        /// </summary>
        private string GetProviderType()
        {
            if (!object.ReferenceEquals(this.comboBoxProviders.SelectedItem, null))
            {
                KeyValuePair<string, string> providerObj = (KeyValuePair<string, string>)this.comboBoxProviders.SelectedItem;
                string[] providerData = providerObj.Key.Split('|');

                string providerType = providerData[0].ToLower();

                return providerType;
            }

            return string.Empty;
        }
    }
}

/*
 * Runs a WinForms sign-in panel that collects a server URL, a username and password and,
 * optionally, a trusted provider, saves them in AuthenticationSettings and raises Login once the
 * input passes Validate. The username, password and provider name pass through
 * EncryptionManager.EncryptSHA512 on the way into settings and DecryptSHA512 on the way out; the
 * server URL is stored as typed. Callers fill the form with LoadDefaults, LoadDefaultServer or
 * LoadTrustedProviders and report the outcome through LoginSuccess or LoginFail. The "+" or "-"
 * text of lblShowDebugTrusted, the combo's item count and its current selection together pick
 * which fixed pixel layout is applied. SignIn validates, shows the spinner, saves settings and
 * then raises Login, in that order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Lormevik.Breeze.Encrypt;
using Lormevik.BreezePanel.Powerpoint2007;

namespace Lormevik.BreezePanel.Powerpoint2013
{
    public partial class LoginControl : UserControl
    {
        public LoginControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Trimmed, so leading or trailing spaces typed around the URL do not reach the caller, but
        /// SaveSettings stores the untrimmed box text.
        /// </summary>
        public string ServerUrl
        {
            get
            {
                return this.textBoxServer.Text.Trim();
            }
        }

        public string Username
        {
            get
            {
                return this.textBoxUsername.Text.Trim();
            }
        }

        /// <summary>
        /// Not trimmed, so spaces are kept as part of the password.
        /// </summary>
        public string Password
        {
            get
            {
                return this.textBoxPassword.Text;
            }
        }

        /// <summary>
        /// Combo keys have the form "segment0|segment1|segment2", as built by LoadTrustedProviders,
        /// and this returns segment0. That is the same segment GetProviderType lowercases. It
        /// returns an empty string when nothing is selected or the key has no "|".
        /// </summary>
        public string TrustedProviderName
        {
            get
            {
                if (this.comboBoxProviders.SelectedValue != null)
                {
                    string value = this.comboBoxProviders.SelectedValue.ToString();
                    if (!string.IsNullOrEmpty(value) && value.Contains("|"))
                    {
                        string[] splitvalues = value.Split('|');
                        if (splitvalues.Length > 0)
                        {
                            return splitvalues[0];
                        }
                    }
                }

                return string.Empty;
            }
        }

        public string ServiceTokenUrl
        {
            get
            {
                return this.textBoxSeviceTokenUrl.Text;
            }
        }

        public string RelyingParty
        {
            get
            {
                return this.textBoxRelyingParty.Text;
            }
        }

        /// <summary>
        /// Raised through OnLogin only after SignIn has validated the form and saved settings.
        /// </summary>
        public event LoginEventHandler Login;

        /// <summary>
        /// Invoke runs the Login handlers on the thread that owns this control and blocks until
        /// they return, so the call is valid from a worker thread as well.
        /// </summary>
        public void OnLogin()
        {
            this.Invoke(new MethodInvoker(() =>
            {
                this.Login();
            }));
        }

        /// <summary>
        /// Restores the full credentials layout (button at y 235, panel at height 345), then fills
        /// all three boxes from settings. It returns true only when the server, username and
        /// password are all non-empty, which tells the caller an automatic sign-in has something to
        /// send.
        /// </summary>
        public bool LoadDefaults()
        {
            this.buttonSignIn.Location = new Point(25, 235);
            this.labelLoginError.Location = new Point(25, 279);
            this.panel2.Height = 345;
            this.textBoxUsername.Visible = true;
            this.lblUserName.Visible = true;
            this.textBoxPassword.Visible = true;
            this.lblPassword.Visible = true;
            // The server URL is stored as plain text, so only the user and password go through
            // DecryptSHA512.
            string serverUrl = AuthenticationSettings.Default.BreezeAuthServer;
            this.textBoxServer.Text = serverUrl;
            string authUser = EncryptionManager.DecryptSHA512(AuthenticationSettings.Default.BreezeAuthUser);
            this.textBoxUsername.Text = authUser;
            string authPassword = EncryptionManager.DecryptSHA512(AuthenticationSettings.Default.BreezeAuthPass);
            this.textBoxPassword.Text = authPassword;

            if (!string.IsNullOrEmpty(this.textBoxServer.Text) &&
                !string.IsNullOrEmpty(this.textBoxUsername.Text) &&
                !string.IsNullOrEmpty(this.textBoxPassword.Text))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Switches to the compact server-only layout: the credential rows are hidden, the button
        /// moves up to y 95 and the panel shrinks to 200. It returns true when a saved server URL
        /// exists.
        /// </summary>
        public bool LoadDefaultServer()
        {
            string serverUrl = AuthenticationSettings.Default.BreezeAuthServer;
            this.textBoxServer.Text = serverUrl;
            this.buttonSignIn.Location = new Point(25, 95);
            this.labelLoginError.Location = new Point(25, 140);
            this.textBoxUsername.Visible = false;
            this.textBoxPassword.Visible = false;
            this.lblUserName.Visible = false;
            this.lblPassword.Visible = false;
            this.panel2.Height = 200;

            if (!string.IsNullOrEmpty(this.textBoxServer.Text))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reloads saved credentials and selects the combo entry whose first key segment equals the
        /// decrypted saved provider name. It returns true only if such an entry exists and the
        /// server, username and password are all non-empty. With no saved name or no matching entry
        /// it returns false, and the boxes keep the values loaded here.
        /// </summary>
        public bool LoadTrustedDefaults()
        {
            string serverUrl = AuthenticationSettings.Default.BreezeAuthServer;
            this.textBoxServer.Text = serverUrl;
            string authUser = EncryptionManager.DecryptSHA512(AuthenticationSettings.Default.BreezeAuthUser);
            this.textBoxUsername.Text = authUser;
            string authPassword = EncryptionManager.DecryptSHA512(AuthenticationSettings.Default.BreezeAuthPass);
            this.textBoxPassword.Text = authPassword;
            string trustedProviderName = EncryptionManager.DecryptSHA512(AuthenticationSettings.Default.BreezeTrustedProviderName);

            if (!string.IsNullOrEmpty(trustedProviderName))
            {
                // Items can be cast to KeyValuePair<string, string> because LoadTrustedProviders
                // binds the combo to a Dictionary<string, string>.
                foreach (KeyValuePair<string, string> kvp in this.comboBoxProviders.Items)
                {
                    if (!string.IsNullOrEmpty(kvp.Key) && kvp.Key.Contains("|"))
                    {
                        string[] value = kvp.Key.Split('|');
                        if (value.Length > 0)
                        {
                            if (value[0] == trustedProviderName)
                            {
                                this.comboBoxProviders.SelectedItem = kvp;
                                if (!string.IsNullOrEmpty(this.textBoxServer.Text) &&
                                    !string.IsNullOrEmpty(this.textBoxUsername.Text) &&
                                    !string.IsNullOrEmpty(this.textBoxPassword.Text))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Needs both loaded providers and a visible combo. A single provider leaves the combo
        /// hidden (see ShowTrustedProviderControls), so that case reports false.
        /// </summary>
        public bool IsInTrustedMode()
        {
            if (this.comboBoxProviders.Items.Count > 0 && this.comboBoxProviders.Visible)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The exact text "You have logged out" is the only message that resets the form. Every
        /// other message just shows the error.
        /// </summary>
        public void LoginFail(string message)
        {
            // Clears the NTLM flag, hides every row except the server URL, puts the debug toggle
            // back to "+", shrinks the panel to 200, shows the message and then runs LogOut.
            if (message == "You have logged out")
            {
                AuthenticationSettings.Default.BreezeAuthIsNtlm = string.Empty;
                this.buttonSignIn.Location = new Point(25, 95);
                this.labelLoginError.Location = new Point(25, 140);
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
                this.lblShowDebugTrusted.Text = "+";
                this.lblShowDebugTrusted.ForeColor = Color.FromArgb(229, 229, 229);
                this.panel2.Height = 200;
                this.ShowError(message);
                // LogOut clears the providers and the password, then saves, so the next Validate
                // no longer takes the trusted branch unless a saved provider name is still
                // present.
                this.LogOut();
            }
            else
            {
                this.ShowError(message);
            }
        }

        /// <summary>
        /// Brings back the username and password rows with the spinner off, using the default
        /// non-provider layout: button at y 235, panel at 345.
        /// </summary>
        public void ShowValidationControls()
        {
            this.pictureBoxSpinner.Visible = false;
            this.textBoxUsername.Visible = true;
            this.lblUserName.Visible = true;
            this.textBoxPassword.Visible = true;
            this.lblPassword.Visible = true;
            this.buttonSignIn.Location = new Point(25, 235);
            this.panel2.Height = 345;
        }

        /// <summary>
        /// Restores the designer's default positions: rows 65 px apart with the label at y and its
        /// box at y + 20 (95/115 and 160/180), the button at 235 and the error at 279. The debug
        /// rows are hidden and the toggle goes back to "+".
        /// </summary>
        public void PositionControlsForFba()
        {
            this.lblShowDebugTrusted.Text = "+";
            this.lblShowDebugTrusted.ForeColor = Color.FromArgb(229, 229, 229);
            this.lblServiceTokenUrl.Visible = false;
            this.textBoxSeviceTokenUrl.Visible = false;
            this.lblRelyingParty.Visible = false;
            this.textBoxRelyingParty.Visible = false;
            this.lblUserName.Location = new Point(22, 95);
            this.textBoxUsername.Location = new Point(25, 115);
            this.lblPassword.Location = new Point(22, 160);
            this.textBoxPassword.Location = new Point(25, 180);
            this.buttonSignIn.Location = new Point(25, 235);
            this.labelLoginError.Location = new Point(25, 279);
            this.panel2.Height = 345;
        }

        /// <summary>
        /// Hides the debug rows and shows the credential rows, then chooses a layout from the
        /// provider count. HideCredentialTextbox runs last, so a non-"forms" provider can hide the
        /// credential rows again.
        /// </summary>
        public void ShowTrustedProviderControls()
        {
            this.lblShowDebugTrusted.Text = "+";
            this.lblShowDebugTrusted.ForeColor = Color.FromArgb(229, 229, 229);
            this.lblRelyingParty.Visible = false;
            this.lblServiceTokenUrl.Visible = false;
            this.textBoxRelyingParty.Visible = false;
            this.textBoxSeviceTokenUrl.Visible = false;
            this.textBoxUsername.Visible = true;
            this.lblUserName.Visible = true;
            this.textBoxPassword.Visible = true;
            this.lblPassword.Visible = true;

            // The provider row is inserted at 95/115, so every row below moves down 65 px. For
            // example, the username goes from 95/115 to 160/180, the button from 235 to 300 and
            // the panel from 345 to 410. With one provider the combo stays hidden and the plain
            // layout is used.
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
                this.PositionControlsForFba();
            }

            // Must come after the positioning above, because it may move the button and resize the
            // panel a second time for the selected provider type.
            this.HideCredentialTextbox();
        }

        /// <summary>
        /// Inserts the service token URL and relying party rows above the credentials and switches
        /// the toggle to "-" in the panel's text color. Its "-" text is what Validate and
        /// lblShowDebugTrusted_Click test to keep this layout.
        /// </summary>
        public void ShowDebugTrustedControls()
        {
            this.lblRelyingParty.Visible = true;
            this.lblServiceTokenUrl.Visible = true;
            this.textBoxRelyingParty.Visible = true;
            this.textBoxSeviceTokenUrl.Visible = true;
            this.lblShowDebugTrusted.ForeColor = Color.FromArgb(102, 102, 102);
            this.lblShowDebugTrusted.Text = "-";
            this.lblURL.Location = new Point(22, 30);
            this.textBoxServer.Location = new Point(25, 50);

            // With several providers the two debug rows start at 160, below the combo, and the
            // panel grows to 570. Otherwise the combo is hidden, they start at 95 and the panel is
            // 505. In both cases the button sits 55 px above the error label.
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
        /// The decrypted string is a ";"-separated list of entries, each made of "|"-separated
        /// fields.
        /// </summary>
        public void LoadTrustedProviders(string providers)
        {
            providers = EncryptionManager.DecryptSHA512(providers);
            this.pictureBoxSpinner.Visible = false;
            // An empty decrypted string still splits into one empty element. The IsNullOrEmpty
            // test skips it, leaving the dictionary empty.
            string[] splitProviders = providers.Split(';');
            Dictionary<string, string> combovalues = new Dictionary<string, string>();
            if (splitProviders.Length > 0)
            {
                foreach (string provider in splitProviders)
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(provider) && provider.Contains("|"))
                        {
                            string[] providerValue = provider.Split('|');
                            // An entry "A|Label|B|C" becomes the key "A|B|C" with the display text
                            // "Label". Fields 2 and 3 later fill the service token URL and relying
                            // party boxes. Extra fields past index 3 are dropped.
                            combovalues.Add(providerValue[0] + "|" + providerValue[2] + "|" + providerValue[3], providerValue[1]);
                        }
                    }
                    catch (Exception)
                    {
                        // Entries with fewer than four fields throw IndexOutOfRangeException, and
                        // a repeated key makes Dictionary.Add throw. Either way the entry is
                        // skipped, so for duplicates the first one wins.
                        continue;
                    }
                }
            }

            // When no entry survives parsing, the combo is left as it was. LoadTrustedDefaults and
            // a possible sign-in still run below.
            if (combovalues.Count > 0)
            {
                this.comboBoxProviders.DisplayMember = "Value";
                this.comboBoxProviders.ValueMember = "Key";
                // DisplayMember and ValueMember are set before DataSource, so the first binding
                // already shows the label and uses the key as SelectedValue.
                this.comboBoxProviders.DataSource = new BindingSource(combovalues, null);

                string trustedProviderName = AuthenticationSettings.Default.BreezeTrustedProviderName;
                if (!string.IsNullOrEmpty(trustedProviderName))
                {
                    trustedProviderName = EncryptionManager.DecryptSHA512(trustedProviderName);
                    if (!string.IsNullOrEmpty(trustedProviderName))
                    {
                        // No break after a match, so if several keys share the same first segment,
                        // the last one stays selected.
                        foreach (KeyValuePair<string, string> kvp in this.comboBoxProviders.Items)
                        {
                            if (!string.IsNullOrEmpty(kvp.Key) && kvp.Key.Contains("|"))
                            {
                                string[] value = kvp.Key.Split('|');
                                if (value.Length > 0)
                                {
                                    if (value[0] == trustedProviderName)
                                    {
                                        this.comboBoxProviders.SelectedItem = kvp;
                                    }
                                }
                            }
                        }
                    }
                }

                // The credentials are cleared here, but LoadTrustedDefaults right below reloads
                // the saved username and password.
                this.textBoxUsername.Text = string.Empty;
                this.textBoxPassword.Text = string.Empty;
                this.ShowTrustedProviderControls();
            }

            // Signs in without user action only when a saved provider matches and all three fields
            // are filled.
            if (this.LoadTrustedDefaults())
            {
                this.SignIn();
            }
        }

        /// <summary>
        /// Sets the busy state: clears any earlier error and shows the spinner. WorkDone and
        /// ShowError each turn the spinner off again.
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
        /// The error label stays where the current layout put it. Only its text and visibility
        /// change.
        /// </summary>
        private void ShowError(string message)
        {
            this.labelLoginError.Text = message;
            this.labelLoginError.Visible = true;
            this.pictureBoxSpinner.Visible = false;
        }

        /// <summary>
        /// Keeps the server URL and the saved username but empties the password, then saves. This
        /// overwrites the stored password and clears the stored provider name.
        /// </summary>
        public void LogOut()
        {
            this.textBoxServer.Text = AuthenticationSettings.Default.BreezeAuthServer;
            this.textBoxUsername.Text = EncryptionManager.DecryptSHA512(AuthenticationSettings.Default.BreezeAuthUser);
            this.textBoxPassword.Text = string.Empty;
            // The data source has to be detached first, because WinForms refuses to clear Items on
            // a data-bound ComboBox.
            this.comboBoxProviders.DataSource = null;
            this.comboBoxProviders.Items.Clear();
            this.SaveSettings();
        }

        public void LoginSuccess()
        {
            this.WorkDone();
        }

        public void SaveFbaSettings()
        {
            this.SaveSettings();
        }

        private void buttonSignIn_Click(object sender, EventArgs e)
        {
            this.SignIn();
        }

        /// <summary>
        /// Settings are saved before Login is raised, so handlers read the values just entered from
        /// AuthenticationSettings.
        /// </summary>
        private void SignIn()
        {
            if (this.Validate())
            {
                this.DoWork();
                this.SaveSettings();
                this.OnLogin();
            }
        }

        /// <summary>
        /// Uses one of three checks. The trusted branch applies when a saved provider name decrypts
        /// to non-empty or a provider is selected. The forms branch applies when BreezeAuthIsNtlm
        /// is "false" (compared case-insensitively). Otherwise only the server URL is required.
        /// Each check stops at the first empty field and shows its message.
        /// </summary>
        private bool Validate()
        {
            // A saved provider name is enough to enter this branch even after the combo has been
            // cleared.
            if (!string.IsNullOrEmpty(EncryptionManager.DecryptSHA512(AuthenticationSettings.Default.BreezeTrustedProviderName)) || (this.comboBoxProviders.Items.Count > 0 && this.comboBoxProviders.SelectedItem != null))
            {
                string providerType = this.GetProviderType();

                // Reapplies the current layout first, debug or normal, so the error label is
                // placed for the rows on screen before any message shows.
                if (this.lblShowDebugTrusted.Text == "-")
                {
                    this.ShowDebugTrustedControls();
                }
                else
                {
                    this.ShowTrustedProviderControls();
                }

                if (string.IsNullOrEmpty(this.textBoxServer.Text))
                {
                    this.ShowError("Please supply a Breeze url");
                    return false;
                }

                // Only the "forms" type requires a username and password. Other types, and an
                // empty type when nothing is selected, pass with just the server URL.
                if (!string.IsNullOrEmpty(providerType))
                {
                    if (providerType == "forms")
                    {
                        if (string.IsNullOrEmpty(this.textBoxUsername.Text))
                        {
                            this.ShowError("Please supply a username");
                            return false;
                        }

                        if (string.IsNullOrEmpty(this.textBoxPassword.Text))
                        {
                            this.ShowError("Please supply a password");
                            return false;
                        }
                    }
                }
            }
            else if (AuthenticationSettings.Default.BreezeAuthIsNtlm.ToLower() == "false")
            {
                // Moves the error label below the button at 235 for the full credentials layout.
                this.labelLoginError.Location = new Point(25, 290);
                if (string.IsNullOrEmpty(this.textBoxServer.Text))
                {
                        this.ShowError("Please supply a Breeze url");
                        return false;
                }

                if (string.IsNullOrEmpty(this.textBoxUsername.Text))
                {
                    this.ShowError("Please supply a username");
                    return false;
                }

                if (string.IsNullOrEmpty(this.textBoxPassword.Text))
                {
                    this.ShowError("Please supply a password");
                    return false;
                }
            }
            else
            {
                // Server-only case: the panel goes back to the compact 200 px layout, matching
                // LoadDefaultServer, before the message shows.
                if (string.IsNullOrEmpty(this.textBoxServer.Text))
                {
                    this.labelLoginError.Location = new Point(25, 140);
                    this.panel2.Height = 200;
                    this.ShowError("Please supply a Breeze url");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Writes every field into AuthenticationSettings and persists them with Save. The provider
        /// name is the first key segment of the selected combo item. With no items or no selection
        /// the stored name is set to an empty string.
        /// </summary>
        private void SaveSettings()
        {
            AuthenticationSettings.Default.BreezeAuthServer = this.textBoxServer.Text;
            AuthenticationSettings.Default.BreezeAuthUser = EncryptionManager.EncryptSHA512(this.textBoxUsername.Text);
            AuthenticationSettings.Default.BreezeAuthPass = EncryptionManager.EncryptSHA512(this.textBoxPassword.Text);
            // A selected item whose key has no "|" leaves the stored provider name unchanged
            // instead of clearing it.
            if (this.comboBoxProviders.Items.Count > 0 && this.comboBoxProviders.SelectedItem != null)
            {
                if (this.comboBoxProviders.SelectedValue != null)
                {
                    string value = this.comboBoxProviders.SelectedValue.ToString();
                    if (!string.IsNullOrEmpty(value) && value.Contains("|"))
                    {
                        string[] splitvalues = value.Split('|');
                        if (splitvalues.Length > 0)
                        {
                            AuthenticationSettings.Default.BreezeTrustedProviderName = EncryptionManager.EncryptSHA512(splitvalues[0]);
                        }
                    }
                }
            }
            else
            {
                AuthenticationSettings.Default.BreezeTrustedProviderName = string.Empty;
            }

            AuthenticationSettings.Default.Save();
        }

        private void buttonSignIn_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                this.SignIn();
            }
        }

        private void textBoxServer_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                this.SignIn();
            }
        }

        private void textBoxUsername_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                this.SignIn();
            }
        }

        private void textBoxPassword_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                this.SignIn();
            }
        }

        /// <summary>
        /// Each provider change clears the password. Key segments 1 and 2 fill the debug boxes. For
        /// the key "A|B|C" the token URL becomes "B" and the relying party "C". The layout is then
        /// adjusted for the new type.
        /// </summary>
        private void comboBoxProviders_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.textBoxPassword.Text = string.Empty;
            if (this.comboBoxProviders.SelectedItem != null)
            {
                string[] values = ((KeyValuePair<string, string>)this.comboBoxProviders.SelectedItem).Key.Split('|');
                this.textBoxSeviceTokenUrl.Text = values[1];
                this.textBoxRelyingParty.Text = values[2];
                this.HideCredentialTextbox();
            }
        }

        /// <summary>
        /// A "-" click always collapses back to the normal layout. A "+" click opens the debug rows
        /// only with Ctrl held and at least one provider loaded. The "+" is drawn in 229,229,229,
        /// the same color as the panel, so it does not stand out.
        /// </summary>
        private void lblShowDebugTrusted_Click(object sender, EventArgs e)
        {
            if (this.lblShowDebugTrusted.Text == "-")
            {
                if (this.comboBoxProviders.Items.Count > 1)
                {
                    this.ShowTrustedProviderControls();
                }
                else
                {
                    this.PositionControlsForFba();
                }
            }
            else
            {
                if ((ModifierKeys & Keys.Control) == Keys.Control)
                {
                    if (this.comboBoxProviders.Items.Count > 0)
                    {
                        this.ShowDebugTrustedControls();
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when no provider is selected. Non-"forms" types hide the credential rows
        /// and pull the button up (to 170, or to 100 when the combo is hidden). "forms" shows them
        /// again at the matching full layout.
        /// </summary>
        private void HideCredentialTextbox()
        {
            string providerType = this.GetProviderType();

            if (!string.IsNullOrEmpty(providerType))
            {
                if (providerType != "forms")
                {
                    if (this.comboBoxProviders.Items.Count > 1)
                    {
                        this.textBoxUsername.Visible = false;
                        this.lblUserName.Visible = false;
                        this.textBoxPassword.Visible = false;
                        this.lblPassword.Visible = false;
                        this.buttonSignIn.Location = new Point(25, 170);
                        this.labelLoginError.Location = new Point(25, 210);
                        this.panel2.Height = 265;
                    }
                    else
                    {
                        this.textBoxUsername.Visible = false;
                        this.lblUserName.Visible = false;
                        this.textBoxPassword.Visible = false;
                        this.lblPassword.Visible = false;
                        this.buttonSignIn.Location = new Point(25, 100);
                        this.labelLoginError.Location = new Point(25, 140);
                        this.panel2.Height = 195;
                    }
                }
                else
                {
                    this.textBoxUsername.Visible = true;
                    this.lblUserName.Visible = true;
                    this.textBoxPassword.Visible = true;
                    this.lblPassword.Visible = true;
                    // With one provider the combo is hidden and the single-provider layout stays.
                    this.buttonSignIn.Location = new Point(25, this.comboBoxProviders.Items.Count > 1 ? 300 : 235);
                    this.labelLoginError.Location = new Point(25, this.comboBoxProviders.Items.Count > 1 ? 355 : 279);
                    this.panel2.Height = this.comboBoxProviders.Items.Count > 1 ? 410 : 345;
                }
            }
        }

        /// <summary>
        /// Returns the lowercased first key segment of the selected provider, or an empty string
        /// when nothing is selected. For the key "Forms|B|C" it returns "forms".
        /// </summary>
        private string GetProviderType()
        {
            if (this.comboBoxProviders.SelectedItem == null)
                return string.Empty;

            string[] values = ((KeyValuePair<string, string>)this.comboBoxProviders.SelectedItem).Key.Split('|');
            string providerType = values[0].ToLower();
            return providerType;
        }
    }
}

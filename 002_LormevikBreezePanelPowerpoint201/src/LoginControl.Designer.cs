namespace Lormevik.BreezePanel.Powerpoint2013
{
    partial class LoginControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            this.textBoxServer = new System.Windows.Forms.TextBox();
            this.textBoxUsername = new System.Windows.Forms.TextBox();
            this.textBoxPassword = new System.Windows.Forms.TextBox();
            this.buttonSignIn = new System.Windows.Forms.Button();
            this.labelLoginError = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.pictureBoxSpinner = new System.Windows.Forms.PictureBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.textBoxSeviceTokenUrl = new System.Windows.Forms.TextBox();
            this.textBoxRelyingParty = new System.Windows.Forms.TextBox();
            this.comboBoxProviders = new System.Windows.Forms.ComboBox();
            this.lblShowDebugTrusted = new System.Windows.Forms.Label();
            this.lblServiceTokenUrl = new System.Windows.Forms.Label();
            this.lblRelyingParty = new System.Windows.Forms.Label();
            this.lblProviders = new System.Windows.Forms.Label();
            this.lblPassword = new System.Windows.Forms.Label();
            this.lblUserName = new System.Windows.Forms.Label();
            this.lblURL = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSpinner)).BeginInit();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBoxServer
            // 
            this.textBoxServer.BackColor = System.Drawing.Color.White;
            this.textBoxServer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBoxServer.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxServer.Location = new System.Drawing.Point(25, 50);
            this.textBoxServer.MinimumSize = new System.Drawing.Size(250, 23);
            this.textBoxServer.Name = "textBoxServer";
            this.textBoxServer.Size = new System.Drawing.Size(250, 23);
            this.textBoxServer.TabIndex = 0;
            this.textBoxServer.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxServer_KeyDown);
            // 
            // textBoxUsername
            // 
            this.textBoxUsername.BackColor = System.Drawing.Color.White;
            this.textBoxUsername.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBoxUsername.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxUsername.Location = new System.Drawing.Point(25, 115);
            this.textBoxUsername.MinimumSize = new System.Drawing.Size(250, 23);
            this.textBoxUsername.Name = "textBoxUsername";
            this.textBoxUsername.Size = new System.Drawing.Size(250, 23);
            this.textBoxUsername.TabIndex = 4;
            this.textBoxUsername.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxUsername_KeyDown);
            // 
            // textBoxPassword
            // 
            this.textBoxPassword.BackColor = System.Drawing.Color.White;
            this.textBoxPassword.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBoxPassword.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxPassword.Location = new System.Drawing.Point(25, 180);
            this.textBoxPassword.MinimumSize = new System.Drawing.Size(250, 23);
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.PasswordChar = '*';
            this.textBoxPassword.Size = new System.Drawing.Size(250, 23);
            this.textBoxPassword.TabIndex = 5;
            this.textBoxPassword.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxPassword_KeyDown);
            // 
            // buttonSignIn
            // 
            this.buttonSignIn.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonSignIn.Image = global::Lormevik.BreezePanel.Powerpoint2013.Properties.Resources.SignIn;
            this.buttonSignIn.Location = new System.Drawing.Point(25, 235);
            this.buttonSignIn.Name = "buttonSignIn";
            this.buttonSignIn.Size = new System.Drawing.Size(112, 31);
            this.buttonSignIn.TabIndex = 6;
            this.buttonSignIn.UseVisualStyleBackColor = true;
            this.buttonSignIn.Click += new System.EventHandler(this.buttonSignIn_Click);
            this.buttonSignIn.KeyDown += new System.Windows.Forms.KeyEventHandler(this.buttonSignIn_KeyDown);
            // 
            // labelLoginError
            // 
            this.labelLoginError.BackColor = System.Drawing.Color.Transparent;
            this.labelLoginError.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelLoginError.ForeColor = System.Drawing.Color.Red;
            this.labelLoginError.Location = new System.Drawing.Point(25, 279);
            this.labelLoginError.Name = "labelLoginError";
            this.labelLoginError.Size = new System.Drawing.Size(250, 55);
            this.labelLoginError.TabIndex = 11;
            this.labelLoginError.Text = "Login was not successful. Please check your login credentials and try again";
            this.labelLoginError.Visible = false;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(231)))), ((int)(((byte)(234)))));
            this.panel1.BackgroundImage = global::Lormevik.BreezePanel.Powerpoint2013.Properties.Resources.Background_Updated;
            this.panel1.Controls.Add(this.pictureBoxSpinner);
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(306, 124);
            this.panel1.TabIndex = 12;
            // 
            // pictureBoxSpinner
            // 
            this.pictureBoxSpinner.BackColor = System.Drawing.Color.Transparent;
            this.pictureBoxSpinner.Image = global::Lormevik.BreezePanel.Powerpoint2013.Properties.Resources.loader;
            this.pictureBoxSpinner.Location = new System.Drawing.Point(272, 90);
            this.pictureBoxSpinner.Name = "pictureBoxSpinner";
            this.pictureBoxSpinner.Size = new System.Drawing.Size(19, 17);
            this.pictureBoxSpinner.TabIndex = 7;
            this.pictureBoxSpinner.TabStop = false;
            this.pictureBoxSpinner.Visible = false;
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(229)))));
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this.textBoxSeviceTokenUrl);
            this.panel2.Controls.Add(this.textBoxRelyingParty);
            this.panel2.Controls.Add(this.textBoxPassword);
            this.panel2.Controls.Add(this.textBoxUsername);
            this.panel2.Controls.Add(this.textBoxServer);
            this.panel2.Controls.Add(this.comboBoxProviders);
            this.panel2.Controls.Add(this.lblShowDebugTrusted);
            this.panel2.Controls.Add(this.lblServiceTokenUrl);
            this.panel2.Controls.Add(this.lblRelyingParty);
            this.panel2.Controls.Add(this.lblProviders);
            this.panel2.Controls.Add(this.lblPassword);
            this.panel2.Controls.Add(this.lblUserName);
            this.panel2.Controls.Add(this.lblURL);
            this.panel2.Controls.Add(this.buttonSignIn);
            this.panel2.Controls.Add(this.labelLoginError);
            this.panel2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(102)))), ((int)(((byte)(102)))), ((int)(((byte)(102)))));
            this.panel2.Location = new System.Drawing.Point(0, 124);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(306, 339);
            this.panel2.TabIndex = 13;
            // 
            // textBoxSeviceTokenUrl
            // 
            this.textBoxSeviceTokenUrl.BackColor = System.Drawing.Color.White;
            this.textBoxSeviceTokenUrl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBoxSeviceTokenUrl.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxSeviceTokenUrl.Location = new System.Drawing.Point(161, 240);
            this.textBoxSeviceTokenUrl.MinimumSize = new System.Drawing.Size(250, 23);
            this.textBoxSeviceTokenUrl.Name = "textBoxSeviceTokenUrl";
            this.textBoxSeviceTokenUrl.Size = new System.Drawing.Size(250, 23);
            this.textBoxSeviceTokenUrl.TabIndex = 2;
            this.textBoxSeviceTokenUrl.Visible = false;
            // 
            // textBoxRelyingParty
            // 
            this.textBoxRelyingParty.BackColor = System.Drawing.Color.White;
            this.textBoxRelyingParty.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBoxRelyingParty.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxRelyingParty.Location = new System.Drawing.Point(161, 151);
            this.textBoxRelyingParty.MinimumSize = new System.Drawing.Size(250, 23);
            this.textBoxRelyingParty.Name = "textBoxRelyingParty";
            this.textBoxRelyingParty.Size = new System.Drawing.Size(250, 23);
            this.textBoxRelyingParty.TabIndex = 3;
            this.textBoxRelyingParty.Visible = false;
            // 
            // comboBoxProviders
            // 
            this.comboBoxProviders.BackColor = System.Drawing.Color.White;
            this.comboBoxProviders.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.comboBoxProviders.FormattingEnabled = true;
            this.comboBoxProviders.Location = new System.Drawing.Point(25, 65);
            this.comboBoxProviders.Name = "comboBoxProviders";
            this.comboBoxProviders.Size = new System.Drawing.Size(250, 24);
            this.comboBoxProviders.TabIndex = 1;
            this.comboBoxProviders.Visible = false;
            this.comboBoxProviders.SelectedIndexChanged += new System.EventHandler(this.comboBoxProviders_SelectedIndexChanged);
            // 
            // lblShowDebugTrusted
            // 
            this.lblShowDebugTrusted.AutoSize = true;
            this.lblShowDebugTrusted.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblShowDebugTrusted.ForeColor = System.Drawing.Color.FromArgb(229, 229, 229);
            this.lblShowDebugTrusted.Location = new System.Drawing.Point(3, 90);
            this.lblShowDebugTrusted.Margin = new System.Windows.Forms.Padding(3);
            this.lblShowDebugTrusted.Name = "lblShowDebugTrusted";
            this.lblShowDebugTrusted.Size = new System.Drawing.Size(21, 22);
            this.lblShowDebugTrusted.TabIndex = 24;
            this.lblShowDebugTrusted.Text = "+";
            this.lblShowDebugTrusted.Click += new System.EventHandler(this.lblShowDebugTrusted_Click);
            // 
            // lblServiceTokenUrl
            // 
            this.lblServiceTokenUrl.AutoSize = true;
            this.lblServiceTokenUrl.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblServiceTokenUrl.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(102)))), ((int)(((byte)(102)))), ((int)(((byte)(102)))));
            this.lblServiceTokenUrl.Location = new System.Drawing.Point(190, 209);
            this.lblServiceTokenUrl.Margin = new System.Windows.Forms.Padding(3);
            this.lblServiceTokenUrl.Name = "lblServiceTokenUrl";
            this.lblServiceTokenUrl.Size = new System.Drawing.Size(100, 16);
            this.lblServiceTokenUrl.TabIndex = 22;
            this.lblServiceTokenUrl.Text = "ServiceTokenUrl";
            this.lblServiceTokenUrl.Visible = false;
            // 
            // lblRelyingParty
            // 
            this.lblRelyingParty.AutoSize = true;
            this.lblRelyingParty.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRelyingParty.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(102)))), ((int)(((byte)(102)))), ((int)(((byte)(102)))));
            this.lblRelyingParty.Location = new System.Drawing.Point(208, 95);
            this.lblRelyingParty.Margin = new System.Windows.Forms.Padding(3);
            this.lblRelyingParty.Name = "lblRelyingParty";
            this.lblRelyingParty.Size = new System.Drawing.Size(82, 16);
            this.lblRelyingParty.TabIndex = 20;
            this.lblRelyingParty.Text = "RelyingParty";
            this.lblRelyingParty.Visible = false;
            // 
            // lblProviders
            // 
            this.lblProviders.AutoSize = true;
            this.lblProviders.Font = new System.Drawing.Font("Arial", 9.75F);
            this.lblProviders.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(102)))), ((int)(((byte)(102)))), ((int)(((byte)(102)))));
            this.lblProviders.Location = new System.Drawing.Point(22, 2);
            this.lblProviders.Name = "lblProviders";
            this.lblProviders.Size = new System.Drawing.Size(101, 16);
            this.lblProviders.TabIndex = 18;
            this.lblProviders.Text = "Trusted Provider";
            this.lblProviders.Visible = false;
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPassword.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(102)))), ((int)(((byte)(102)))), ((int)(((byte)(102)))));
            this.lblPassword.Location = new System.Drawing.Point(22, 160);
            this.lblPassword.Margin = new System.Windows.Forms.Padding(3);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(65, 16);
            this.lblPassword.TabIndex = 15;
            this.lblPassword.Text = "Password";
            // 
            // lblUserName
            // 
            this.lblUserName.AutoSize = true;
            this.lblUserName.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblUserName.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(102)))), ((int)(((byte)(102)))), ((int)(((byte)(102)))));
            this.lblUserName.Location = new System.Drawing.Point(22, 95);
            this.lblUserName.Margin = new System.Windows.Forms.Padding(3);
            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Size = new System.Drawing.Size(67, 16);
            this.lblUserName.TabIndex = 14;
            this.lblUserName.Text = "Username";
            // 
            // lblURL
            // 
            this.lblURL.AutoSize = true;
            this.lblURL.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblURL.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(102)))), ((int)(((byte)(102)))), ((int)(((byte)(102)))));
            this.lblURL.Location = new System.Drawing.Point(22, 30);
            this.lblURL.Margin = new System.Windows.Forms.Padding(3);
            this.lblURL.Name = "lblURL";
            this.lblURL.Size = new System.Drawing.Size(78, 16);
            this.lblURL.TabIndex = 13;
            this.lblURL.Text = "Breeze URL";
            // 
            // LoginControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.DoubleBuffered = true;
            this.Name = "LoginControl";
            this.Size = new System.Drawing.Size(306, 463);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSpinner)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        public delegate void LoginEventHandler();

        private System.Windows.Forms.TextBox textBoxServer;
        private System.Windows.Forms.TextBox textBoxUsername;
        private System.Windows.Forms.TextBox textBoxPassword;
        private System.Windows.Forms.Button buttonSignIn;
        private System.Windows.Forms.Label labelLoginError;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.PictureBox pictureBoxSpinner;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label lblURL;
        private System.Windows.Forms.Label lblUserName;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.Label lblShowDebugTrusted;
        private System.Windows.Forms.TextBox textBoxSeviceTokenUrl;
        private System.Windows.Forms.Label lblServiceTokenUrl;
        private System.Windows.Forms.TextBox textBoxRelyingParty;
        private System.Windows.Forms.Label lblRelyingParty;
        private System.Windows.Forms.ComboBox comboBoxProviders;
        private System.Windows.Forms.Label lblProviders;

    }
}

#pragma warning disable 1591
using Lormevik.BreezePanel.Powerpoint2007;

namespace Lormevik.BreezePanel.Word2013 {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public partial class BreezePanelControl : System.Windows.Forms.UserControl
    {
        private System.ComponentModel.IContainer components;
        private WebControl webControl;
        private LoginControl loginControl;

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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.webControl = new WebControl();
            this.loginControl = new LoginControl();
            this.SuspendLayout();
            // 
            // webControl
            // 
            this.webControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webControl.Location = new System.Drawing.Point(0, 0);
            this.webControl.Name = "webControl";
            this.webControl.Size = new System.Drawing.Size(308, 463);
            this.webControl.TabIndex = 0;
            // 
            // loginControl
            // 
            this.loginControl.AutoScroll = true;
            this.loginControl.BackColor = System.Drawing.Color.White;
            this.loginControl.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.loginControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.loginControl.Location = new System.Drawing.Point(0, 0);
            this.loginControl.Name = "loginControl";
            this.loginControl.Size = new System.Drawing.Size(308, 463);
            this.loginControl.TabIndex = 1;
            // 
            // BreezePanelControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.loginControl);
            this.Controls.Add(this.webControl);
            this.Name = "BreezePanelControl";
            this.Size = new System.Drawing.Size(308, 463);
            this.ResumeLayout(false);

        }

        #endregion
    }
}

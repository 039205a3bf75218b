using Lormevik.BreezePanel.Powerpoint2007;
namespace Lormevik.BreezePanel.AddIn
{
    partial class BreezePanelControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.loginControl = new LoginControl();
            this.webControl = new WebControl();
            this.SuspendLayout();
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
            // webControl
            // 
            this.webControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webControl.Location = new System.Drawing.Point(0, 0);
            this.webControl.Name = "webControl";
            this.webControl.Size = new System.Drawing.Size(308, 463);
            this.webControl.TabIndex = 0;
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

        private WebControl webControl;
        private LoginControl loginControl;
    }
}

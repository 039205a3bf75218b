using Lormevik.BreezePanel.Shared;
using BetterWebBrowser = Lormevik.BreezePanel.Excel2010.BetterWebBrowser;

namespace Lormevik.BreezePanel.Excel2013
{
  partial class WebControl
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

    #region Component Designer generated code

    private void InitializeComponent()
    {
      this.BetterWebBrowserControl = new BetterWebBrowser();
      this.SuspendLayout();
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

    private BetterWebBrowser BetterWebBrowserControl;
  }
}

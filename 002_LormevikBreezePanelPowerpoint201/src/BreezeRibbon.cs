/*
 * Adds a large "Lormevik Breeze" button in its own group on PowerPoint's built-in Home tab. The
 * click handler calls ThisAddIn.OpenTaskPane.
 */
using Microsoft.Office.Tools.Ribbon;

namespace Lormevik.BreezePanel.Powerpoint2013
{
    /// <summary>
    /// The Breeze button on the Home tab, as in the other add-ins; a click opens the task pane afresh.
    /// </summary>
    public class BreezeRibbon : RibbonBase
    {
        internal RibbonTab tab1;
        internal RibbonGroup group1;
        internal RibbonButton btnBreeze;

        public BreezeRibbon()
            : base(Globals.Factory.GetRibbonFactory())
        {
            this.tab1 = this.Factory.CreateRibbonTab();
            this.group1 = this.Factory.CreateRibbonGroup();
            this.btnBreeze = this.Factory.CreateRibbonButton();
            // An Office control id with OfficeId "TabHome" places the group on the existing Home
            // tab instead of creating a custom tab.
            this.tab1.ControlId.ControlIdType = RibbonControlIdType.Office;
            this.tab1.ControlId.OfficeId = "TabHome";
            this.tab1.Groups.Add(this.group1);
            this.tab1.Label = "TabHome";
            this.tab1.Name = "tab1";
            this.group1.Items.Add(this.btnBreeze);
            this.group1.Name = "group1";
            this.btnBreeze.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnBreeze.Image = Properties.Resources.QPB_Icon_64x64px_B;
            this.btnBreeze.Label = "Lormevik Breeze";
            this.btnBreeze.Name = "btnBreeze";
            this.btnBreeze.ShowImage = true;
            this.btnBreeze.Click += new System.EventHandler<RibbonControlEventArgs>(this.btnBreeze_Click);
            this.Name = "BreezeRibbon";
            // Ties the ribbon to PowerPoint presentation windows.
            this.RibbonType = "Microsoft.PowerPoint.Presentation";
            this.Tabs.Add(this.tab1);
        }

        private void btnBreeze_Click(object sender, RibbonControlEventArgs e)
        {
            Globals.ThisAddIn.OpenTaskPane();
        }
    }
}

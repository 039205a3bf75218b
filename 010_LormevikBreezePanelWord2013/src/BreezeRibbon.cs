/*
 * Handles the ribbon button for the Breeze task pane. A hidden pane is simply shown, while a
 * visible one is reopened, after the user confirms losing allocation changes when SaveRequired is
 * set.
 */
using System;
using System.Windows.Forms;
using Microsoft.Office.Tools.Ribbon;

namespace Lormevik.BreezePanel.Word2013
{
  public partial class BreezeRibbon : OfficeRibbon
  {
    public BreezeRibbon()
    {
      InitializeComponent();
    }

    private void BreezeRibbon_Load(object sender, RibbonUIEventArgs e)
    {
    }

    private void btnBreeze_Click(object sender, RibbonControlEventArgs e)
    {
      try
      {
        if (Globals.ThisAddIn.TaskPaneIsHidden())
        {
          Globals.ThisAddIn.ShowTaskPane();
        }
        else
        {
          bool proceed = true;

          if (Globals.ThisAddIn.SaveRequired)
          {
            proceed = MessageBox.Show("If you continue without saving your allocation changes will be lost.", "Breeze Panel", MessageBoxButtons.OKCancel) == DialogResult.OK;
          }

          if (proceed)
          {
            // Unsaved allocation controls are deleted only after OK and before the pane reopens;
            // any exception is shown in a message box.
            if (Globals.ThisAddIn.SaveRequired)
            {
              Globals.ThisAddIn.DeleteUnsavedAllocationControls();
            }

            Globals.ThisAddIn.OpenTaskPane();
          }
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, "Breeze Panel");
      }
    }
  }
}

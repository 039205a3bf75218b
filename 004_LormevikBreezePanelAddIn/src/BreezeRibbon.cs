/*
 * Adds a large button to Word's Home tab that shows or reopens the add-in's task pane through
 * Globals.ThisAddIn, asking the user first when allocation changes are unsaved.
 */
using System;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Tools.Ribbon;
using Lormevik.BreezePanel.AddIn.Properties;

namespace Lormevik.BreezePanel.AddIn
{
    /// <summary>
    /// This class provides a Word Ribbon Menu for the Word Breeze App for Lormevik.
    /// </summary>
    public partial class BreezeRibbon
    {
        public BreezeRibbon()
        {
            InitializeComponent();
        }

        private void BreezeRibbon_Load(object sender, RibbonUIEventArgs e)
        {
        }

        /// <summary>
        /// A hidden pane is simply shown, and a visible pane is reopened. If a save is required,
        /// the user must press OK, which deletes the unsaved allocation controls before reopening;
        /// Cancel changes nothing. Any exception is shown in a message box.
        /// </summary>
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
                    var continueOpen = true;
                    if (Globals.ThisAddIn.SaveRequired)
                    {
                        continueOpen = MessageBox.Show("If you continue without saving your allocation changes will be lost.", "Breeze Panel",
                                                       MessageBoxButtons.OKCancel) == DialogResult.OK;
                    }
                    if (continueOpen)
                    {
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

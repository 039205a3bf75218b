/*
 * Handles the ribbon button that opens the Breeze task pane. A hidden pane is simply shown. A
 * visible pane is reopened, but when SaveRequired the user must first confirm with OK, and the
 * unsaved allocation ranges are then deleted. Any exception is reported in a message box.
 */
using System;
using Microsoft.Office.Tools.Ribbon;

namespace Lormevik.BreezePanel.Excel2013 {
    public partial class BreezeRibbon {
        private void BreezeRibbon_Load(object sender, RibbonUIEventArgs e) {
        }

        private void btnBreeze_Click(object sender , RibbonControlEventArgs e) {
            try {
                if (Globals.ThisAddIn.TaskPaneIsHidden()) {
                    Globals.ThisAddIn.ShowTaskPane();
                } else {
                    // Starts true so that, with nothing to save, the pane reopens without a
                    // prompt.
                    bool saveSucessfull = true;

                    if (Globals.ThisAddIn.SaveRequired) {
                        saveSucessfull = System.Windows.Forms.MessageBox.Show("If you continue without saving your allocation changes will be lost." ,
                                                                              "Breeze Panel" ,
                                                                              System.Windows.Forms.MessageBoxButtons.OKCancel) ==
                                         System.Windows.Forms.DialogResult.OK;
                    }

                    if (saveSucessfull) {
                        if (Globals.ThisAddIn.SaveRequired) {
                            Globals.ThisAddIn.DeleteUnsavedAllocationRanges();
                        }

                        Globals.ThisAddIn.OpenTaskPane();
                    }
                }
            } catch (Exception ex) {
                System.Windows.Forms.MessageBox.Show(ex.Message , "Breeze Panel");
            }
        }
    }
}

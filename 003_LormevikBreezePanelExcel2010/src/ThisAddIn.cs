/*
 * Connects Excel workbook events to a single side panel control and carries out the panel's
 * requests to place downloaded documents into the sheet. Every insert path writes the received
 * bytes to a file named by `_fileMgr`. From there the file is converted to text through a hidden
 * Word instance, embedded as an OLE shape, opened by the shell, or opened as a second workbook
 * shown side by side. The shared flags `SaveRequired` and `IsInsert` link these paths to the event
 * handlers: the first drives the prompts on save, close and activation, and the second suppresses
 * panel rebuilding while a shape is inserted. `UtilProtection` applies or removes workbook
 * protection and can set `SaveRequired`.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;
using Office = Microsoft.Office.Core;
using Microsoft.Office.Tools.Excel.Extensions;
using Lormevik.BreezePanel.Excel2010.Objects;
using Lormevik.BreezePanel.Excel2010.UtilExcel;
using Lormevik.BreezePanel.Shared;
using System.Security.Permissions;
namespace Lormevik.BreezePanel.Excel2010
{
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public partial class ThisAddIn
    {
        /// <summary>
        /// Replaced rather than reused: `ClearTaskPane` removes it and sets it to null, and
        /// `LoadBreezePanelControl` creates a fresh one.
        /// </summary>
        private Microsoft.Office.Tools.CustomTaskPane _breezeTaskPane;
        /// <summary>
        /// Replaced with a new instance on each `LoadBreezePanelControl` call, so handlers always
        /// talk to the newest panel.
        /// </summary>
        private BreezePanelControl _breezePanelControl;
        /// <summary>
        /// Supplies the file paths used by every insert method; each of them does nothing inside
        /// its try block when this is null.
        /// </summary>
        private UtilFileManager _fileMgr;
        /// <summary>
        /// Overwritten on every non-embedded workbook open, so it holds only the most recently
        /// opened workbook, although each one keeps its own Shutdown subscription.
        /// </summary>
        private Microsoft.Office.Tools.Excel.Workbook _vstoDoc;
        /// <summary>
        /// Set by the protection helpers. Cleared after a save and whenever `OpenTaskPane` rebuilds
        /// the panel. While true, closing prompts before changes are lost and activation asks the
        /// panel to confirm instead of rebuilding.
        /// </summary>
        public bool SaveRequired = false;
        /// <summary>
        /// True only while `InsertDocumentShapeObject` adds an OLE shape, so any activation it
        /// triggers does not rebuild the task pane.
        /// </summary>
        public bool IsInsert = false;
        private void Application_WorkbookBeforeClose(Excel.Workbook document, ref bool cancel)
        {
            // Acts only when all three conditions hold; other workbooks close without any prompt.
            if (_breezePanelControl != null && UtilContentType.IsBreezeDocument(document) && _breezePanelControl.IsActiveDocumentAssociated())
            {
                if (SaveRequired)
                {
                    DialogResult result = MessageBox.Show("If you continue without saving your allocation changes will be lost.",
                        "Breeze Panel", MessageBoxButtons.OKCancel);
                    if (result == DialogResult.Cancel)
                    {
                        // Setting the ref flag stops Excel from closing the workbook.
                        cancel = true;
                    }
                    else
                    {
                        // Choosing OK removes the allocation ranges the panel still lists as
                        // unsaved, before the workbook closes.
                        DeleteUnsavedAllocationRanges();
                    }
                }
            }
        }

        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            _fileMgr = new UtilFileManager();
            Application.WorkbookBeforeClose += new Excel.AppEvents_WorkbookBeforeCloseEventHandler(Application_WorkbookBeforeClose);
            Application.WorkbookBeforeSave += new Excel.AppEvents_WorkbookBeforeSaveEventHandler(Application_WorkbookBeforeSave);
            Application.WorkbookOpen += new Excel.AppEvents_WorkbookOpenEventHandler(Application_DocumentOpen);
            AddWorkbookActivateEventHandler();
        }

        public void AddWorkbookActivateEventHandler()
        {
            Application.WorkbookActivate += new Excel.AppEvents_WorkbookActivateEventHandler(Application_WorkbookActivate);
        }

        public void RemoveWorkbookActivateEventHandler()
        {
            Application.WorkbookActivate -= new Excel.AppEvents_WorkbookActivateEventHandler(Application_WorkbookActivate);
        }

        private void ThisAddIn_Shutdown(object sender, EventArgs e)
        {
            if (_fileMgr != null)
            {
                _fileMgr.Cleanup();
            }
        }

        /// <summary>
        /// Raised when a tracked workbook shuts down. If another workbook remains active, the pane
        /// stays available: a visible pane is rebuilt for the new active workbook and a hidden one
        /// is shown. With no workbook left, the pane is removed. Every exception is swallowed
        /// because the pane or workbook may already be gone.
        /// </summary>
        private void _vstoDoc_Shutdown(object sender, EventArgs e)
        {
            try
            {
                // if previous workbook still open then leave the panel visible
                if (Globals.ThisAddIn.Application.ActiveWorkbook != null)
                {
                    if (_breezeTaskPane.Visible)
                    {
                        Globals.ThisAddIn.OpenTaskPane();
                    }
                    else
                    {
                        _breezeTaskPane.Visible = true;
                    }
                }
                else
                {
                    ClearTaskPane();
                }
            }
            catch (Exception) {  }
        }

        private void Application_WorkbookBeforeSave(Excel.Workbook document, bool saveAsUi, ref bool cancel)
        {
            if ((_breezePanelControl != null) && UtilContentType.IsBreezeDocument(document) && _breezePanelControl.IsActiveDocumentAssociated())
            {
                if (SaveRequired)
                {
                    // The panel saves its state first; the flag is then cleared so later saves
                    // skip this step until something sets it again.
                    _breezePanelControl.DocumentSave();
                    SaveRequired = false;
                }
            }
        }

        private void Application_DocumentOpen(Excel.Workbook document)
        {
            try
            {
                // Embedded workbooks get no VSTO wrapper and no Shutdown subscription; only
                // stand-alone workbooks drive the pane handling in `_vstoDoc_Shutdown`.
                if (!UtilDocument.IsEmbeddedDocument(document))
                {
                    _vstoDoc = document.GetVstoObject();
                    _vstoDoc.Shutdown += new EventHandler(_vstoDoc_Shutdown);
                }
            }
            catch(Exception) {  }

            // only when it is the first workbook opened in Excel
            if (_breezePanelControl != null && UtilContentType.IsBreezeDocument(document) && Globals.ThisAddIn.Application.Workbooks.Count == 1)
            {
                // With a count of 1, only a Breeze document opened into an otherwise empty Excel
                // notifies the panel; later opens do not.
                _breezePanelControl.DocumentOpen(document.FullName);
            }
        }

        private void Application_WorkbookActivate(Excel.Workbook document)
        {
            try
            {
                // confim breeze document first if it is open
                if ((_breezePanelControl != null) && (_breezeTaskPane != null) && _breezeTaskPane.Visible)
                {
                    // Skipped while a shape is being inserted, because that insert can activate a
                    // workbook and rebuilding the pane here would replace the panel mid-insert.
                    if (!IsInsert)
                    {
                        if (SaveRequired)
                        {
                            // With pending changes the panel decides what happens; without them
                            // the pane is rebuilt, which also resets `SaveRequired`.
                            _breezePanelControl.ConfirmWorkbookActivate();
                        }
                        else
                        {
                            Globals.ThisAddIn.OpenTaskPane();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Breeze Panel");
            }
        }

        private void ClearTaskPane()
        {
            try
            {
                if (_breezeTaskPane != null)
                {
                    // Removal can fail with a COM or disposed-object error when Excel has already
                    // torn the pane down; both errors are ignored and the field then keeps its old
                    // value.
                    Globals.ThisAddIn.CustomTaskPanes.Remove(_breezeTaskPane);
                    _breezeTaskPane = null;
                }
            }
            catch (System.Runtime.InteropServices.COMException) { }
            catch (System.ObjectDisposedException) { }
        }

        /// <summary>
        /// The order matters: the old pane is removed before a new control is added, so only one
        /// Breeze pane exists. Building the panel fresh discards pending state, so `SaveRequired`
        /// is reset to match.
        /// </summary>
        public void OpenTaskPane()
        {
            ClearTaskPane();
            LoadBreezePanelControl();
            Globals.ThisAddIn.SaveRequired = false;
            _breezeTaskPane.Width = 329;
            _breezeTaskPane.Visible = true;
        }

        public void LoadBreezePanelControl()
        {
            _breezePanelControl = new BreezePanelControl();
            _breezePanelControl.Width = 329;
            _breezeTaskPane = Globals.ThisAddIn.CustomTaskPanes.Add(_breezePanelControl, "Breeze Panel");
        }
        /// <summary>
        /// The control and the pane are kept at the same width so the control fills the pane.
        /// </summary>
        public void AdjustTaskPaneWidth(int width)
        {
            _breezePanelControl.Width = width;
            _breezeTaskPane.Width = width;
        }
        public void InsertDocumentShapeObject(string documentUrl, bool linkToFile)
        {
            try
            {
                Excel._Worksheet activeSheet = (Excel._Worksheet)Globals.ThisAddIn.Application.ActiveWorkbook.ActiveSheet;
                // Set before `AddOLEObject`, which can activate windows, and reset in finally so a
                // failed insert does not leave activation handling off.
                IsInsert = true;
                Excel.Shapes excelShapes = activeSheet.Shapes;
                // Only the file name, the link flag and DisplayAsIcon = false are passed; the
                // other arguments use `missing`, which is `Type.Missing`. Any failure is
                // swallowed.
                excelShapes.AddOLEObject(missing, documentUrl, linkToFile, false, missing, missing, missing, missing, missing, missing, missing);
            }
            catch (Exception) { }
            finally { IsInsert = false; }
        }

        /// <summary>
        /// Converts the received document to plain text with Word and writes that text into every
        /// cell of the current selection: assigning `Value2` on a multi-cell range gives each cell
        /// the same value. If Word produces no text file, the cells keep their content and the
        /// column is still auto-fitted.
        /// </summary>
        public void InsertMergedDocument(byte[] documentBytes, string fileType)
        {
            Microsoft.Office.Interop.Word.Application wordApp = null;
            try
            {
                if (_fileMgr != null)
                {
                    string docFileName = _fileMgr.GetFileName(fileType);
                    string txtFileName = _fileMgr.GetFileName("txt");

                    File.WriteAllBytes(docFileName, documentBytes);

                    object oMissing = System.Reflection.Missing.Value;
                    object bValueTrue = true;
                    object bValueVisible = true;
                    object doc = docFileName;

                    wordApp = new Microsoft.Office.Interop.Word.Application();
                    wordApp.Visible = false;

                    // The third argument opens the file read-only and the twelfth opens it
                    // visible, inside a Word application that is itself hidden.
                    Microsoft.Office.Interop.Word._Document theDoc = wordApp.Documents.Open(ref doc, ref oMissing, ref bValueTrue, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref bValueVisible, ref oMissing, ref oMissing, ref oMissing, ref oMissing);

                    object fileName = txtFileName;
                    object fileFormat = Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatText;
                    theDoc.SaveAs2(ref fileName, ref fileFormat, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing);

                    object saveOption = Microsoft.Office.Interop.Word.WdSaveOptions.wdDoNotSaveChanges;
                    // Closing without saving leaves the source file unchanged, and releasing the
                    // COM reference lets Word drop the document before `Quit`.
                    theDoc.Close(ref saveOption, ref oMissing, ref oMissing);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(theDoc);

                    Excel.Range selectedRange = Globals.ThisAddIn.Application.Selection as Excel.Range;
                    Excel.Range activeCell = Globals.ThisAddIn.Application.ActiveCell;
                    string mergedText = "";

                    if (File.Exists(txtFileName))
                    {
                        mergedText = System.IO.File.ReadAllText(txtFileName);
                        selectedRange.Cells.Value2 = mergedText;
                    }

                    activeCell.EntireColumn.AutoFit();

                    // cleanup MS Word
                    wordApp.Quit(ref oMissing, ref oMissing, ref oMissing);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(wordApp);
                }
            }
            catch (Exception)
            {
                // A failed step leaves the hidden Word running with the document open.
                if (wordApp != null) wordApp.Quit(ref missing, ref missing, ref missing);
            }
            finally
            {
                // Runs whether or not the conversion succeeded, so the temporary document and text
                // files are handed back to the file manager.
                _fileMgr.Cleanup();
            }
        }

        /// <summary>
        /// Same conversion as `InsertMergedDocument`, but the text goes into the single cell one
        /// row below the active cell, which becomes the selection. For example, with C4 active the
        /// text lands in C5, and column C is auto-fitted.
        /// </summary>
        public void InsertMergedDocumentNextLine(byte[] documentBytes, string fileType)
        {
            Microsoft.Office.Interop.Word.Application wordApp = null;
            try
            {
                if (_fileMgr != null)
                {
                    string docFileName = _fileMgr.GetFileName(fileType);
                    File.WriteAllBytes(docFileName, documentBytes);
                    string txtFileName = _fileMgr.GetFileName("txt");

                    object oMissing = System.Reflection.Missing.Value;
                    object bValueTrue = true;
                    object bValueVisible = true;
                    object doc = docFileName;

                    wordApp = new Microsoft.Office.Interop.Word.Application
                    {
                        Visible = false
                    };

                    Microsoft.Office.Interop.Word._Document theDoc = wordApp.Documents.Open(ref doc, ref oMissing, ref bValueTrue, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref bValueVisible, ref oMissing, ref oMissing, ref oMissing, ref oMissing);

                    object fileName = txtFileName;
                    object fileFormat = Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatText;
                    theDoc.SaveAs2(ref fileName, ref fileFormat, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing);

                    object saveOption = Microsoft.Office.Interop.Word.WdSaveOptions.wdDoNotSaveChanges;
                    theDoc.Close(ref saveOption, ref oMissing, ref oMissing);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(theDoc);

                    Excel.Range currentCell = Globals.ThisAddIn.Application.ActiveCell;
                    Excel.Application xlApp = Globals.ThisAddIn.Application;
                    // `Application.Cells` refers to the active sheet, so the target stays on the
                    // sheet the user is working in.
                    Excel.Range nextCell = xlApp.Cells[currentCell.Row + 1, currentCell.Column] as Excel.Range;
                    nextCell.Select();
                    Excel.Range newCell = Globals.ThisAddIn.Application.Selection as Excel.Range;
                    string mergedText = "";

                    if (File.Exists(txtFileName))
                    {
                    mergedText = File.ReadAllText(txtFileName);
                    newCell.Cells.Value2 = mergedText;
                    }

                    currentCell.EntireColumn.AutoFit();

                    // cleanup MS Word
                    wordApp.Quit(ref oMissing, ref oMissing, ref oMissing);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(wordApp);
                }
            }
            catch (Exception)
            {
                // A failed step leaves the hidden Word running with the document open.
                if (wordApp != null) wordApp.Quit(ref missing, ref missing, ref missing);
            }
            finally
            {
                _fileMgr.Cleanup();
            }
        }

        /// <summary>
        /// Embeds the document unlinked at the current selection. Unlike the PDF path, no `Cleanup`
        /// call follows here.
        /// </summary>
        public void InsertMergedDocumentObject(byte[] documentBytes, string fileType)
        {
            try
            {
                if (_fileMgr != null)
                {
                    string docFileName = _fileMgr.GetFileName(fileType);
                    File.WriteAllBytes(docFileName, documentBytes);

                    InsertDocumentShapeObject(docFileName, false);
                }
            }
            catch (Exception) { }
        }

        public void InsertDownloadedPdfObject(byte[] documentBytes, bool linkToFile)
        {
            try
            {
              if (_fileMgr != null)
              {
                // The file extension is fixed as pdf; `linkToFile` decides whether the shape links
                // to this file or embeds a copy.
                string pdfFileName = _fileMgr.GetFileName("pdf");
                File.WriteAllBytes(pdfFileName, documentBytes);

                InsertDocumentShapeObject(pdfFileName, linkToFile);
                // A linked shape reads this file, so no cleanup may delete it.
                if (linkToFile) _fileMgr.Files.Remove(pdfFileName);
              }
            }
            catch (Exception) { }
            finally
            {
              _fileMgr.Cleanup();
            }
        }

        /// <summary>
        /// Moves the selection one row down (for example from C4 to C5) and then embeds the
        /// document unlinked there.
        /// </summary>
        public void InsertMergedDocumentObjectNextLine(byte[] documentBytes, string fileType)
        {
            try
            {
                if (_fileMgr != null)
                {
                    string docFileName = _fileMgr.GetFileName(fileType);
                    File.WriteAllBytes(docFileName, documentBytes);

                    Excel.Range currentCell = Globals.ThisAddIn.Application.ActiveCell;
                    Excel.Application xlApp = Globals.ThisAddIn.Application;
                    Excel.Range nextCell = xlApp.Cells[currentCell.Row + 1, currentCell.Column] as Excel.Range;
                    nextCell.Select();

                    InsertDocumentShapeObject(docFileName, false);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Opens the received workbook next to the current one for side-by-side comparison and
        /// hides the panel. The workbook-activate handler is detached first and reattached in the
        /// outer finally, so the opens and activations here don't rebuild the pane. Errors are
        /// reported in a message box with the full stack trace.
        /// </summary>
        public void ExtractMergedDocument(byte[] documentBytes, string calledFrom, string fileType)
        {
            try
            {
                try
                {
                  if (_fileMgr != null)
                  {
                    Globals.ThisAddIn.RemoveWorkbookActivateEventHandler();
                    string docFileName = _fileMgr.GetFileName(fileType);
                    File.WriteAllBytes(docFileName, documentBytes);

                    object oMissing = System.Reflection.Missing.Value;
                    object fileOpenBy = false;
                    object doc = docFileName;

                    Excel.Workbook currentWorkbook = Globals.ThisAddIn.Application.ActiveWorkbook;
                    try
                    {
                      // Ends any existing comparison first; failures are ignored, so a workbook
                      // that isn't in a side-by-side view continues normally.
                      currentWorkbook.Windows.BreakSideBySide();
                    }
                    catch { }

                    // The third argument, `false`, opens the workbook for editing so that it can
                    // be protected and saved.
                    Excel.Workbook openDocument = Globals.ThisAddIn.Application.Workbooks.Open(docFileName, oMissing, fileOpenBy, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing);

                    UtilProtection.ProtectDocument(openDocument, false);
                    // Saving right after protecting writes the protection into the extracted file.
                    // `requireSave` is false so the add-in's own `SaveRequired` flag stays
                    // untouched.
                    openDocument.Save();

                    object current = currentWorkbook.Name;
                    object openWorkbook = openDocument.Name;
                    // The current window is activated before the comparison is started so that the
                    // pair is the current workbook and the extracted one; scrolling stays
                    // independent and the extracted workbook ends up active.
                    Globals.ThisAddIn.Application.Windows[current].Activate();
                    Globals.ThisAddIn.Application.Windows.CompareSideBySideWith(openWorkbook);
                    Globals.ThisAddIn.Application.Windows.SyncScrollingSideBySide = false;
                    Globals.ThisAddIn.Application.Windows[openWorkbook].Activate();

                    // Any non-empty caller other than "ExternalSearch" gets width 650; null, empty
                    // and "ExternalSearch" get 322. The pane is hidden afterwards either way.
                    if(!string.IsNullOrEmpty(calledFrom) && calledFrom != "ExternalSearch")
                    {
                        _breezePanelControl.Width = 650;
                        _breezeTaskPane.Width = 650;
                    }
                    else
                    {
                        _breezePanelControl.Width = 322;
                        _breezeTaskPane.Width = 322;
                    }
                    _breezeTaskPane.Visible = false;
                  }
                }
                catch (Exception ex)
                {
                    string msg = BreezeLogHelper.GetFullStackTrace(ex);
                    MessageBox.Show(String.Format("An error occurred trying to open/extract. Message: {0}. Detail: {1}.", ex.Message, msg));
                }
            }
            finally
            {
                Globals.ThisAddIn.AddWorkbookActivateEventHandler();
            }
        }

        public void OpenMergedDocument(byte[] documentBytes, string fileType)
        {
          try
          {
            if (_fileMgr != null)
            {
              string docFileName = _fileMgr.GetFileName(fileType);
              File.WriteAllBytes(docFileName, documentBytes);

              // The shell opens the saved file with its associated application; nothing is placed
              // into Excel.
              Process.Start(docFileName);
            }
          }
          catch (Exception ex)
          {
            string msg = BreezeLogHelper.GetFullStackTrace(ex);
            MessageBox.Show(String.Format("An error occurred trying to open/extract. Message: {0}. Detail: {1}.", ex.Message, msg));
          }
        }

        public void OpenDocument(string documentUrl, string fileType)
        {
            try
            {
                // The shell opens the address as given; `fileType` is not used here.
                Process.Start(documentUrl);
            }
            catch (Exception ex)
            {
                string msg = BreezeLogHelper.GetFullStackTrace(ex);
                MessageBox.Show(String.Format("An error occurred trying to open/extract. Message: {0}. Detail: {1}.", ex.Message, msg));
            }
        }
        public void DeleteUnsavedAllocationRanges()
        {
            try
            {
                // The panel returns the IDs as one semicolon-separated string. For example
                // "A1;;B2;" splits into "A1", "", "B2", "", and the empty entries are skipped, so
                // two ranges are deleted. Any failure is swallowed so closing can continue.
                string controlIdsString = _breezePanelControl.GetUnsavedAllocationControlIds();
                if (!string.IsNullOrEmpty(controlIdsString))
                {
                    string[] controlIds = controlIdsString.Split(';');

                    if (controlIds.Length > 0)
                    {
                        foreach (string controlId in controlIds)
                        {
                            if (!string.IsNullOrEmpty(controlId))
                            {
                                Allocations.DeleteUnsavedAllocationRanges(controlId);
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        public bool TaskPaneIsHidden()
        {
            // Returns false when no pane exists, so callers can tell a hidden pane from an absent
            // one.
            if ((_breezeTaskPane != null) && (!_breezeTaskPane.Visible))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Assumes the pane exists; when the pane is absent, the call fails instead of creating
        /// one.
        /// </summary>
        public void ShowTaskPane()
        {
            _breezeTaskPane.Visible = true;
        }

        #region VSTO generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InternalStartup()
        {
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
            this.Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
        }

        #endregion
    }
}

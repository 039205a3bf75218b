using System;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.InteropServices;

using Microsoft.Office.Interop.Word;
using Microsoft.Office.Core;
using Microsoft.Office.Tools.Word;
using Microsoft.Office.Tools.Word.Extensions;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using Word = Microsoft.Office.Interop.Word;
using Office = Microsoft.Office.Core;

using System.Security.Permissions;

using Lormevik.BreezePanel.Word2013;
using Lormevik.BreezePanel.Word2013.UtilWord;
using Lormevik.BreezePanel.Word2013.Objects;
using Lormevik.BreezePanel.Shared;

namespace Lormevik.BreezePanel.Word2013
{
	[StartupObject(0)]
	[PermissionSetAttribute(SecurityAction.Demand, Name="FullTrust")]
	public sealed partial class ThisAddIn : Microsoft.Office.Tools.AddIn, Microsoft.VisualStudio.Tools.Office.IOfficeEntryPoint, Microsoft.VisualStudio.Tools.Applications.Runtime.IEntryPoint
	{
		internal Microsoft.Office.Tools.CustomTaskPaneCollection CustomTaskPanes;
		internal Microsoft.Office.Tools.SmartTagCollection VstoSmartTags;

		[System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "9.0.0.0")]
		internal Microsoft.Office.Interop.Word.Application Application;

		private Microsoft.Office.Tools.CustomTaskPane _breezeTaskPane;
		private Lormevik.BreezePanel.Word2013.Objects.UtilFileManager _fileMgr;
		private Microsoft.Office.Tools.Word.Document _vstoDoc = null;

		public bool SaveRequired = false;
		private BreezePanelControl _breezePanelControl = null;

		private object missing = Type.Missing;

		public ThisAddIn()
			: base("AddIn", "ThisAddIn")
		{
		}

		protected override void Initialize()
		{
			base.Initialize();
			this.Application = this.GetHostItem<global::Microsoft.Office.Interop.Word.Application>(typeof(global::Microsoft.Office.Interop.Word.Application), "Application");
			global::Lormevik.BreezePanel.Word2013.Globals.ThisAddIn = this;
			this.CustomTaskPanes = new Microsoft.Office.Tools.CustomTaskPaneCollection(this.ItemProvider, this.HostContext, "CustomTaskPanes", this, "CustomTaskPanes");
			this.VstoSmartTags = new Microsoft.Office.Tools.SmartTagCollection(this.ItemProvider, this.HostContext, "VstoSmartTags", this, "VstoSmartTags");
		}

		protected override void FinishInitialization()
		{
			this.InternalStartup();
			this.OnStartup();
		}

		/// <summary>
		/// Performs shutdown operations when the add-in is closed.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		[System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "9.0.0.0")]
		protected override void OnShutdown() {
			this.VstoSmartTags.Dispose();
			this.CustomTaskPanes.Dispose();
			base.OnShutdown();
		}

		private void ThisAddIn_Startup(object sender, System.EventArgs e)
		{
			_fileMgr = new Lormevik.BreezePanel.Word2013.Objects.UtilFileManager();
			this.Application.DocumentBeforeClose += new ApplicationEvents4_DocumentBeforeCloseEventHandler(Application_DocumentBeforeClose);
			this.Application.DocumentBeforeSave += new ApplicationEvents4_DocumentBeforeSaveEventHandler(Application_DocumentBeforeSave);
			this.Application.DocumentOpen += new ApplicationEvents4_DocumentOpenEventHandler(Application_DocumentOpen);
		}

		private void _vstoDoc_Shutdown(object sender, System.EventArgs e)
		{
			bool bIsAssociated = _breezePanelControl.IsActiveDocumentAssociated();

			if (_breezeTaskPane != null)
			{
				if (_breezeTaskPane.Visible)
				{
					try
					{
						if (bIsAssociated == false)
						{
							if (UtilContentType.IsBreezeDocument(this.Application.ActiveDocument))
							{
								Globals.ThisAddIn.OpenTaskPane();
								return;
							}

							if (this.Application.ActiveDocument == null
								|| this.Application.ActiveDocument.Path.Length == 0)
							{
								Globals.ThisAddIn.OpenTaskPane();
							}
						}
					}
					catch (Exception ex)
					{
						ClearTaskPane();
					}
				}
				else
				{
					_breezeTaskPane.Visible = true;
				}
			}
		}

		private void Application_DocumentBeforeClose(Microsoft.Office.Interop.Word.Document document, ref bool cancel)
		{
			if (_breezePanelControl != null
				&& UtilContentType.IsBreezeDocument(document) == true
				&& _breezePanelControl.IsActiveDocumentAssociated() == true
				&& SaveRequired == true)
			{
				DialogResult dlgResult;
				dlgResult = MessageBox.Show("If you continue without saving your allocation " +
													"changes will be lost.", "Breeze Panel", MessageBoxButtons.OKCancel);

				if (dlgResult.Equals(DialogResult.Cancel))
				{
					cancel = true;
					return;
				}

				DeleteUnsavedAllocationControls();
			}
		}

		/// <summary>
		/// Cleanup for resources outside the server domain.
		/// </summary>
		private void ThisAddIn_Shutdown(object sender, System.EventArgs e)
		{
			if (_fileMgr != null)
				_fileMgr.Cleanup();
		}

		public void InsertDocumentShapeObject(string documentUrl,
														bool linkToFile)
		{
			object range = missing;
			object url = documentUrl;
			object linkFile = linkToFile;
			object displayAs = false;

			try
			{
				this.Application.ActiveDocument.ActiveWindow.Selection
						.InlineShapes.AddOLEObject(ref range,
						ref url, ref linkFile, ref displayAs,
						ref range, ref range, ref range, ref range);
			}
			catch (Exception ex)
			{
			}
		}

		public void InsertMergedDocument(byte[] documentBytes, string fileType)
		{
			object emptyPath = missing;
			string filePath;

			try
			{
				if (_fileMgr != null)
				{
					filePath = _fileMgr.GetFileName(fileType);
					using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
					{
						fs.Write(documentBytes, 0, documentBytes.Length);
						fs.Close();
					}

					this.Application.ActiveWindow.Selection.Range
						.InsertFile(filePath, ref emptyPath, ref emptyPath,
										ref emptyPath, ref emptyPath);
				}
			}
			catch (Exception ex)
			{
			}
		}

		public void InsertMergedDocumentObject(byte[] documentBytes, string fileType)
		{
			try
			{
				if (_fileMgr != null)
				{
					string filePath = _fileMgr.GetFileName(fileType);

					// Write the response bytes to the new file.
					using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
					{
						fs.Write(documentBytes, 0, documentBytes.Length);
					}

					// Insert the shape.
					InsertDocumentShapeObject(filePath, false);
				}
			}
			catch (Exception ex)
			{
			}
			finally
			{
				_fileMgr.Cleanup();
			}
		}

		public void InsertDownloadedPdfObject(byte[] documentBytes, bool linkToFile)
		{
			try
			{
				if (_fileMgr != null)
				{
					string filePath = _fileMgr.GetFileName("pdf");

					// Write the response bytes to the new file.
					using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
					{
						fs.Write(documentBytes, 0, documentBytes.Length);
					}

					// Insert the shape.
					InsertDocumentShapeObject(filePath, linkToFile);
				}
			}
			catch (Exception ex)
			{
			}
			finally
			{
				_fileMgr.Cleanup();
			}
		}

		public void InsertPdfContent(byte[] documentBytes, string fileType)
		{
			Range currentRange = this.Application.ActiveWindow.Selection.Range;
			Word.Application application = null;
			Word.Document document = null;
			object missingValue = Type.Missing;
			object saveOption = WdSaveOptions.wdDoNotSaveChanges;

			try
			{
				if (_fileMgr != null)
				{
					string filePath = _fileMgr.GetFileName(fileType);
					using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
					{
						fs.Write(documentBytes, 0, documentBytes.Length);
						fs.Close();
					}

					object missingArg = System.Reflection.Missing.Value;
					object readOnly = true;
					object visible = false;
					object fileName = filePath;
					object link = false;
					object placement = WdOLEPlacement.wdInLine;
					object dataType = WdPasteDataType.wdPasteText;
					object unit = WdUnits.wdCharacter;
					object count = 1;

					// Open the file in a hidden Word instance and copy its content.
					application = new Word.Application();
					document = application.Documents.Open(ref fileName, ref missingArg, ref readOnly, ref missingArg,
						ref missingArg, ref missingArg, ref missingArg, ref missingArg, ref missingArg, ref missingArg,
						ref missingArg, ref visible, ref missingArg, ref missingArg, ref missingArg, ref missingArg);

					Range contentRange = document.Range(ref missingValue, ref missingValue);
					contentRange.Copy();
					Marshal.ReleaseComObject(contentRange);
					Marshal.ReleaseComObject(document);
					// Released: the finally must not release it again.
					document = null;

					// Paste the copied content at the current position.
					this.Application.ActiveWindow.Selection.PasteSpecial(ref missingValue, ref link, ref placement,
						ref missingValue, ref dataType, ref missingValue, ref missingValue);

					currentRange.Select();
					this.Application.ActiveWindow.Selection.MoveRight(ref unit, ref count, ref missingValue);
					this.Application.ActiveWindow.Selection.MoveLeft(ref unit, ref count, ref missingValue);
				}
			}
			catch (Exception ex)
			{
				string fullExceptionDetail = BreezeLogHelper.GetFullStackTrace(ex);
				MessageBox.Show(String.Format("An error occurred trying to insert. Message: {0}. Detail: {1}.",
				                              ex.Message, fullExceptionDetail));
			}
			finally
			{
				if (application != null)
					((_Application)application).Quit(ref saveOption, ref missingValue, ref missingValue);
				if (document != null)
					Marshal.ReleaseComObject(document);
				if (application != null)
					Marshal.ReleaseComObject(application);
				GC.Collect();
				if (_fileMgr != null)
					_fileMgr.Cleanup();
			}
		}

		public void InsertPdfContentNextline(byte[] documentBytes, string fileType)
		{
			object unitMove = WdUnits.wdLine;
			Word.Selection selection = this.Application.ActiveWindow.Selection;

			selection.EndKey(ref unitMove, ref missing);
			selection.Range.InsertAfter(Environment.NewLine);
			selection.Range.InsertAfter(Environment.NewLine);
			selection.MoveDown(ref unitMove, ref missing, ref missing);

			selection.Select();
			this.InsertPdfContent(documentBytes, fileType);
		}

		public void InsertMergedDocumentNextLine(byte[] documentBytes, string fileType)
		{
			object breakUnitParagraph = WdUnits.wdLine;

			try
			{
				if (_fileMgr != null)
				{
					string filePath = _fileMgr.GetFileName(fileType);

					using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
					{
						fs.Write(documentBytes, 0, documentBytes.Length);
						fs.Close();
					}

					Word.Selection selection = this.Application.ActiveWindow.Selection;

					selection.EndKey(ref breakUnitParagraph, ref missing);
					selection.Range.InsertAfter(Environment.NewLine);
					selection.Range.InsertAfter(Environment.NewLine);
					selection.MoveDown(ref breakUnitParagraph, ref missing, ref missing);
					selection.Select();

					Word.ContentControl control
						= selection.Range.ContentControls.Add(WdContentControlType.wdContentControlRichText, ref missing);
					control.Range.InsertFile(filePath, ref missing, ref missing, ref missing, ref missing);
					control.Range.Select();
					control.Delete(false);
				}
			}
			catch (Exception ex)
			{
			}
			finally
			{
				_fileMgr.Cleanup();
			}
		}

		public void InsertMergedDocumentObjectNextLine(byte[] documentBytes, string fileType)
		{
			try
			{
				if (_fileMgr != null)
				{
					string filePath = _fileMgr.GetFileName(fileType);

					// Write the response bytes to the new file.
					using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
					{
						fs.Write(documentBytes, 0, documentBytes.Length);
						fs.Close();
					}

					object collapseEnd = WdCollapseDirection.wdCollapseEnd;

					// Add a paragraph break.
					Word.Selection selection = this.Application.ActiveWindow.Selection;
					selection.Range.InsertAfter(Environment.NewLine);
					selection.Collapse(ref collapseEnd);
					selection.Select();

					// Insert the shape.
					InsertDocumentShapeObject(filePath, false);
				}
			}
			catch (Exception ex)
			{
			}
			finally
			{
				_fileMgr.Cleanup();
			}
		}

		public void OpenMergedDocument(byte[] documentBytes, string fileType)
		{
			try
			{
				if (_fileMgr != null)
				{
					string filePath = _fileMgr.GetFileName(fileType);
					using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
					{
						fs.Write(documentBytes, 0, documentBytes.Length);
						fs.Close();
					}

					System.Diagnostics.Process.Start(filePath);
				}
			}
			catch (Exception ex)
			{
				string fullExceptionDetail = BreezeLogHelper.GetFullStackTrace(ex);
				MessageBox.Show(String.Format("An error occurred trying to open/extract. Message: {0}. Detail: {1}.",
				                              ex.Message, fullExceptionDetail));
			}
		}

		/// <summary>
		/// Opens the received document in Word for reading: it is protected with the shared password and saved,
		/// and the pane is hidden, at 650 wide for a caller other than "ExternalSearch" and 322 otherwise.
		/// </summary>
		public void ExtractMergedDocument(byte[] documentBytes, string calledFrom, string fileType)
		{
			try
			{
				if (_fileMgr != null)
				{
					object fileName = _fileMgr.GetFileName(fileType);
					File.WriteAllBytes((string)fileName, documentBytes);

					object noReset = false;
					object password = Lormevik.BreezePanel.Shared.Constants.Passwords.DocumentProtectionPassword;
					object useIrm = false;
					object enforceStyleLock = false;
					Word.Document openDocument = this.Application.Documents.Open(ref fileName, ref missing, ref missing, ref missing,
						ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing,
						ref missing, ref missing, ref missing, ref missing);
					openDocument.Protect(WdProtectionType.wdAllowOnlyReading, ref noReset, ref password, ref useIrm, ref enforceStyleLock);
					openDocument.Save();

					int width = !String.IsNullOrEmpty(calledFrom) && calledFrom != "ExternalSearch" ? 650 : 322;
					_breezePanelControl.Width = width;
					_breezeTaskPane.Width = width;
					_breezeTaskPane.Visible = false;
				}
			}
			catch (Exception ex)
			{
				string fullExceptionDetail = BreezeLogHelper.GetFullStackTrace(ex);
				MessageBox.Show(String.Format("An error occurred trying to open/extract. Message: {0}. Detail: {1}.",
				                              ex.Message, fullExceptionDetail));
			}
		}

		public void OpenDocument(string documentUrl, string fileType)
		{
			try
			{
				Uri documentUri;
				if (!Uri.TryCreate(documentUrl, UriKind.Absolute, out documentUri)
					|| !(documentUri.Scheme == Uri.UriSchemeHttp || documentUri.Scheme == Uri.UriSchemeHttps))
				{
					throw new ArgumentException("The document address is not a web address.", "documentUrl");
				}

				System.Diagnostics.Process.Start(documentUri.AbsoluteUri);
			}
			catch (Exception ex)
			{
				string fullExceptionDetail = BreezeLogHelper.GetFullStackTrace(ex);
				MessageBox.Show(String.Format("An error occurred trying to open/extract. Message: {0}. Detail: {1}.",
				                              ex.Message, fullExceptionDetail));
			}
		}

		private void Application_DocumentBeforeSave(Microsoft.Office.Interop.Word.Document document, ref bool saveAsUi, ref bool cancel)
		{
			if (_breezePanelControl != null
				&& UtilContentType.IsBreezeDocument(document) == true
				&& _breezePanelControl.IsActiveDocumentAssociated() == true
				&& Globals.ThisAddIn.SaveRequired == true)
			{
				_breezePanelControl.DocumentSave();
				SaveRequired = false;
			}
		}

		private void Application_DocumentOpen(Microsoft.Office.Interop.Word.Document document)
		{
			bool isBreezeDocument = UtilContentType.IsBreezeDocument(document);

			try
			{
				if (isBreezeDocument)
				{
					object everyone = WdEditorType.wdEditorEveryone;
					document.DeleteAllEditableRanges(ref everyone);
				}

				this._vstoDoc = document.GetVstoObject();
				this._vstoDoc.Shutdown += new System.EventHandler(_vstoDoc_Shutdown);
			}
			catch (Exception ex)
			{
			}

			if (_breezePanelControl != null)
			{
				if (isBreezeDocument)
				{
					if (this.Application.Documents.Count == 1)
					{
						_breezePanelControl.DocumentOpen(document.FullName);
					}
				}
			}
		}

		private void ClearTaskPane()
		{
			try
			{
				if (_breezeTaskPane != null)
				{
					Globals.ThisAddIn.CustomTaskPanes.Remove(_breezeTaskPane);
					this._breezeTaskPane = null;
				}
			}
			catch (System.Runtime.InteropServices.COMException ex)
			{
			}
			catch (System.ObjectDisposedException ex)
			{
			}
		}

		public void OpenTaskPane()
		{
			ClearTaskPane();
			LoadBreezePanelControl();
			Globals.ThisAddIn.SaveRequired = false;

			this._breezeTaskPane.Width = 329;
			this._breezeTaskPane.Visible = true;
		}

		public void LoadBreezePanelControl()
		{
			this._breezePanelControl = new BreezePanelControl();
			this._breezePanelControl.Width = 329;
			this._breezeTaskPane = Globals.ThisAddIn.CustomTaskPanes.Add(this._breezePanelControl, "Breeze Panel");
		}

		public void AdjustTaskPaneWidth(int width)
		{
			this._breezePanelControl.Width = width;
			this._breezeTaskPane.Width = width;
		}

		public void DeleteUnsavedAllocationControls()
		{
			try
			{
				string ids = _breezePanelControl.GetUnsavedAllocationControlIds();

				if (!String.IsNullOrEmpty(ids))
				{
					string[] idArr = ids.Split(';');
					if (idArr.Length > 0)
					{
						string controlId, allocationId;

						foreach (string id in idArr)
						{
							if (!String.IsNullOrEmpty(id) && id.Length > 36)
							{
								controlId = id.Substring(0, 36);
								allocationId = id.Substring(36);

								if (!String.IsNullOrEmpty(controlId)
									&& !String.IsNullOrEmpty(allocationId))
								{
									Allocations.DeleteUnsavedAllocationControl(controlId, allocationId);
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
			}
		}

		#region Properties
		public bool TaskPaneIsHidden()
		{
			if (_breezeTaskPane != null && _breezeTaskPane.Visible == false)
				return true;
			else
				return false;
		}
		#endregion

		public void ShowTaskPane() { _breezeTaskPane.Visible = true; }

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

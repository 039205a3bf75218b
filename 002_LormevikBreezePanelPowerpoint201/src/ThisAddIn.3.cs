using Microsoft.Office.Core;
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Ribbon;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using Lormevik.BreezePanel.Shared;
using System.IO;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using Microsoft.Office.Interop.PowerPoint;
using System.Runtime.InteropServices;

namespace Lormevik.BreezePanel.Powerpoint2013
{
    [StartupObject(0)]
    [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
    public sealed partial class ThisAddIn : AddInBase
    {
        #region Ppt
        /// <summary>
        /// Initializes this instance.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode()]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        protected override void Initialize()
        {
            base.Initialize();
            this.Application = base.GetHostItem<Microsoft.Office.Interop.PowerPoint.Application>(typeof(Microsoft.Office.Interop.PowerPoint.Application), "Application");
            Globals.ThisAddIn = this;
            System.Windows.Forms.Application.EnableVisualStyles();
            this.InitializeCachedData();
            this.InitializeControls();
            this.InitializeComponents();
            this.InitializeData();
        }

        /// <summary>
        /// Finishes the initialization.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode()]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        protected override void FinishInitialization()
        {
            this.InternalStartup();
            this.OnStartup();
        }

        /// <summary>
        /// Initializes the data bindings.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode()]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        protected override void InitializeDataBindings()
        {
            this.BeginInitialization();
            this.BindToData();
            this.EndInitialization();
        }

        /// <summary>
        /// Initializes the cached data.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode()]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        private void InitializeCachedData()
        {
            if ((this.DataHost == null)) {
                return;
            }
            if (this.DataHost.IsCacheInitialized)
            {
                this.DataHost.FillCachedData(this);
            }
        }

        /// <summary>
        /// Initializes the data.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode()]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        private void InitializeData()
        {
        }

        /// <summary>
        /// Binds to data.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode()]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        private void BindToData()
        {
        }

        /// <summary>
        /// Starts the caching.
        /// </summary>
        /// <param name="MemberName">Name of the member.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DebuggerNonUserCode()]
        private void StartCaching(string MemberName)
        {
            this.DataHost.StartCaching(this, MemberName);
        }

        /// <summary>
        /// Stops the caching.
        /// </summary>
        /// <param name="MemberName">Name of the member.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DebuggerNonUserCode()]
        private void StopCaching(string MemberName)
        {
            this.DataHost.StopCaching(this, MemberName);
        }

        /// <summary>
        /// Determines whether the specified member name is cached.
        /// </summary>
        /// <param name="MemberName">Name of the member.</param>
        /// <returns><c>true</c> if the specified member name is cached; otherwise, <c>false</c>.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DebuggerNonUserCode()]
        private bool IsCached(string MemberName)
        {
            return this.DataHost.IsCached(this, MemberName);
        }

        /// <summary>
        /// Begins the initialization.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode()]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        private void BeginInitialization()
        {
            this.BeginInit();
            this.CustomTaskPanes.BeginInit();
        }

        /// <summary>
        /// Ends the initialization.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode()]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        private void EndInitialization()
        {
            this.CustomTaskPanes.EndInit();
            this.EndInit();
        }

        /// <summary>
        /// Initializes the controls.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode()]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        private void InitializeControls()
        {
            this.CustomTaskPanes = Globals.Factory.CreateCustomTaskPaneCollection(null, null, "CustomTaskPanes", "CustomTaskPanes", this);
        }

        /// <summary>
        /// Initializes the components.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode()]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        private void InitializeComponents()
        {
        }

        /// <summary>
        /// Needs the fill.
        /// </summary>
        /// <param name="MemberName">Name of the member.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DebuggerNonUserCode()]
        private bool NeedsFill(string MemberName)
        {
            return this.DataHost.NeedsFill(this, MemberName);
        }

        /// <summary>
        /// Called when [shutdown].
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode()]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        protected override void OnShutdown()
        {
            ((System.IDisposable)(this.CustomTaskPanes)).Dispose();
            base.OnShutdown();
        }

        /// <summary>
        /// Internals the startup.
        /// </summary>
        private void InternalStartup()
        {
            this.Startup += new System.EventHandler(this.ThisAddIn_Startup);
            this.Shutdown += new System.EventHandler(this.ThisAddIn_Shutdown);
        }
        #endregion


        /// <summary>
        /// Thises the add in_ shutdown.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void ThisAddIn_Shutdown(object sender, System.EventArgs e)
        {
            if (_fileMgr != null)
            {
                _fileMgr.Cleanup();
            }
        }

        /// <summary>
        /// Clears the task pane.
        /// </summary>
        private void ClearTaskPane()
        {
            try
            {
                if (_breezeTaskPane != null)
                {
                    Globals.ThisAddIn.CustomTaskPanes.Remove(_breezeTaskPane);
                    _breezeTaskPane = null;
                }
            }
            catch (COMException)
            {
                // Quitting the app. 
            }
            catch (ObjectDisposedException)
            {
                // Quitting the app during document load.
            }
        }


        /// <summary>
        /// Opens the task pane.
        /// </summary>
        public void OpenTaskPane()
        {
            ClearTaskPane();
            LoadBreezePanelControl();

            Globals.ThisAddIn.SaveRequired = false;

            _breezeTaskPane.Width = 340;
            _breezeTaskPane.Visible = true;
        }

        /// <summary>
        /// Load Breeze Panel Control on demand
        /// </summary>
        public void LoadBreezePanelControl()
        {
            _breezePanelControl = new BreezePanelControl();
            _breezePanelControl.Width = 340;
            _breezeTaskPane = Globals.ThisAddIn.CustomTaskPanes.Add(_breezePanelControl, "Breeze Panel");
        }

        /// <summary>
        /// Adjustes the width of the task pane.
        /// </summary>
        /// <param name="width">The width.</param>
        public void AdjustTaskPaneWidth(int width)
        {
            // make sure the control is contianer wide.
            _breezePanelControl.Width = width;
            _breezeTaskPane.Width = width;
        }

        /// <summary>
        /// Inserts the merged document.
        /// </summary>
        /// <param name="documentBytes">The document.</param>
        /// <param name="fileType">Type of the file.</param>
        public void InsertMergedDocument(byte[] documentBytes, string fileType)
        {
            try
            {
                if (_fileMgr != null)
                {
                    // Copy doc bytes to file
                    String fileName = _fileMgr.GetFileName(fileType);
                    File.WriteAllBytes(fileName, documentBytes);

                    Microsoft.Office.Interop.PowerPoint.Presentation win = Globals.ThisAddIn.Application.ActivePresentation;

                    // Copy selection here - This will get overwritten when powerpoint document is open programmatically
                    Int32 selectedSlideIndex = Globals.ThisAddIn.Application.ActiveWindow.Selection.SlideRange[1].SlideIndex;

                    // Open powerpointfile
                    Microsoft.Office.Interop.PowerPoint.Presentation presentation = Globals.ThisAddIn.Application.Presentations.Open(
                                                                                                                    fileName,
                                                                                                                    MsoTriState.msoFalse,
                                                                                                                    MsoTriState.msoFalse,
                                                                                                                    MsoTriState.msoFalse);

                    int slideCount = 1;
                    foreach (Microsoft.Office.Interop.PowerPoint.Slide slide in presentation.Slides)
                    {
                        slide.Copy();
                        win.Slides.Paste(selectedSlideIndex + slideCount);
                        Marshal.ReleaseComObject(slide);
                        slideCount++;
                    }

                    // Clear Clipboard to release the reference in Clipboard
                    Clipboard.Clear();

                    // Close open powerpoint file
                    presentation.Close();
                    presentation = null;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                _fileMgr.Cleanup(); 
            }
        }

        /// <summary>
        /// Inserts the document shape object.
        /// </summary>
        /// <param name="documentUrl">The document URL.</param>
        public void InsertDocumentShapeObject(String documentUrl, Boolean linkToFile)
        {
            try
            {
                MsoTriState displayAsIcon  = (linkToFile) ? MsoTriState.msoTrue : MsoTriState.msoFalse; ;
                Microsoft.Office.Interop.PowerPoint.Application application = Globals.ThisAddIn.Application;
                Microsoft.Office.Interop.PowerPoint.Slide slide            = (Microsoft.Office.Interop.PowerPoint.Slide)application.ActiveWindow.View.Slide;
                Microsoft.Office.Interop.PowerPoint.Shape shape            = slide.Shapes.AddOLEObject(0.0f, 0.0f, -1f, -1f, "", documentUrl, MsoTriState.msoFalse, String.Empty, 0, String.Empty, displayAsIcon);
                float left   = (application.ActivePresentation.SlideMaster.Width / 2) - (shape.Width / 2);
                float top    = (application.ActivePresentation.SlideMaster.Height / 2) - (shape.Height / 2);
                shape.Left = left;
                shape.Top  = top;
                shape.Select(MsoTriState.msoFalse);
                Marshal.ReleaseComObject(shape); // release
                shape = null;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Inserts the image.
        /// </summary>
        /// <param name="documentUrl">The document URL.</param>
        public void InsertImage(String documentUrl)
        {
            try
            {
                Microsoft.Office.Interop.PowerPoint.Application application = Globals.ThisAddIn.Application;
                Microsoft.Office.Interop.PowerPoint.Slide slide             = application.ActiveWindow.Selection.SlideRange[1];
                Microsoft.Office.Interop.PowerPoint.Shape shape             = slide.Shapes.AddPicture(documentUrl, MsoTriState.msoFalse, MsoTriState.msoTrue, 00, 00);

                float left       = (application.ActivePresentation.SlideMaster.Width / 2) - (shape.Width / 2);
                float top        = (application.ActivePresentation.SlideMaster.Height / 2) - (shape.Height / 2);
                
                shape.Left = left;
                shape.Top  = top;
                Marshal.ReleaseComObject(shape);
                shape = null;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Inserts the merged document object.
        /// </summary>
        /// <param name="documentBytes">The document bytes.</param>
        /// <param name="fileType">Type of the file.</param>
        public void InsertMergedDocumentObject(Byte[] documentBytes, String fileType)
        {
            try
            {
                if (_fileMgr != null)
                {
                    // Copy doc bytes to file
                    String fileName = _fileMgr.GetFileName(fileType);
                    File.WriteAllBytes(fileName, documentBytes);
                    InsertDocumentShapeObject(fileName, false);
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Inserts the downloaded image.
        /// </summary>
        /// <param name="documentBytes">The document bytes.</param>
        /// <param name="fileType">Type of the file.</param>
        public void InsertDownloadedImage(Byte[] documentBytes, String fileType)
        {
            try
            {
                if (_fileMgr != null)
                {
                    // Copy doc bytes to file
                    String fileName = _fileMgr.GetFileName(fileType);
                    File.WriteAllBytes(fileName, documentBytes);
                    InsertImage(fileName);
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Inserts the downloaded pdf object.
        /// </summary>
        /// <param name="documentBytes">The document bytes.</param>
        /// <param name="linkToFile">if set to <c>true</c> [link to file].</param>
        public void InsertDownloadedPdfObject(Byte[] documentBytes, Boolean linkToFile)
        {
            try
            {
                if (_fileMgr != null)
                {
                    // Copy doc bytes to file
                    String fileName = _fileMgr.GetFileName("pdf");
                    File.WriteAllBytes(fileName, documentBytes);
                    InsertDocumentShapeObject(fileName, linkToFile);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                _fileMgr.Cleanup();
            }
        }

        /// <summary>
        /// Opens the merged document.
        /// </summary>
        /// <param name="documentBytes">The document.</param>
        /// <param name="fileType">Type of the file.</param>
        public void OpenMergedDocument(Byte[] documentBytes, String fileType)
        {
            try
            {
                if (_fileMgr != null)
                {
                    String fileName = _fileMgr.GetFileName(fileType);
                    File.WriteAllBytes(fileName, documentBytes);
                    Process.Start(fileName);
                }
            }
            catch (Exception ex)
            {
                String fullStackTrace = BreezeLogHelper.GetFullStackTrace(ex);
                MessageBox.Show(String.Format(@"An error occurred trying to open/extract. Message: {0}. Detail: {1}.", ex.Message, fullStackTrace));
            }
        }

        /// <summary>
        /// Opens the document.
        /// </summary>
        /// <param name="documentUrl">The document URL.</param>
        /// <param name="fileType">Type of the file.</param>
        public void OpenDocument(String documentUrl, String fileType)
        {
            try
            {
                Uri documentUri;
                if (!Uri.TryCreate(documentUrl, UriKind.Absolute, out documentUri) ||
                    (documentUri.Scheme != Uri.UriSchemeHttp && documentUri.Scheme != Uri.UriSchemeHttps))
                {
                    throw new ArgumentException("The document address must be an absolute http or https URL.", "documentUrl");
                }
                Process.Start(documentUri.AbsoluteUri);
            }
            catch (Exception ex)
            {
                String fullStackTrace = BreezeLogHelper.GetFullStackTrace(ex);
                MessageBox.Show(String.Format(@"An error occurred trying to open/extract. Message: {0}. Detail: {1}.", ex.Message, fullStackTrace));
            }
        }

        /// <summary>
        /// Applications the after presentation open.
        /// </summary>
        /// <param name="document">The document.</param>
        void Application_AfterPresentationOpen(Presentation document)
        {
            if (_breezePanelControl != null)
            {
                if (UtilPowerpoint.UtilContentType.IsBreezeDocument(document))
                {
                    if (Globals.ThisAddIn.Application.Presentations.Count == 1)
                    {
                        _breezePanelControl.DocumentOpen(document.FullName);
                    }
                }
            }
        }
    }
}

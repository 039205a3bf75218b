namespace Lormevik.BreezePanel.Powerpoint2013
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using Microsoft.Office.Core;
    using Microsoft.Office.Tools.Ribbon;
    using Office = Microsoft.Office.Core;
    using PowerPoint = Microsoft.Office.Interop.PowerPoint;
    using Shared = BreezePanel.Shared;

    [Microsoft.VisualStudio.Tools.Applications.Runtime.StartupObjectAttribute(0)]
    [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
    public sealed partial class ThisAddIn : Microsoft.Office.Tools.AddInBase
    {
        private Microsoft.Office.Tools.CustomTaskPane _breezeTaskPane;
        private BreezePanelControl _breezePanelControl;
        private BreezePanel.Powerpoint2013.Objects.UtilFileManager _fileMgr;
        private PowerPoint.Presentation _vstoDoc;

        public bool SaveRequired = false;

        #region powerpoint events..

        private void ThisAddIn_Startup(object sender, System.EventArgs e)
        {
            _fileMgr = new BreezePanel.Powerpoint2013.Objects.UtilFileManager();
            Application.AfterPresentationOpen += new PowerPoint.EApplication_AfterPresentationOpenEventHandler(Application_AfterPresentationOpen);
        }

        private void ThisAddIn_Shutdown(object sender, System.EventArgs e)
        {
            if (_fileMgr != null)
            {
                _fileMgr.Cleanup();
            }
        }

        #endregion

        #region manager breezetaskpane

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
            catch (System.Runtime.InteropServices.COMException)
            { }
            catch (ObjectDisposedException) { }
        }

        /// <summary>
        /// Open Panel
        /// 1. Ribbon Button click
        /// 2. Creation or open of Breeze document
        /// </summary>
        public void OpenTaskPane()
        {
            ClearTaskPane();
            LoadBreezePanelControl();
            Globals.ThisAddIn.SaveRequired = false;
            _breezeTaskPane.Width = 340;
            _breezeTaskPane.Visible = true;
        }

        //This is called from OnDocumentOpen, and event method is called before System.Windows.Forms.WebBrowser is created
        //If panel control is not created manually, AssemblyVersion method in WebControl.cs is not invoken from js which is causing
        //infinte Spinner
        public void LoadBreezePanelControl()
        {
            _breezePanelControl = new BreezePanelControl();
            _breezePanelControl.Width = 340;
            _breezeTaskPane = Globals.ThisAddIn.CustomTaskPanes.Add(_breezePanelControl, "Breeze Panel");
        }



        public void AdjustTaskPaneWidth(int width)
        {
            _breezePanelControl.Width = width;
            _breezeTaskPane.Width = width;
        }

        #endregion

        public void InsertMergedDocument(byte[] documentBytes, string fileType)
        {
            PowerPoint.Presentation openedFile = null;
            try
            {
                if (_fileMgr != null)
                {
                    var fileName = _fileMgr.GetFileName(fileType);
                    System.IO.File.WriteAllBytes(fileName, documentBytes);

                    int slideIndex = Globals.ThisAddIn.Application.ActiveWindow.Selection.SlideRange[1].SlideIndex;

                    PowerPoint.Presentation activePresentation = this.Application.ActivePresentation;
                    openedFile = Globals.ThisAddIn.Application.Presentations.Open(fileName, Microsoft.Office.Core.MsoTriState.msoFalse,
                        Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoFalse);

                    int slideCount = 1;
                    foreach (PowerPoint.Slide s in openedFile.Slides)
                    {
                        s.Copy();
                        activePresentation.Slides.Paste(slideIndex + slideCount);
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(s);
                        slideCount++;
                    }
                    Clipboard.Clear();
                    openedFile.Close();
                    openedFile = null;
                }
            }
            catch (Exception) { }
            finally
            {
                // A failed copy or paste leaves the hidden presentation open.
                if (openedFile != null) openedFile.Close();
                _fileMgr.Cleanup();
            }
        }


        public void InsertDocumentShapeObject(string documentUrl, bool linkToFile)
        {
            try
            {
                Office.MsoTriState linktypeInput = linkToFile ? MsoTriState.msoTrue : MsoTriState.msoFalse;
                PowerPoint.Application app = Globals.ThisAddIn.Application;
                PowerPoint.Shape shape = ((PowerPoint.Slide)app.ActiveWindow.View.Slide).Shapes.AddOLEObject(0, 0, -1, -1,
                        "", documentUrl, Office.MsoTriState.msoFalse, string.Empty, 0, string.Empty, linktypeInput);

                float left = app.ActivePresentation.SlideMaster.Width / 2 - shape.Width / 2;
                float top = app.ActivePresentation.SlideMaster.Height / 2 - shape.Height / 2;

                shape.Left = left;
                shape.Top = top;
                shape.Select(Microsoft.Office.Core.MsoTriState.msoFalse);

                System.Runtime.InteropServices.Marshal.ReleaseComObject(shape);
                shape = null;
            }
            catch (Exception) { }
        }

        public void InsertImage(string documentUrl)
        {
            try
            {
                PowerPoint.Application app = Globals.ThisAddIn.Application;

                //add shape to slide
                PowerPoint.Shape shape = app.ActiveWindow.Selection.SlideRange[1].Shapes.AddPicture(documentUrl,
                    Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoTrue, 0, 0, -1, -1);

                //determine left and top
                float left = app.ActivePresentation.SlideMaster.Width / 2 - shape.Width / 2;
                float top = app.ActivePresentation.SlideMaster.Height / 2 - shape.Height / 2;

                //set left and top

                shape.Left = left;
                shape.Top = top;

                System.Runtime.InteropServices.Marshal.ReleaseComObject(shape);
                shape = null;
            }
            catch (Exception) { }
        }

        public void InsertMergedDocumentObject(byte[] documentBytes, string fileType)
        {
            try
            {
                
                if (_fileMgr != null)
                {
                    //extract
                    var fileName = _fileMgr.GetFileName(fileType);

                    System.IO.File.WriteAllBytes(fileName, documentBytes);

                    InsertDocumentShapeObject(fileName, false);
                }
            }
            catch (Exception)
            { }
        }

        public void InsertDownloadedImage(byte[] documentBytes, string fileType)
        {
            try
            {
                if (_fileMgr != null)
                {
                    //extract
                    var fileName =  _fileMgr.GetFileName(fileType);
                    
                    System.IO.File.WriteAllBytes(fileName, documentBytes);

                    InsertImage(fileName);
                }
            }
            catch (Exception)
            { }
        }

        public void InsertDownloadedPdfObject(byte[] documentBytes, bool linkToFile)
        {
            try
            {
                if (_fileMgr != null)
                {
                    var fileName =  _fileMgr.GetFileName("pdf");

                    System.IO.File.WriteAllBytes(fileName, documentBytes);                    

                    InsertDocumentShapeObject(fileName, linkToFile);
                    // A linked shape reads this file, so no cleanup may delete it.
                    if (linkToFile) _fileMgr.Files.Remove(fileName);
                }
            }
            catch (Exception) { }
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
                    var fileName =  _fileMgr.GetFileName(fileType);
                    
                    System.IO.File.WriteAllBytes(fileName, documentBytes);

                    System.Diagnostics.Process.Start(fileName);
                }
            }
            catch (Exception ex)
            {
                string fullErrorMessage = Shared.BreezeLogHelper.GetFullStackTrace(ex);
                MessageBox.Show(string.Format("An error occurred trying to open/extract. Message: {0}. Detail: {1}.", ex.Message, fullErrorMessage));
            }
        }

        public void OpenDocument(string documentUrl, string fileType)
        {
            try
            {
                Uri documentUri;
                if (!Uri.TryCreate(documentUrl, UriKind.Absolute, out documentUri)
                    || (documentUri.Scheme != Uri.UriSchemeHttp && documentUri.Scheme != Uri.UriSchemeHttps))
                {
                    throw new ArgumentException("The document address is not a web address.", "documentUrl");
                }

                System.Diagnostics.Process.Start(documentUri.AbsoluteUri);
            }
            catch (Exception ex)
            {
                string fullErrorMessage = Shared.BreezeLogHelper.GetFullStackTrace(ex);
                MessageBox.Show(string.Format("An error occurred trying to open/extract. Message: {0}. Detail: {1}.", ex.Message, fullErrorMessage));
            }
        }

        private void Application_AfterPresentationOpen(PowerPoint.Presentation document)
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

        #region "VSTO generated code"

        /// <summary>
        /// Internal startup method required by the VSTO Designer. 
        /// Do not modify the contents of this method with the code editor.
        /// </summary>
        private void InternalStartup()
        {
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
            this.Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
        }
        #endregion

        #region "VSTO designer generated code"

        internal Microsoft.Office.Tools.CustomTaskPaneCollection CustomTaskPanes;

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        internal PowerPoint.Application Application;

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        private object missing = System.Type.Missing;

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public ThisAddIn(Microsoft.Office.Tools.Factory factory, System.IServiceProvider serviceProvider)
            : base(factory, serviceProvider, "AddIn", "ThisAddIn")
        {
            Globals.Factory = factory;
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        protected override void Initialize()
        {
            base.Initialize();
            this.Application = this.GetHostItem<PowerPoint.Application>(typeof(PowerPoint.Application), "Application");
            Globals.ThisAddIn = this;
            System.Windows.Forms.Application.EnableVisualStyles();
            this.InitializeCachedData();
            this.InitializeControls();
            this.InitializeComponents();
            this.InitializeData();
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        protected override void FinishInitialization()
        {
            this.InternalStartup();
            this.OnStartup();
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        protected override void InitializeDataBindings()
        {
            this.BeginInitialization();
            this.BindToData();
            this.EndInitialization();
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeCachedData()
        {
            if (this.DataHost == null)
            {
                return;
            }
            if (this.DataHost.IsCacheInitialized)
            {
                this.DataHost.FillCachedData(this);
            }
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeData()
        {
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private void BindToData()
        {
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        private void StartCaching(string MemberName)
        {
            this.DataHost.StartCaching(this, MemberName);
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        private void StopCaching(string MemberName)
        {
            this.DataHost.StopCaching(this, MemberName);
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        private bool IsCached(string MemberName)
        {
            return this.DataHost.IsCached(this, MemberName);
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private void BeginInitialization()
        {
            this.BeginInit();
            this.CustomTaskPanes.BeginInit();
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private void EndInitialization()
        {
            this.CustomTaskPanes.EndInit();
            this.EndInit();
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeControls()
        {
            this.CustomTaskPanes = Globals.Factory.CreateCustomTaskPaneCollection(null, null, "CustomTaskPanes", "CustomTaskPanes", this);
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeComponents()
        {
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        private bool NeedsFill(string MemberName)
        {
            return this.DataHost.NeedsFill(this, MemberName);
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        protected override void OnShutdown()
        {
            ((System.IDisposable)this.CustomTaskPanes).Dispose();
            base.OnShutdown();
        }

        #endregion
    }
}

namespace Lormevik.BreezePanel.Powerpoint2013
{
    using Microsoft.VisualStudio.Tools;
    using Microsoft.VisualStudio.Tools.Applications.Runtime;
    using Microsoft.Office.Interop.PowerPoint;
    using Microsoft.Office.Core;
    using System;
    using Microsoft.Office.Tools.Ribbon;
    using System.Runtime.InteropServices;
    using System.Diagnostics;
    using System.Windows.Forms;

/// <summary>
/// COM event interface for a web browser control's events; only NavigateError is declared, so only
/// that event, DispId 0x10f, is mapped here. The GUID and dispatch type must match the browser's
/// event interface or no events arrive.
/// </summary>
[System.Runtime.InteropServices.ComImport, System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden), System.Runtime.InteropServices.Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D"), System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    public interface DWebBrowserEvents2
    {
        /// <summary>
        /// The in/out cancel flag lets a handler stop the browser from going on after the error.
        /// </summary>
        [System.Runtime.InteropServices.DispId(0x10f)]
        void NavigateError([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pDisp, [System.Runtime.InteropServices.In] ref object URL, [System.Runtime.InteropServices.In] ref object frame, [System.Runtime.InteropServices.In] ref object statusCode, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out] ref bool cancel);
    }



    public delegate void WebBrowserNavigateErrorEventHandler(object sender, WebBrowserNavigateErrorEventArgs e);

    [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
    internal sealed class ThisRibbonCollection : Microsoft.Office.Tools.Ribbon.RibbonCollectionBase
    {
        internal ThisRibbonCollection(Microsoft.Office.Tools.Ribbon.RibbonFactory factory)
            : base(factory)
        {
        }

        /// <summary>
        /// Typed access to the ribbon held by this collection.
        /// </summary>
        internal Lormevik.BreezePanel.Powerpoint2013.BreezeRibbon BreezeRibbon
        {
            get
            {
                return base.GetRibbon<Lormevik.BreezePanel.Powerpoint2013.BreezeRibbon>();
            }
        }
    }
}

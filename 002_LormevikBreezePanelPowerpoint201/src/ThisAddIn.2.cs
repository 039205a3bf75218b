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

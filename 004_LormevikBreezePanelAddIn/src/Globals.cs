/*
 * Holds the add-in instance and the ribbon collection as static members that the rest of the
 * add-in reaches through Globals.
 */
using System;
using Microsoft.Office.Interop.Word;

namespace Lormevik.BreezePanel.AddIn
{
    [System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.
        GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
    internal sealed class Globals
    {
        private static ThisAddIn _ThisAddIn;

        private static ThisRibbonCollection _ThisRibbonCollection;

        private Globals()
        {}

        internal static ThisAddIn ThisAddIn
        {
            get { return _ThisAddIn; }
            // The add-in can be set once. A second assignment throws NotSupportedException.
            set
            {
                if ((_ThisAddIn == null))
                {
                    _ThisAddIn = value;
                }
                else
                {
                    throw new System.NotSupportedException();
                }
            }
        }

        internal static ThisRibbonCollection Ribbons
        {
            get
            {
                // The ribbon collection is created on the first read and reused afterwards.
                if ((_ThisRibbonCollection == null))
                {
                    _ThisRibbonCollection = new ThisRibbonCollection();
                }
                return _ThisRibbonCollection;
            }
        }

    }
}

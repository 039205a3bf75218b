using Microsoft.Office.Tools.Ribbon;

namespace Lormevik.BreezePanel.Excel2013 {
    [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal sealed class ThisRibbonCollection : RibbonReadOnlyCollection {
        internal BreezeRibbon BreezeRibbon {
            get { return this.GetRibbon<BreezeRibbon>(); }
        } 

        public ThisRibbonCollection() { }
    }

    [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal sealed class Globals {
        private Globals() { }

        private static ThisAddIn _ThisAddIn;
        internal static ThisAddIn ThisAddIn {
            get { return _ThisAddIn; }
            set {
                if (_ThisAddIn == null) _ThisAddIn = value;
                else throw new System.NotSupportedException();
            }
        }
        private static ThisRibbonCollection _ThisRibbonCollection;
        internal static ThisRibbonCollection Ribbons {
            get {
                if (_ThisRibbonCollection == null) _ThisRibbonCollection = new ThisRibbonCollection();
                return _ThisRibbonCollection;
            }
        }
    }
}

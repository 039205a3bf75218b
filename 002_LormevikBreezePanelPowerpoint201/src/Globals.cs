/*
 * Holds static references for the add-in: its instance and the Office tools factory, each of which
 * can be assigned only once, plus a ribbon collection built on first read. Ribbons depends on
 * Factory having been set, since it builds the collection from the factory's ribbon factory.
 */
#pragma warning disable 1591

namespace Lormevik.BreezePanel.Powerpoint2013 {
    using System;
    using Microsoft.Office.Tools.Ribbon;
    
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
    internal sealed class Globals {
        
        private Globals() {
        }


        private static global::Lormevik.BreezePanel.Powerpoint2013.ThisAddIn _ThisAddIn;
        
        internal static global::Lormevik.BreezePanel.Powerpoint2013.ThisAddIn ThisAddIn {
            get {
                return _ThisAddIn;
            }
            set {
                // A second assignment throws NotSupportedException even when it passes the same
                // object; assigning null while unset leaves the slot open for a later value.
                if ((_ThisAddIn == null)) {
                    _ThisAddIn = value;
                    return;
                }
                throw new System.NotSupportedException();
            }
        }
        
        private static global::Microsoft.Office.Tools.Factory _factory;
        
        internal static global::Microsoft.Office.Tools.Factory Factory {
            get {
                return _factory;
            }
            set {
                if ((_factory == null)) {
                    _factory = value;
                    return;
                }
                throw new System.NotSupportedException();
            }
        }
        
        private static global::Lormevik.BreezePanel.Powerpoint2013.ThisRibbonCollection _ThisRibbonCollection;
        
        internal static ThisRibbonCollection Ribbons {
            get {
                // Created on first access and reused afterwards; reading this before Factory is
                // assigned fails with a NullReferenceException.
                if ((_ThisRibbonCollection == null)) {
                    _ThisRibbonCollection = new ThisRibbonCollection(Factory.GetRibbonFactory());
                }
                return _ThisRibbonCollection;
            }
        }
    }
}

#pragma warning restore 1591

/*
 * Gives the rest of the add-in static access to the running ThisAddIn instance and to a ribbon
 * collection. ThisAddIn.Initialize assigns the instance, and later code such as the ribbon button
 * handler reads it back through Globals.ThisAddIn.
 */
namespace Lormevik.BreezePanel.Word2013
{
    using System;
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "9.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal sealed class Globals {
        
        /// <summary>
        /// The private constructor keeps the class from being instantiated, so only its static
        /// members are used.
        /// </summary>
        private Globals() {
        }
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "9.0.0.0")]
        private static ThisAddIn _ThisAddIn;

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "9.0.0.0")]
        private static ThisRibbonCollection _ThisRibbonCollection;

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "9.0.0.0")]
        internal static ThisAddIn ThisAddIn {
            get {
                // Reads null until ThisAddIn.Initialize has assigned the instance.
                return _ThisAddIn;
            }
            set {
                // Only the first assignment is kept; any later one throws, so the instance cannot
                // be replaced once set.
                if ((_ThisAddIn == null)) {
                    _ThisAddIn = value;
                }
                else {
                    throw new System.NotSupportedException();
                }
            }
        }
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "9.0.0.0")]
        internal static ThisRibbonCollection Ribbons {
            get {
                // The collection is created on the first read, and every later read returns that
                // same object.
                if ((_ThisRibbonCollection == null)) {
                    _ThisRibbonCollection = new ThisRibbonCollection();
                }
                return _ThisRibbonCollection;
            }
        }
    }
}

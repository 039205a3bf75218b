/*
 * Exposes the add-in's BreezeRibbon through a read-only ribbon collection; each property read
 * fetches the instance from the base collection by its type.
 */
namespace Lormevik.BreezePanel.AddIn
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "9.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal sealed class ThisRibbonCollection : Microsoft.Office.Tools.Ribbon.RibbonReadOnlyCollection {
        
        internal BreezeRibbon BreezeRibbon {
            get {
                return this.GetRibbon<BreezeRibbon>();
            }
        }

        public ThisRibbonCollection() {
        }
    }
}

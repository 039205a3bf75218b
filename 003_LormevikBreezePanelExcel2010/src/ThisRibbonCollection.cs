namespace Lormevik.BreezePanel.Excel2010
{
    [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal sealed class ThisRibbonCollection : Microsoft.Office.Tools.Ribbon.RibbonReadOnlyCollection
    {
        internal BreezeRibbon BreezeRibbon
        {
            get { return this.GetRibbon<BreezeRibbon>(); }
        }

        public ThisRibbonCollection()
        {
        }
    }
}

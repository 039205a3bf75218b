namespace Lormevik.BreezePanel.Word2007
{
    partial class ThisAddIn
    {
    }
}

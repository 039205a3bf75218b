// Stand-in for Office's PowerPoint interop (Microsoft.Office.Interop.PowerPoint), which needs PowerPoint itself.
namespace Microsoft.Office.Interop.PowerPoint
{
    public class Application
    {
    }
}

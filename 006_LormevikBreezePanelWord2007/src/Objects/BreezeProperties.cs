/*
 * A serializable holder whose constructor creates its AllocationSettings, so Allocations starts
 * non-null.
 */
namespace Lormevik.BreezePanel.Word2007.Objects
{
    [System.Serializable()]
    public class BreezeProperties
    {
        public AllocationSettings Allocations;

        public BreezeProperties()
        {
            Allocations = new AllocationSettings();
        }
    }
}

using System;
using System.Xml.Serialization;

namespace Lormevik.BreezePanel.AddIn.Objects
{
    [Serializable]
    public class BreezeProperties
    {
        public AllocationSettings Allocations;

        /// <summary>
        /// Allocations starts with default settings, so it is not null here.
        /// </summary>
        public BreezeProperties()
        {
            Allocations = new AllocationSettings();
        }
    }
}

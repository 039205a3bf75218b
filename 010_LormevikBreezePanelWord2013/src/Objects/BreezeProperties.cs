/*
 * Serializable settings whose constructor creates the allocation settings, so Allocations starts
 * non-null, including under XML deserialization. Both lock flags default to true.
 */
using System;
using System.ComponentModel.Design;
using System.Xml.Serialization;

namespace Lormevik.BreezePanel.Word2013.Objects
{
    [Serializable]
    public class BreezeProperties
    {
        public BreezeProperties()
        {
            Allocations = new AllocationSettings();
        }

        public AllocationSettings Allocations;
    }

    [Serializable]
    public class AllocationSettings
    {
        [XmlElement]
        public bool LockDocument = true;

        [XmlElement]
        public bool LockStyling = true;
    }

}

/*
 * XML-serializable allocation options; document locking and styling locking both default to on.
 */
using System;
using System.Xml.Serialization;

namespace Lormevik.BreezePanel.AddIn.Objects
{
    [Serializable]
    public class AllocationSettings
    {
        [XmlElement]
        public Boolean LockDocument = true;

        [XmlElement]
        public Boolean LockStyling = true;
    }
}

/*
 * Two XML-serialized flags, each true unless set or read as false.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace Lormevik.BreezePanel.Word2007.Objects
{
	[Serializable]
	public class AllocationSettings
	{
		[XmlElement]
		public bool LockDocument = true;

		[XmlElement]
		public bool LockStyling = true;
	}
}

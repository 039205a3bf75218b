using System.IO;
using System.Xml.Serialization;

namespace Lormevik.BreezePanel.Shared
{
    public static class Serialiser
    {
        /// <summary>
        /// Reads an object of type T from the XML that XmlSerializer wrote for it.
        /// </summary>
        public static T DeserializeString<T>(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}

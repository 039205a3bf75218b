/*
 * Reads and writes the document's custom XML parts, each found by the base name of its root
 * element. The named GetProperties returns the raw XML of the first matching part. The
 * BreezeProperties overload deserializes the "BreezeProperties" part, and SaveProperties replaces
 * every part with a given root name by one new part.
 */
using System;
using System.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Lormevik.BreezePanel.Shared;
using Lormevik.BreezePanel.Word2013.Objects;

namespace Lormevik.BreezePanel.Word2013.UtilWord
{
    public static class UtilCustomXml
    {
        /// <summary>
        /// Returns an empty string when no part's root element has this name.
        /// </summary>
        public static string GetProperties(Document document, string name)
        {
            foreach (CustomXMLPart xmlPart in document.CustomXMLParts.Cast<CustomXMLPart>().ToList())
            {
                if (xmlPart.DocumentElement.BaseName == name)
                {
                    return xmlPart.XML;
                }
            }
            return string.Empty;
        }

        public static BreezeProperties GetProperties(Document document)
        {
            // The empty default is returned when the document has no BreezeProperties part.
            BreezeProperties breezeProperties = new BreezeProperties();

            string property = GetProperties(document, "BreezeProperties");
            if (string.IsNullOrEmpty(property) == false)
            {
                breezeProperties = Serialiser.DeserializeString<BreezeProperties>(property);
            }

            return breezeProperties;
        }

        public static void SaveProperties(Document document, string name, string value)
        {
            try
            {
                // The parts are copied into a list first, so deleting a matching part does not
                // disturb the loop over them.
                foreach (CustomXMLPart xmlPart in document.CustomXMLParts.Cast<CustomXMLPart>().ToList())
                {
                    if (xmlPart.DocumentElement.BaseName == name)
                    {
                        xmlPart.Delete();
                    }
                }
                // The new part is added even when nothing was deleted. Saving twice under the same
                // root name still leaves a single part.
                document.CustomXMLParts.Add(value);
            }
            catch (Exception exception)
            {
                BreezeLogHelper.Error(exception);
            }
        }
    }
}

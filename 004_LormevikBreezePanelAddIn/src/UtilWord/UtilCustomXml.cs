/*
 * Reads and replaces custom XML parts in a Word document, matching each part by the base name of
 * its root element. The typed overload deserializes the "BreezeProperties" part.
 */
using System;
using System.Linq;
using Lormevik.BreezePanel.AddIn.Objects;
using Microsoft.Office.Interop.Word;
using Office = Microsoft.Office.Core;
using Microsoft.Office.Core;
using Lormevik.BreezePanel.Shared;

namespace Lormevik.BreezePanel.AddIn.UtilWord
{
    /// <summary>
    /// This class provides utility methods to allow accessing and saving properties in CustomXmlData to 
    /// a Word document in the form of serialised xml.
    /// </summary>
    public static class UtilCustomXml
    {
        /// <summary>
        /// Returns the XML of the first matching part, or an empty string when none matches.
        /// </summary>
        public static string GetProperties(Microsoft.Office.Interop.Word.Document document, string name)
        {
            foreach (Office.CustomXMLPart part in document.CustomXMLParts.Cast<Office.CustomXMLPart>().ToList())
            {
                if (part.DocumentElement.BaseName == name)
                {
                    return part.XML;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// With no matching part, a new BreezeProperties is returned instead of null.
        /// </summary>
        public static BreezeProperties GetProperties(Microsoft.Office.Interop.Word.Document document)
        {
            var properties = new BreezeProperties();
            var xml = GetProperties(document, "BreezeProperties");
            if (!string.IsNullOrEmpty(xml))
            {
                properties = Shared.Serialiser.DeserializeString<BreezeProperties>(xml);
            }

            return properties;

        }

        /// <summary>
        /// Deletes every part whose root matches name, then adds value as a new part, so name
        /// governs only the deletion. The parts are copied to a list first so that deleting does
        /// not change the sequence being walked. Errors are logged, not thrown; if the add fails,
        /// the old parts are already gone.
        /// </summary>
        public static void SaveProperties(Microsoft.Office.Interop.Word.Document document, string name, string value)
        {
            try
            {
                //delete old version
                foreach (Office.CustomXMLPart part in document.CustomXMLParts.Cast<Office.CustomXMLPart>().ToList())
                {
                    if (part.DocumentElement.BaseName == name)
                    {
                        part.Delete();
                    }
                }

                //add new version
                document.CustomXMLParts.Add(value, Type.Missing);
            }
            catch (Exception ex)
            {
                BreezeLogHelper.Error(ex);
            }
        }
    }
}

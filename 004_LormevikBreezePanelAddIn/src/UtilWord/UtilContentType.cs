/*
 * Reads a named content-type property from a Word document's metadata. A document counts as one of
 * this add-in's documents when its "Project ID" property is not empty. The lookup walks the
 * content-type properties and returns the value of the first one whose name matches exactly. It
 * returns an empty string when the name is absent, the value is null or any error occurs, so
 * callers only need to test for emptiness.
 */
using System;
using Microsoft.Office.Interop.Word;
using Lormevik.BreezePanel.Shared;
using _Document = Microsoft.Office.Interop.Word._Document;

namespace Lormevik.BreezePanel.AddIn.UtilWord
{
    public class UtilContentType
    {
        /// <summary>
        /// Returns true only when the "Project ID" value is non-empty, so a read failure counts as
        /// false.
        /// </summary>
        public static bool IsBreezeDocument(Document document)
        {
            string version = GetContentTypeProperty(document, "Project ID");

            return !string.IsNullOrEmpty(version);
        }

        /// <summary>
        /// Gets a metacontent property for a document based on the conditional property name.
        /// </summary>
        /// <param name="document"></param>
        /// <param name="condName"></param>
        /// <returns></returns>
        public static string GetContentTypeProperty(Document document, string condName)
        {
            try
            {
                if (((_Document) document).ContentTypeProperties != null)
                {
                    Microsoft.Office.Core.MetaProperties contentTypeProperties =
                        ((_Document) document).ContentTypeProperties;
                    foreach (Microsoft.Office.Core.MetaProperty ctprop in contentTypeProperties)
                    {
                        // An exception while reading one property's Name or Value is ignored, and
                        // the loop moves on to the next property. The name comparison is
                        // case-sensitive.
                        try
                        {
                            if (ctprop.Name == condName)
                            {
                                if (ctprop.Value == null) return string.Empty;
                                return ctprop.Value.ToString();
                            }
                        }
                            // ReSharper disable once EmptyGeneralCatchClause
                        catch
                        {
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure while reaching the property collection is logged and falls through to
                // the empty result.
                BreezeLogHelper.Error(ex);
            }

            return string.Empty;
        }
    }
}

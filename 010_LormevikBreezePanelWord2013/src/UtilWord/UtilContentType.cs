/*
 * Decides whether a Word document counts as a Breeze document by looking up a named content type
 * property. IsBreezeDocument asks GetContentTypeProperty for "Project ID" and returns true only
 * when a non-empty value comes back.
 */
using System.Web;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Lormevik.BreezePanel.Shared;

namespace Lormevik.BreezePanel.Word2013.UtilWord
{
    public class UtilContentType
    {
        public static bool IsBreezeDocument(Document document)
        {
            string value = GetContentTypeProperty(document, "Project ID");

            if (string.IsNullOrEmpty(value) == true) { return false; }
            return true;
        }

        /// <summary>
        /// Returns the value of the first content type property whose name equals condName exactly.
        /// It returns an empty string when the value is null, when no property matches, or when
        /// reading the collection fails.
        /// </summary>
        public static string GetContentTypeProperty(Document document, string condName)
        {
            try
            {
                if (document.ContentTypeProperties != null)
                {
                    MetaProperties metaProperties = document.ContentTypeProperties;
                    foreach (MetaProperty tp in metaProperties)
                    {
                        // A property that throws while being read is skipped, and the search goes
                        // on to the next one.
                        try
                        {
                            if (tp.Name == condName)
                            {
                                if (tp.Value == null)
                                {
                                    return string.Empty;
                                }
                                return tp.Value.ToString();
                            }
                        }
                        catch { }
                    }
                }
            }
            catch (System.Exception exception)
            {
                // Failures reading the property collection are logged and not rethrown, so the
                // caller always gets a string.
                BreezeLogHelper.Error(exception);
            }
            return string.Empty;
        }
    }
}

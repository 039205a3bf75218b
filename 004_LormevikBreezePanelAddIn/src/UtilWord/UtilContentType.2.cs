using System;
using WordApplication = Microsoft.Office.Interop.Word.Application;
using WordDocument = Microsoft.Office.Interop.Word.Document;
using Microsoft.Office.Interop.Word;
using Lormevik.BreezePanel.Shared;
using Microsoft.Office.Core;
using Microsoft.Office.Tools.Word;

namespace Lormevik.BreezePanel.AddIn.UtilWord
{
    /// <summary>
    /// This class provides utilty methods to allow the content type properties of a Word document to be inspected.
    /// </summary>
    public class UtilContentType
    {
        /// <summary>
        /// A document counts only when its "Project ID" content-type property has a value. A
        /// missing property or a failure while reading gives false.
        /// </summary>
        public static bool IsBreezeDocument(Microsoft.Office.Interop.Word.Document document)
        {
            var projectId = GetContentTypeProperty(document, "Project ID");
            if (string.IsNullOrEmpty(projectId))
            {
                return false;
            }

            return true;
        }

        public static string GetContentTypeProperty(Microsoft.Office.Interop.Word.Document document, string condName)
        {
            try
            {
                if (document.ContentTypeProperties != null)
                {
                    var contentTypeProperties = document.ContentTypeProperties;

                    // The first property whose name matches exactly, case included, is returned,
                    // and a null value becomes an empty string.
                    foreach (Microsoft.Office.Core.MetaProperty prop in contentTypeProperties)
                    {
                        // A failure on one property is ignored so the rest are still checked.
                        try
                        {
                            if (prop.Name == condName)
                            {
                                return prop.Value == null ? string.Empty : prop.Value.ToString();
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BreezeLogHelper.Error(ex);
            }

            //default no access to content type info, do not show Breeze Panel
            return string.Empty;
        }
    }
}

/*
 * Reads the content-type metadata properties of a PowerPoint presentation and uses a "Project ID"
 * value to decide whether the presentation belongs to Breeze.
 */
using System;

using Microsoft.Office.Interop.PowerPoint;
using Lormevik.BreezePanel.Shared;

namespace Lormevik.BreezePanel.Powerpoint2013.UtilPowerpoint
{
    public class UtilContentType
    {
        public static bool IsBreezeDocument(Presentation document)
        {
            string contentTypeProperty = GetContentTypeProperty(document, "Project ID");
            if (string.IsNullOrEmpty(contentTypeProperty))
            {
                return false;
            }
            return true;
        }

        public static string GetContentTypeProperty(Presentation document, string condName)
        {
            try
            {
                // A missing property, a null value and any error all come back as an empty string,
                // so callers cannot tell these cases apart.
                if (document.ContentTypeProperties != null)
                {
                    Microsoft.Office.Core.MetaProperties properties = document.ContentTypeProperties;

                    foreach (Microsoft.Office.Core.MetaProperty property in properties)
                    {
                        // An error on a single property is swallowed so the scan moves on; errors
                        // reading the collection itself are logged in the outer catch.
                        try
                        {
                            // Names are compared exactly, case included, and the first match wins.
                            if (property.Name == condName)
                            {
                                if (property.Value == null)
                                {
                                    return string.Empty;
                                }
                                return property.Value.ToString();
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

            return string.Empty;
        }
    }
}

/*
 * Reads a workbook's content type properties by name and uses them to decide whether the workbook
 * is a Breeze document. GetContentTypeProperty scans the MetaProperties collection and returns the
 * first property whose name matches exactly. It returns an empty string when nothing matches, the
 * value is null or an error occurs. IsBreezeDocument relies on that empty-string convention for
 * its "Project ID" check.
 */
using System;
using Excel = Microsoft.Office.Interop.Excel;
using Lormevik.BreezePanel.Excel2010.UtilExcel;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Core;
using Lormevik.BreezePanel.Shared;

namespace Lormevik.BreezePanel.Excel2010.UtilExcel
{
    public class UtilContentType
    {
        
        
            public static bool IsBreezeDocument(Excel.Workbook document)
            {
                // An empty result can mean a missing property, a null value or a failed lookup,
                // and each of these yields false.
                string docProjectId = GetContentTypeProperty(document, "Project ID");

                if (String.IsNullOrEmpty(docProjectId))
                {
                    return false;
                }

                return true;
            }

            public static string GetContentTypeProperty(Excel.Workbook document, string condName)
            {

                try
                {
                    if (document.ContentTypeProperties != null)
                    {
                        MetaProperties docMergedProperties = document.ContentTypeProperties;
                        foreach (MetaProperty oProp in docMergedProperties)
                        {
                            // A property that throws while being read is skipped, so the search
                            // goes on through the rest of the collection.
                            try
                            {
                                // The comparison is ordinal and case-sensitive, so "project id"
                                // would not match.
                                if (oProp.Name == condName)
                                {
                                    if (oProp.Value == null)
                                    {
                                        return string.Empty;
                                    }
                                    else
                                    {
                                        return oProp.Value.ToString();
                                    }
                                }
                            }
                            catch { }
                        }
                    }
                }
                catch (Exception Ex)
                {
                    // Failures outside the per-property handler are logged here, and control falls
                    // through to return an empty string.
                    BreezeLogHelper.Error(Ex);
                }
                return string.Empty;
            }


     

       


     
    }
}

/*
 * Helpers for the workbook the add-in is working with: GetActiveDocumentUrl returns the full name
 * of the protected-view workbook when one is active, otherwise of the active workbook, and returns
 * an empty string if that name is not an absolute URI; IsEmbeddedDocument treats a workbook
 * without a path as embedded.
 */
using System;
using Excel = Microsoft.Office.Interop.Excel;
using Microsoft.Office.Interop.Excel;


namespace Lormevik.BreezePanel.Excel2010.UtilExcel
{
   public static class UtilDocument
    {
        
            public static string GetActiveDocumentUrl()
            {
                string result = string.Empty;
                try
                {
                    // Protected view is checked first because a workbook opened there is reached
                    // through the protected-view window rather than through ActiveWorkbook.
                    if (Globals.ThisAddIn.Application.ActiveProtectedViewWindow == null)
                    {
                        result = Globals.ThisAddIn.Application.ActiveWorkbook.FullName;
                    }
                    else
                    {
                        result = Globals.ThisAddIn.Application.ActiveProtectedViewWindow.Workbook.FullName;
                    }
                    // The Uri is built only as a check: a plain local name that does not parse as
                    // an absolute URI throws here. Any exception, such as one from a missing
                    // active workbook, ends with an empty result.
                    Uri uri = new Uri(result);
                }
                catch
                {
                    result = string.Empty;
                }
                return result;
            }

            public static bool IsEmbeddedDocument(Excel.Workbook document)
            {
                // A path of null or zero length counts as embedded, so an unsaved new workbook is
                // reported the same way.
                if (document.Path == null || document.Path.Length == 0)
                {
                    return true;
                }
                return false;
            }


        
    }
}

/*
 * Reports where the active workbook is stored. It returns its full name only when that parses as a
 * URI, and treats a workbook with no saved path as embedded.
 */
namespace Lormevik.BreezePanel.Excel2007.UtilExcel
{
    using System;
    using Microsoft.Office.Interop.Excel;

    public static class UtilDocument
    {
        public static string GetActiveDocumentUrl()
        {
            var url = string.Empty;
            try
            {
                url = Globals.ThisAddIn.Application.ActiveWorkbook.FullName;
                // The Uri is built only as a check. A relative full name, or no active workbook,
                // throws here and yields an empty string.
                Uri uri = new Uri(url);
            }
            catch
            {
                url = string.Empty;
            }

            return url;
        }

        public static bool IsEmbeddedDocument(Workbook document)
        {
            if (document.Path == null || document.Path.Length == 0)
            {
                return true;
            }

            return false;
        }
    }
}

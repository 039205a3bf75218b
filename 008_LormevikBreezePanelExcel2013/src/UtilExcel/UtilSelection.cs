/*
 * Reads the active Excel selection as text: several cells are joined together, a single cell's
 * value is converted, and any selection that is not a range gives an empty string. The text is
 * then cut at its first period and first carriage return, and ampersands are removed.
 */
using System;
using System.Linq;
using System.Dynamic;
using Microsoft.Office.Interop.Excel;
using Office = Microsoft.Office.Core;

namespace Lormevik.BreezePanel.Excel2013.UtilExcel
{
    public static class UtilSelection
    {
         #region GetTextSelection
        
         public static string GetTextSelection()
         {
             string str = string.Empty;

             Range rng = Globals.ThisAddIn.Application.Selection as Range;

             if (rng != null)
             {
                 // Multi-cell values are joined with no separator, so cells "ab" and 12 give
                 // "ab12".
                 if (rng.Cells.Count > 1)
                 {
                     foreach (Range cell in rng)
                     {
                         str = (string)str + Convert.ToString(cell.Cells.Value2);
                     }
                 }
                 else if (rng.Cells.Count == 0)
                 {
                     str = string.Empty;
                 }
                 else
                 {
                     // Value2 returns the raw value, without currency or date formatting.
                     dynamic val = rng.Cells.Value2;
                     str = Convert.ToString(val);
                 }
             }
             else
             {
                 str = string.Empty;
             }

             if (str == null)
             {
                 str = string.Empty;
             }

             if (!string.IsNullOrEmpty(str))
             {
                 // Cutting at the first period turns 3.75 into "3", but also turns text like "a.b"
                 // into "a".
                 if (str.Contains('.'))
                 {
                     int pos = str.IndexOf('.');
                     str = str.Substring(0, pos);
                 }
                 if (str.Contains("\r"))
                 {
                     int pos = str.IndexOf("\r", StringComparison.CurrentCulture);
                     str = str.Substring(0, pos);
                 }
                 if (str.Contains("&"))
                 {
                     str = str.Replace("&", ""); 
                 }
             }
             return str;
         }

         #endregion GetTextSelection 
    }
}

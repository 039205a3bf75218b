/*
 * Reads the current Excel selection as a single string. A multi-cell selection has its cell values
 * joined, and the result is cut at the first period or carriage return, with ampersands removed.
 */
using System.Diagnostics.CodeAnalysis;

namespace Lormevik.BreezePanel.Excel2007.UtilExcel
{
    #region Using Directives

    using System;
    using System.Linq;
    using Microsoft.Office.Interop.Excel;

    #endregion

    public static class UtilSelection
    {
        #region Public Methods

        public static string GetTextSelection()
        {            
            var selection = string.Empty;
            var sel = Globals.ThisAddIn.Application.Selection as Range;

            if (sel != null)
            {
                // With several cells, each cell's value is appended in enumeration order with no
                // separator, so cells holding "Jan" and "Feb" give "JanFeb".
                if (sel.Cells.Count > 1)
                {
                    foreach (Range c in sel)
                    {
                        selection = selection + System.Convert.ToString(c.Cells.Value2);
                    }
                }
                else if (sel.Cells.Count == 0)
                {
                    selection = string.Empty;
                }
                else
                {
                    selection = System.Convert.ToString(sel.Cells.Value2);
                }            
            }
            else
            {
                selection = string.Empty;
            }

            if (selection == null)
            {
                selection = string.Empty;
            }

            // Trimming runs only on non-empty text. An empty selection or empty cell returns an
            // empty string.
            if(!string.IsNullOrEmpty(selection))
            {
                // Only the text before the first period is kept, so the value 12.75 becomes "12"
                // and "v1.2" becomes "v1".
                if(selection.Contains('.'))
                {
                    int i = selection.IndexOf('.');
                    selection = selection.Substring(0,i);
                }

                // Text after the first carriage return is dropped, for example the second line of
                // a multi-line cell.
                if (selection.Contains("\r"))
                {
                    int i = selection.IndexOf("\r", StringComparison.CurrentCulture);
                    selection = selection.Substring(0,i);
                }

                if (selection.Contains("&"))
                {
                    selection = selection.Replace("&", "");
                }
            }

            return selection;
        }

        #endregion
    }
}

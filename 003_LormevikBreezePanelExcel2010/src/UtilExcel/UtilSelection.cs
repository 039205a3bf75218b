/*
 * Builds a short text from the current Excel selection. A multi-cell range joins every cell's
 * Value2 as text with no separator, and a single cell gives its own value. No range, zero cells or
 * a null result give an empty string. The result is then cut at its first period and at its first
 * carriage return, and every ampersand is removed. For example, cells holding 12.5 and "A&B" give
 * "12.5A&B" and then "12", so the cut can drop later cells entirely.
 */
using System;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using Excel = Microsoft.Office.Interop.Excel;

namespace Lormevik.BreezePanel.Excel2010.UtilExcel
{
    public static class UtilSelection
    {
        public static string GetTextSelection()
        {
            string textSelected = string.Empty;

            Range selectedRange = Globals.ThisAddIn.Application.Selection as Range;

            if (selectedRange != null)
            {
                if (selectedRange.Cells.Count > 1)
                {
                    // Enumerating a Range yields its cells one at a time; Convert.ToString turns
                    // an empty cell's null into an empty string.
                    foreach (Range rng in selectedRange)
                    {
                        textSelected += Convert.ToString(rng.Cells.Value2);
                    }
                }
                else if (selectedRange.Cells.Count == 0)
                {
                    textSelected = string.Empty;                   
                }
                else
                {
                    textSelected = Convert.ToString(selectedRange.Cells.Value2);
                }
            }
            else
            {
                textSelected = string.Empty;
            }

            ///// In case if other processing fails
            if (textSelected == null)
            {
                textSelected = string.Empty;
            }
            
            if (!string.IsNullOrEmpty(textSelected))
            {
                if (textSelected.Contains("."))
                {
                    // Only the text before the first period survives, so "a.b.c" becomes "a".
                    int positionInString = textSelected.IndexOf('.');
                    textSelected = textSelected.Substring(0, positionInString);
                }

                if (textSelected.Contains("\r"))
                {
                    int positionInString = textSelected.IndexOf("\r", StringComparison.CurrentCulture);
                    textSelected = textSelected.Substring(0, positionInString);
                }

                if (textSelected.Contains("&"))
                {
                    textSelected = textSelected.Replace("&", "");
                }
            }

            return textSelected;
        }        
    }
}

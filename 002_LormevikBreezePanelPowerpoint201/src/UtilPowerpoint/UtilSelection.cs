/*
 * Reads the text selected in the active PowerPoint window and trims it to its first sentence or
 * line.
 */
using System;
using System.Linq;
using Microsoft.Office.Interop.PowerPoint;

namespace Lormevik.BreezePanel.Powerpoint2013.UtilPowerpoint
{
    public static class UtilSelection
    {
        public static string GetTextSelection()
        {
            string text = string.Empty;
            try
            {
                // Any failure, such as a selection with no text range, leaves the text empty.
                text = Globals.ThisAddIn.Application.ActiveWindow.Selection.TextRange.Text;
            }
            catch (Exception)
            {
            }
            if (!string.IsNullOrEmpty(text))
            {
                // Contains(char) here comes from LINQ. The cut at the first period runs before the
                // cut at the first carriage return, so "Title\rBody. More" becomes "Title\rBody"
                // and then "Title".
                if (text.Contains('.'))
                {
                    int index = text.IndexOf('.');
                    text = text.Substring(0, index);
                }
                if (text.Contains("\r"))
                {
                    int index = text.IndexOf("\r", StringComparison.CurrentCulture);
                    text = text.Substring(0, index);
                }
            }
            return text;
        }

        public static bool IsTextSelected()
        {
            // With no text selected (nothing, a slide or a whole shape) the text range cannot be read.
            try
            {
                string text = Globals.ThisAddIn.Application.ActiveWindow.Selection.TextRange.Text;
                return (text != string.Empty);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}

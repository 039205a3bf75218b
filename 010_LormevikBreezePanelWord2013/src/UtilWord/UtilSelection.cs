/*
 * Reads facts about the current Word selection: its text, a title taken from its first line,
 * whether it is empty, and whether it is in a text box or holds shapes.
 * GetAllocationTitleSelection moves the selection to measure and extend it, then selects the
 * original range again before returning.
 */
using System;
using System.Linq;
using Microsoft.Office.Interop.Word;
using Lormevik.BreezePanel.Shared;

namespace Lormevik.BreezePanel.Word2013.UtilWord
{
    public static class UtilSelection
    {
        public static string GetTextSelection()
        {
            // A null selection text becomes an empty string.
            string text = Globals.ThisAddIn.Application.ActiveWindow.Selection.Text ?? string.Empty;
            return text;
        }

        /// <summary>
        /// Return complete title paragraph whatever selection give us
        /// </summary>
        public static string GetAllocationTitleSelection()
        {
            Range range = Globals.ThisAddIn.Application.ActiveWindow.Selection.Range;
            string text = string.Empty;

            if (ReferenceEquals(range, null) == false)
            {
                // Records the line number at the selection's start, then collapses to the end and
                // reads the line number there, to learn whether the selection spans lines.
                int from = range.Information[WdInformation.wdFirstCharacterLineNumber];
                Globals.ThisAddIn.Application.ActiveWindow.Selection.Collapse(WdCollapseDirection.wdCollapseEnd);
                int to = Globals.ThisAddIn.Application.ActiveWindow.Selection.Range.Information[WdInformation.wdFirstCharacterLineNumber];
                range.Select();

                // For a selection over several lines, the text runs from the selection start to
                // the end of that first line.
                if (from != to)
                {
                    Globals.ThisAddIn.Application.ActiveWindow.Selection.Collapse(WdCollapseDirection.wdCollapseStart);
                    Globals.ThisAddIn.Application.ActiveWindow.Selection.EndKey(WdUnits.wdLine, WdMovementType.wdExtend);
                    Range newRange = Globals.ThisAddIn.Application.ActiveWindow.Selection.Range;
                    text = newRange.Text;
                }
                else
                {
                    text = range.Text;
                }

                if (string.IsNullOrEmpty(text) == false)
                {
                    // Text is cut before the first dot at index 4 or later, so dots in the first
                    // four characters are ignored. Example: "1.2. Scope. More" gives Substring(4)
                    // " Scope. More", IndexOf('.') 6, and length 10, so the result is "1.2.
                    // Scope".
                    if (text.Length >= 5 && text.Substring(4).Contains('.'))
                    {
                        text = text.Substring(0, text.Substring(4).IndexOf('.') + 4);
                    }
                    else if (from == to)
                    {
                        text = range.Text;
                    }
                }
                
                // Selects the original range again, since the steps above moved it.
                range.Select();
            }
            return text;
        }

        public static bool IsTextSelected()
        {
            Range range = Globals.ThisAddIn.Application.ActiveWindow.Selection.Range;
            // A collapsed insertion point has End equal to Start, and it counts as no text
            // selected.
            int length = range.End - range.Start;

            if (length == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True when the selection lies in a text box's story rather than the document's text.
        /// </summary>
        public static bool IsSelectionInTextBox()
        {
            return Globals.ThisAddIn.Application.ActiveWindow.Selection.StoryType == WdStoryType.wdTextFrameStory;
        }

        /// <summary>
        /// Is shape selected
        /// </summary>
        public static bool IsShapeSelected()
        {
            // Floating shapes and inline shapes both count as a selected shape.
            if (Globals.ThisAddIn.Application.ActiveDocument.ActiveWindow.Selection.ShapeRange.Count != 0 ||
                Globals.ThisAddIn.Application.ActiveDocument.ActiveWindow.Selection.InlineShapes.Count != 0)
            {
                return true;
            }
            return false;
        }
    }
}

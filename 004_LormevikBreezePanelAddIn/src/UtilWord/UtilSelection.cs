/*
 * Reads and probes the active window's selection: its text, whether it holds real text or shapes,
 * and a short title for a new allocation. The title helper moves the selection while it searches,
 * then selects the original range again before returning, so callers find the selection unchanged.
 * IsShapeSelected is used inside that search and by the allocation checks.
 */
using System.Linq;
using System.Reflection;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;

namespace Lormevik.BreezePanel.AddIn.UtilWord
{
    public static class UtilSelection
    {
        public static string GetTextSelection()
        {
            var textSelection = Globals.ThisAddIn.Application.ActiveWindow.Selection.Text;

            //normalize empty selection values
            textSelection = (textSelection == null) ? string.Empty : textSelection;

            return textSelection;
        }

        public static string GetAllocationTitleSelection()
        {
            // The original range is kept so it can be selected again after the moves. The title
            // stays empty when there is no range.
            var currentPosition = Globals.ThisAddIn.Application.ActiveWindow.Selection.Range;
            var title = string.Empty;
            if(currentPosition != null)
            {
                // The line numbers of the first character before and after collapsing to the end
                // differ when the selection spans more than one line. That result decides between
                // searching line by line and using the selected text as it is.
                var beforeLengthCollapse = (int) currentPosition.get_Information(WdInformation.wdFirstCharacterLineNumber);
                // collapse to the end
                object collapseOptionBefore = WdCollapseDirection.wdCollapseEnd;
                Globals.ThisAddIn.Application.ActiveWindow.Selection.Collapse(ref collapseOptionBefore);
                var afterLengthCollapse =
                    (int)
                    Globals.ThisAddIn.Application.ActiveWindow.Selection.Range.get_Information(
                        WdInformation.wdFirstCharacterLineNumber);

                currentPosition.Select();
                //find out if we're collapsing inside a table or not

                if (beforeLengthCollapse != afterLengthCollapse) {

                    // collapse to the start
                    object collapseOption = WdCollapseDirection.wdCollapseStart;
                    // The search starts from the first line of the selection, extended to the end
                    // of that line.
                    Globals.ThisAddIn.Application.ActiveWindow.Selection.Collapse(ref collapseOption);
                    // extend to the end of the line
                    object units = WdUnits.wdLine;
                    object count = WdMovementType.wdExtend;
                    Globals.ThisAddIn.Application.ActiveWindow.Selection.EndKey(ref units, ref count);

                    var foundText = false;
                    // keep expanding until matching text found
                    do
                    {
                        // The search stops once the extended line passes the end of the original
                        // selection, and the line reached so far becomes the title.
                        if (Globals.ThisAddIn.Application.ActiveWindow.Selection.Range.End > currentPosition.End)
                        {
                            break;
                        }
                        // move to beginning of line
                        object unitsBegin = WdUnits.wdLine;
                        object countHome = Missing.Value;
                        // Each pass selects the current line again, from its start to its end.
                        Globals.ThisAddIn.Application.ActiveWindow.Selection.HomeKey(ref unitsBegin, ref countHome);
                        // move to end of line
                        object offsetUnits = WdUnits.wdLine;
                        object offSetCount = WdMovementType.wdExtend;
                        Globals.ThisAddIn.Application.ActiveWindow.Selection.EndKey(ref offsetUnits, ref offSetCount);
                        var textSelected =
                            Globals.ThisAddIn.Application.ActiveWindow.Selection.Text;

                        if(textSelected != null)
                        {
                            textSelected = textSelected.Replace(" ", string.Empty);
                            // A line counts when, with spaces removed, it is not empty, not a lone
                            // paragraph mark and not a form feed followed by a paragraph mark, or
                            // when it holds a shape. Otherwise the selection moves down one line
                            // and tries again.
                            foundText = (textSelected != string.Empty && textSelected != "\r" && textSelected != "\f\r") || IsShapeSelected();
                        }

                        
                        // if we are at the end of the document, do not keep trying to select more text
                        if (!foundText)
                        {
                            object traveledLine = WdUnits.wdLine;
                            object lines = 1;
                            object misssingValue = Missing.Value;
                            // move down a line
                            Globals.ThisAddIn.Application.ActiveWindow.Selection.MoveDown(ref traveledLine, ref lines,
                                                                                          ref misssingValue);
                        }
                    } while (!foundText);

                    title =
                     Globals.ThisAddIn.Application.ActiveWindow.Selection.Text;
                }else
                {
                    title = currentPosition.Text;
                }

                if(!string.IsNullOrEmpty(title))
                {
                    // Titles are cut at the first period after the fourth character, which keeps
                    // leading numbering. "1.2 Scope. Details" has that period at index 9, giving
                    // "1.2 Scope".
                    if(title.Length >= 5 && title.Substring(4).Contains('.'))
                    {
                        title = title.Substring(0, title.Substring(4).IndexOf('.') + 4);
                    }else if(beforeLengthCollapse == afterLengthCollapse)
                    {
                        title = currentPosition.Text;
                    }
                }

                // The original selection is restored whichever branch ran.
                currentPosition.Select();
            }

            return title;
        }

        /// <summary>
        /// Determines if the current selection has any text different from one empty space
        /// </summary>
        /// <returns>Returns true if some text is selected; otherwise, false</returns>
        public static bool IsTextSelected()
        {
            var textSelection =
                Globals.ThisAddIn.Application.ActiveWindow.Selection.Range.Text;

            if (textSelection != null)
            {
                textSelection = textSelection.Replace("\r", string.Empty);
                textSelection = textSelection.Replace("\f", string.Empty);
                textSelection = textSelection.Replace(" ", string.Empty);
                // After paragraph marks, form feeds and spaces are removed, an empty result or a
                // lone "/" counts as no text. A null text also gives false.
                return !(textSelection == string.Empty || textSelection == "/");
            }

            return false;
        }

        /// <summary>
        /// True when the selection lies in a text box's story rather than the document's text.
        /// </summary>
        public static bool IsSelectionInTextBox()
        {
            return Globals.ThisAddIn.Application.ActiveWindow.Selection.StoryType == WdStoryType.wdTextFrameStory;
        }

        /// <summary>
        /// Determines if the word document has shapes or inlined shapes selected
        /// so it can be ensured that not any content is missing
        /// </summary>
        /// <returns></returns>
        public static bool IsShapeSelected()
        {
            // Floating shapes and inline shapes are counted separately, so either kind makes this
            // true.
            return Globals.ThisAddIn.Application.ActiveDocument.ActiveWindow.Selection.ShapeRange.Count != 0 ||
                        Globals.ThisAddIn.Application.ActiveDocument.ActiveWindow.Selection.InlineShapes.Count != 0;
        }
    }
}

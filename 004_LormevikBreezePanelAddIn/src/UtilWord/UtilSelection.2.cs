using Microsoft.Office.Interop.Word;
using Lormevik.BreezePanel.Shared;
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Lormevik.BreezePanel.AddIn.UtilWord
{
    /// <summary>
    /// This class provides utility methods to enable handling of selection in a Word document.
    /// </summary>
    public static class UtilSelection
    {
        /// <summary>
        /// Get a text selection.
        /// </summary>
        public static string GetTextSelection()
        {
            // A null selection text is returned as an empty string.
            var selected = Globals.ThisAddIn.Application.ActiveWindow.Selection.Text ?? string.Empty;

            return selected;
        }

        /// <summary>
        /// Returns the allocation title for the selected range by expanding the range between allocation markers.
        /// If the range is not an allocation the range text is returned.
        /// </summary>
        public static string GetAllocationTitleSelection()
        {
            // The original range is kept so the selection can be put back after it has been
            // collapsed and moved below.
            var range = Globals.ThisAddIn.Application.ActiveWindow.Selection.Range;
            var selectedText = string.Empty;
            if (!ReferenceEquals(range, null))
            {
                // The line number at the range's start is compared with the one at its end, found
                // by collapsing the selection to its end, to tell whether the selection spans more
                // than one line.
                var numberStart = (int)range.get_Information(WdInformation.wdFirstCharacterLineNumber);
                object endSelection = WdCollapseDirection.wdCollapseEnd;
                Globals.ThisAddIn.Application.ActiveWindow.Selection.Collapse(ref endSelection);
                var numberEnd = (int)Globals.ThisAddIn.Application.ActiveWindow.Selection.Range.get_Information(WdInformation.wdFirstCharacterLineNumber);
                // The original selection is restored so the line walk below begins at its start.
                range.Select();
                if (numberStart != numberEnd)
                {
                    endSelection = WdCollapseDirection.wdCollapseStart;
                    Globals.ThisAddIn.Application.ActiveWindow.Selection.Collapse(ref endSelection);

                    object homeKeyUnit = WdUnits.wdLine;
                    object homeKeyMovement = WdMovementType.wdExtend;
                    Globals.ThisAddIn.Application.ActiveWindow.Selection.EndKey(ref homeKeyUnit, ref homeKeyMovement);

                    // The walk goes down one line at a time until a line holds text other than
                    // spaces, an empty paragraph mark or a page break with a paragraph mark. A
                    // line holding a shape also ends it. If the selection passes the range end,
                    // the walk stops and the last line checked is used.
                    bool selectionSuccess = false;
                    do
                    {
                        //check selection hasn't gone past the range
                        if (Globals.ThisAddIn.Application.ActiveWindow.Selection.Range.End > range.End)
                        {
                            break;
                        }

                        object startKeyUnit = WdUnits.wdLine;
                        object startKeyMovement = Missing.Value;
                        Globals.ThisAddIn.Application.ActiveWindow.Selection.HomeKey(ref startKeyUnit, ref startKeyMovement);

                        object upKeyUnit = WdUnits.wdLine;
                        object upKeyMovement = WdMovementType.wdExtend;
                        Globals.ThisAddIn.Application.ActiveWindow.Selection.EndKey(ref upKeyUnit, ref upKeyMovement);

                        var selectionText = Globals.ThisAddIn.Application.ActiveWindow.Selection.Text;

                        if (!ReferenceEquals(selectionText, null))
                        {
                            selectionText = selectionText.Replace(" ", string.Empty);
                            // && binds tighter than ||, so a selected shape counts as success even
                            // when the line has no text.
                            selectionSuccess = selectionText != string.Empty && selectionText != "\r" &&
                                               selectionText != "\f\r" || IsShapeSelected();
                        }
                        if (!selectionSuccess)
                        {
                            object unit = WdUnits.wdLine;
                            object count = 1;
                            object move = Missing.Value;
                            Globals.ThisAddIn.Application.ActiveWindow.Selection.MoveDown(ref unit, ref count, ref move);
                        }
                    }
                    while (!selectionSuccess);
                    selectedText = Globals.ThisAddIn.Application.ActiveWindow.Selection.Text;
                }
                else
                {
                    selectedText = range.Text;
                }

                if (!string.IsNullOrEmpty(selectedText))
                {
                    // A dot is looked for only after the first four characters, so a dot in a
                    // leading "1.2 " is ignored. Example: "1.2 Scope. Details" gives Substring(4)
                    // "Scope. Details", dot index 5, plus 4 is 9, which cuts the text to "1.2
                    // Scope".
                    if (selectedText.Length >= 5 && selectedText.Substring(4).Contains('.'))
                    {
                        selectedText = selectedText.Substring(0, selectedText.Substring(4).IndexOf('.') + 4);
                    }
                    else if (numberStart == numberEnd)
                    {
                        selectedText = range.Text;
                    }
                }
                // Every path that had a range ends with that range selected again.
                range.Select();
            }

            return selectedText;
        }

        /// <summary>
        /// True when the selection holds anything besides paragraph marks, form feeds and spaces,
        /// and is not just "/". Null text gives false.
        /// </summary>
        public static bool IsTextSelected()
        {
            var selected = Globals.ThisAddIn.Application.ActiveWindow.Selection.Range.Text;

            if (!ReferenceEquals(selected, null))
            {
                selected = selected.Replace("\r", string.Empty);
                selected = selected.Replace("\f", string.Empty);
                selected = selected.Replace(" ", string.Empty);

                return selected != string.Empty && selected != "/";
            }

            return false;
        }

        /// <summary>
        /// True when the selection holds at least one floating or inline shape.
        /// </summary>
        public static bool IsShapeSelected()
        {
            if (Globals.ThisAddIn.Application.ActiveDocument
                    .ActiveWindow.Selection.ShapeRange.Count != 0 ||
                Globals.ThisAddIn.Application.ActiveDocument
                    .ActiveWindow.Selection.InlineShapes.Count != 0)
            { 
                return true;
            }
            return false; 
        }
    }
}

/*
 * Reads and adjusts the active window's selection: its text, whether it holds text or shapes, a
 * one-character step forward for empty ranges, and an allocation title cut from the selection. The
 * title routine collapses and moves the selection to inspect lines, then reselects the original
 * range before returning.
 */
using System;
using System.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Lormevik.BreezePanel.Shared;

namespace Lormevik.BreezePanel.Word2007.UtilWord
{
  public static class UtilSelection
  {
    public static string GetTextSelection()
    {
      var text = Globals.ThisAddIn.Application.ActiveWindow.Selection.Text ?? string.Empty;

      return text;
    }

    public static string GetAllocationTitleSelection()
    {
      Range rng = Globals.ThisAddIn.Application.ActiveWindow.Selection.Range;
      string originalSelection = string.Empty;

      if (!object.ReferenceEquals(rng, null))
      {
        object direction = WdCollapseDirection.wdCollapseEnd;
        // The line numbers of the selection's start and of its collapsed end are compared to tell
        // a one-line selection from one that spans lines.
        int selectionRowIndex = (int)rng.get_Information(WdInformation.wdFirstCharacterLineNumber);
        Globals.ThisAddIn.Application.ActiveWindow.Selection.Collapse(ref direction);
        int selectionEndRowIndex = (int)Globals.ThisAddIn.Application.ActiveWindow.Selection.Range.get_Information(WdInformation.wdFirstCharacterLineNumber);
        
        // go back to original selection after getting line number of selection's end
        rng.Select();
        
        // For a multi-line selection, the text runs from its start to the end of that first line.
        if (selectionRowIndex != selectionEndRowIndex)
        {
          object directionObj = WdCollapseDirection.wdCollapseStart;
          object unit = WdUnits.wdLine;
          object extend = WdMovementType.wdExtend;
          Globals.ThisAddIn.Application.ActiveWindow.Selection.Collapse(ref directionObj);
          Globals.ThisAddIn.Application.ActiveWindow.Selection.EndKey(ref unit, ref extend);
          Range cellRange = Globals.ThisAddIn.Application.ActiveWindow.Selection.Range;
          originalSelection = cellRange.Text;
        }
        else
        {
          originalSelection = rng.Text;
        }

        //Limit the selection to the Allocation Title (e.g. P0.1 Select this or...)
        if (!string.IsNullOrEmpty(originalSelection))
        {
          // Text is cut before the first dot at index 4 or later, so the label's own dot is kept:
          // "P0.1 Select this. More" becomes "P0.1 Select this".
          bool dot = originalSelection.Length >= 5 && originalSelection.Substring(4).Contains('.');
          if (dot)
          {
            originalSelection = originalSelection.Substring(0, originalSelection.Substring(4).IndexOf('.') + 4);
          }
          else if (selectionRowIndex == selectionEndRowIndex)
          {
            // Without such a dot, a one-line selection keeps its full text, while a multi-line one
            // keeps its first-line text.
            originalSelection = rng.Text;
          }
        }

        // The selection is reselected again because the multi-line branch moved it.
        rng.Select();  
      }

      return originalSelection;
    }

    public static bool IsTextSelected()
    {
      var rng = Globals.ThisAddIn.Application.ActiveWindow.Selection.Range;
      var ret = rng.End - rng.Start;
      return !(ret == 0);
    }

    /// <summary>
    /// True when the selection lies in a text box's story rather than the document's text.
    /// </summary>
    public static bool IsSelectionInTextBox()
    {
      return Globals.ThisAddIn.Application.ActiveWindow.Selection.StoryType == WdStoryType.wdTextFrameStory;
    }

    public static bool IsShapeSelected()
    {
      if (Globals.ThisAddIn.Application.ActiveDocument.ActiveWindow.Selection.ShapeRange.Count != 0 ||
         Globals.ThisAddIn.Application.ActiveDocument.ActiveWindow.Selection.InlineShapes.Count != 0)
      {
        return true;
      }

      return false;
    }

    public static void MoveForwardOne(Selection selection)
    {
      UtilSelection.MoveForwardOne(selection.Range);
    }

    public static void MoveForwardOne(Range range)
    {
      // Only an empty range moves, one character right through the window selection; a range that
      // holds text is left as it is.
      int ret = range.End - range.Start;
      if (ret == 0)
      {
        object unit = WdUnits.wdCharacter;
        object count = 1;
        object Extend = Type.Missing;
        range.Select();
        range.Document.ActiveWindow.Selection.MoveRight(ref unit, ref count, ref Extend);
      }
    }
  }
}

/*
 * Manages Word editable-range permissions on the active document through its VSTO wrapper, logging
 * and swallowing failures. GetSafeEditor turns a failed editor lookup into null, and
 * EnableEditableRanges uses that as its loop test. It selects one editor's ranges and gives the
 * following ranges an Everyone permission until one already has it. RemoveAllEditableRanges clears
 * ranges for every editor id read from the document XML, then for each built-in editor type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools.Word.Extensions;
using Lormevik.BreezePanel.Shared;

namespace Lormevik.BreezePanel.Word2007.UtilWord
{
  public static class UtilEditor
  {
    /// <summary>
    /// Any exception from the lookup, such as a missing editor, becomes null, so callers test for
    /// null instead of catching.
    /// </summary>
    public static Editor GetSafeEditor(Selection selection, object editorEmail)
    {
      try
      {
        return selection.Editors.Item(ref editorEmail);
      }
      catch (Exception)
      {
      }

      return null;
    }

    public static Editor GetSafeEditor(Range range, object editorEmail)
    {
      try
      {
        return range.Editors.Item(ref editorEmail);
      }
      catch (Exception)
      {
      }

      return null;
    }

    public static void RemoveEditableRanges(object editorId)
    {
      try
      {
        Microsoft.Office.Tools.Word.Document vstoDoc = Globals.ThisAddIn.Application.ActiveDocument.GetVstoObject();

        vstoDoc.DeleteAllEditableRanges(ref editorId);
      }
      catch (Exception ex)
      {
        BreezeLogHelper.Error(ex);
      }
    }

    public static void EnableEditableRanges(object emailAddress)
    {
      try
      {
        // The user's selection is saved because selecting editable ranges moves it, and it is
        // restored at the end unless an exception jumps to the catch.
        Range orgSelection = Globals.ThisAddIn.Application.ActiveDocument.ActiveWindow.Selection.Range;
        
        object trackRevisionType = WdEditorType.wdEditorEveryone;

        Microsoft.Office.Tools.Word.Document vstoDoc = Globals.ThisAddIn.Application.ActiveDocument.GetVstoObject();
        
        vstoDoc.EnforceStyle = false;

        vstoDoc.SelectAllEditableRanges(ref emailAddress);

        Editor everyoneEditor = GetSafeEditor(Globals.ThisAddIn.Application.ActiveWindow.Selection, emailAddress);

        // Each pass reads NextRange from everyoneEditor, selects it, adds Everyone and moves on to
        // that range's editor; the loop ends once a range already has an Everyone editor.
        while (everyoneEditor != null)
        {
          Range nextRange = everyoneEditor.NextRange;

          Editor editor = GetSafeEditor(nextRange, trackRevisionType);

          if (editor != null)
          {
            break;
          }

          nextRange.Select();

          nextRange.Editors.Add(ref trackRevisionType);          
          everyoneEditor = GetSafeEditor(nextRange, emailAddress);
        }

        orgSelection.Select();
      }
      catch (Exception ex)
      {
        BreezeLogHelper.Error(ex);
      }
    }

    public static void RemoveAllEditableRanges()
    {
      try
      {
        List<string> editorsIds = UtilWordXml.GetAllEditors(Globals.ThisAddIn.Application.ActiveDocument);

        foreach (string editorId in editorsIds)
        {
          RemoveEditableRanges(editorId);
        }

        // Built-in editor types are removed by their numeric enum values, boxed as object for the
        // by-reference VSTO call.
        List<int> allTypes = new List<int>();

        allTypes.Add(Convert.ToInt32(WdEditorType.wdEditorCurrent));
        allTypes.Add(Convert.ToInt32(WdEditorType.wdEditorEditors));
        allTypes.Add(Convert.ToInt32(WdEditorType.wdEditorEveryone));
        allTypes.Add(Convert.ToInt32(WdEditorType.wdEditorOwners));

        foreach (int item in allTypes)
        {
          object itemObj = item;
          RemoveEditableRanges(itemObj);   
        }
      }
      catch (Exception ex)
      {
        BreezeLogHelper.Error(ex);
      }
    }
  }
}

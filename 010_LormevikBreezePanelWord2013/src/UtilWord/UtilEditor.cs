using System;
using Microsoft.Office.Interop.Word;
using Lormevik.BreezePanel.Shared;
using System.Collections.Generic;

namespace Lormevik.BreezePanel.Word2013.UtilWord
{
    public static partial class UtilEditor
    {
        /// <summary>
        /// Returns null instead of throwing when the selection has no editor for this email, so
        /// callers can test for null.
        /// </summary>
        public static Editor GetSafeEditor(Selection selection, object editorEmail)
        {
            Editor editor;
            try
            {
                editor = selection.Editors.Item(ref editorEmail);
            }
            catch (Exception)
            {
                editor = null;
            }
            return editor;
        }

        /// <summary>
        /// Same as the selection overload, for a range.
        /// </summary>
        public static Editor GetSafeEditor(Range range, object editorEmail)
        {
            Editor editor;
            try
            {
                editor = range.Editors.Item(ref editorEmail);
            }
            catch (Exception)
            {
                editor = null;
            }
            return editor;
        }

        /// <summary>
        /// Remove all editable ranges from active document
        /// </summary>
        public static void RemoveAllEditableRanges()
        {
            try
            {
                // Named editors are removed first, then the ranges of each built-in editor group.
                List<string> editors = UtilWordXml.GetAllEditors(Globals.ThisAddIn.Application.ActiveDocument);
                foreach (string editor in editors)
                {
                    RemoveEditableRanges(editor);
                }

                List<int> types = new List<int>();
                types.Add(Convert.ToInt32(WdEditorType.wdEditorCurrent));
                types.Add(Convert.ToInt32(WdEditorType.wdEditorEditors));
                types.Add(Convert.ToInt32(WdEditorType.wdEditorEveryone));
                types.Add(Convert.ToInt32(WdEditorType.wdEditorOwners));

                foreach (int item in types)
                {
                    // The enum value is boxed as an int object because the removal call takes the
                    // editor as an object.
                    object editorType = item;
                    RemoveEditableRanges(editorType);
                }
            }
            catch (Exception exception)
            {
                BreezeLogHelper.Error(exception);
            }
        }
    }
}

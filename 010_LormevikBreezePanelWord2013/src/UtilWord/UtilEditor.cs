using System;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools.Word.Extensions;
using Word = Microsoft.Office.Interop.Word;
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
        /// Removes the document editable ranges by editor name
        /// </summary>
        /// BPA-12546
        /// <param name="editorId">The moniker of the editor</param>
        public static void RemoveEditableRanges(Object editorId)
        {
            // editorId can be an email string or a boxed WdEditorType value. It is passed by ref
            // because the VSTO call takes it that way.
            try
            {
                // remove the editors from the content
                Microsoft.Office.Tools.Word.Document vstoDoc = Globals.ThisAddIn.Application.ActiveDocument.GetVstoObject();
                vstoDoc.DeleteAllEditableRanges(ref editorId);
            }
            catch (Exception e)
            {
                BreezeLogHelper.Error(e);
            }

        }


        /// <summary>
        /// Enable all the editable ranges in the current document that match a given editedId
        /// </summary>
        /// BPA-12546
        /// <param name="emailAddress">email representing the user to enable editing (if any section with this email found)</param>
        public static void EnableEditableRanges(Object emailAddress)
        {
            try
            {
                // The caller's selection is saved because the steps below move it. It is selected
                // again only when the loop below ends through its break.
                Word.Range presetPosition = Globals.ThisAddIn.Application.ActiveDocument.ActiveWindow.Selection.Range;

                object everyone = WdEditorType.wdEditorEveryone; 


                Microsoft.Office.Tools.Word.Document vstoDoc = Globals.ThisAddIn.Application.ActiveDocument.GetVstoObject();

                //disabling style override warning
                vstoDoc.EnforceStyle = false;
                
                //executing selection action: reason why we do this before the next setp 
                //selecting from the first textbox without repeating actions
                vstoDoc.SelectAllEditableRanges(ref emailAddress);

                //check if the document has editable ranges selected from vsto
                var editor = UtilEditor.GetSafeEditor(Globals.ThisAddIn.Application.ActiveWindow.Selection, emailAddress);
                // If the selection made by SelectAllEditableRanges has no editor with this email,
                // nothing is changed.
                if (editor != null)
                {
                    // Each pass takes the editor's NextRange. A range not yet open to everyone is
                    // selected, gets the everyone editor and its own editor takes the next pass.
                    // The first range already open to everyone ends the loop and restores the
                    // original selection.
                    while (true)
                    {
                        //selecting the editor range
                        var editorRange = editor.NextRange;

                        //checking if the range is already open to everyone
                        var currentEditor = UtilEditor.GetSafeEditor(editorRange, everyone);
                        if (currentEditor == null)
                        {  
                            editorRange.Select();

                            object nextEditor = everyone;
                            editorRange.Editors.Add(ref nextEditor);
                            editor = UtilEditor.GetSafeEditor(editorRange, emailAddress);
                        }
                        else
                        {
                            presetPosition.Select();
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                BreezeLogHelper.Error(e);
            }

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

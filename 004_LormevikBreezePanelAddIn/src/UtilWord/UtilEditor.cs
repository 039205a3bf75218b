/*
 * Helpers around Word's per-range editor permissions. The two GetSafeEditor overloads look up an
 * editor, given as an email or a WdEditorType value, on a selection or a range, and they turn any
 * failure into null; callers use this to test whether someone is an editor. RemoveEditableRanges
 * deletes every range granted to one editor through the VSTO document object.
 * RemoveAllEditableRanges feeds it every editor read from the document's XML and then the four
 * built-in editor groups. EnableEditableRanges opens a user's ranges to everyone, and the removing
 * and enabling helpers log their errors instead of throwing.
 */
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools.Word.Extensions;
using Lormevik.BreezePanel.Shared;
using System;
using System.Collections.Generic;
using Word = Microsoft.Office.Interop.Word;

namespace Lormevik.BreezePanel.AddIn.UtilWord
{
    public static class UtilEditor
    {
        /// <summary>
        /// Implements a safe querying method for reading an existing editable range;
        /// it stops the application from popping a ArgumentOutOfRangeException when
        /// an empty collection of editable ranges is queried.
        /// </summary>
		/// BPA-12590
        /// <param name="selection">The location in which we're looking for the editor</param>
        /// <param name="editorEmail">The id of the editor to find</param>
        /// <returns></returns>
        public static Editor GetSafeEditor(Selection selection, object editorEmail)
        {
            // Editors.Item throws when the key is not among the selection's editors, and that is
            // caught here. Any other COM error also ends as null, so a null result cannot tell the
            // two cases apart.
            try
            {   
                //trying to access the editor item
                return selection.Editors.Item(ref editorEmail);
            }
            catch (Exception)
            {}
            //in any inner exception case return null
            return null;
        }

        /// <summary>
        /// Implements a safe querying method for reading an existing editable range;
        /// it stops the application from popping a ArgumentOutOfRangeException when
        /// an empty collection of editable ranges is queried.
        /// </summary>
        /// BPA-12590
        /// <param name="range">The location in which we're looking for the editor</param>
        /// <param name="editorEmail">The id of the editor to find</param>
        /// <returns></returns>
        public static Editor GetSafeEditor(Range range, object editorEmail)
        {
            // Same lookup on a Range, for checks that must not depend on the live selection.
            try
            {   
                //trying to access the editor item
                return range.Editors.Item(ref editorEmail);
            }
            catch (Exception)
            {}
            //in any inner exception case return null
            return null;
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
        /// Removes the permissions of each editor named in the document XML, then those of the four
        /// built-in editor groups.
        /// </summary>
        public static void RemoveAllEditableRanges()
        {
            try
            {
                var editors = UtilWordXml.GetAllEditors(Globals.ThisAddIn.Application.ActiveDocument);

                foreach(var editor in editors)
                {
                    RemoveEditableRanges(editor);
                }

                var breezeEditors = new List<int>();
                // The enum values are converted to int and later boxed as objects, so they go
                // through the same by-ref call as an email.
                breezeEditors.Add(Convert.ToInt32(WdEditorType.wdEditorCurrent));
                breezeEditors.Add(Convert.ToInt32(WdEditorType.wdEditorEditors));
                breezeEditors.Add(Convert.ToInt32(WdEditorType.wdEditorEveryone));
                breezeEditors.Add(Convert.ToInt32(WdEditorType.wdEditorOwners));

                foreach(var breezeEditor in breezeEditors)
                {
                    object editorToRemove = breezeEditor;
                    RemoveEditableRanges(editorToRemove);
                }
            }
            catch(Exception e)
            {
                // RemoveEditableRanges logs its own failures, so this catch sees errors from
                // reading the editors or building the list.
                BreezeLogHelper.Error(e);
            }
        }
    }
}

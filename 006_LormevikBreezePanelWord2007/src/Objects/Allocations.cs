/*
 * Checks, creates, changes and removes allocations in the active Word document. An allocation is a
 * content control tagged "Allocation_" plus a Guid, and its range carries an editor permission for
 * one team member's email. The two check methods inspect the current selection and return an empty
 * string when it may be allocated, otherwise a message for the user. Create, Update and the delete
 * methods act on the current selection or find a control by its tag, moving the selection and
 * setting the add-in's SaveRequired flag. Finalize strips protection, editor ranges and allocation
 * controls, then refreshes contents tables and saves.
 */
using System;
using System.Linq;
using Lormevik.BreezePanel.Shared;
using Lormevik.BreezePanel.Word2007.UtilWord;
using Word = Microsoft.Office.Interop.Word;

namespace Lormevik.BreezePanel.Word2007.Objects
{
    /// <summary>
    /// Holds only static methods, and all of them read or move the active window's selection, so
    /// their results depend on what the user has selected at the time of the call.
    /// </summary>
    public class Allocations
    {
        #region Public methods

        /// <summary>
        /// Returns true if an allocation can be created here
        /// </summary>
        /// <returns>Empty string if successful, otherwise an error message</returns>
        public static string CanCreatePrivateOrExternalAllocation()
        {
            // The selection range is read once, and each later check guards against it being null;
            // the checks run in order, so the message of the first rule that fails is the one
            // returned.
            Word.Range selectionRange = Globals.ThisAddIn.Application.ActiveWindow.Selection.Range;
            Word.ContentControl selectionContentControl = null;
            if (selectionRange != null && selectionRange.ParentContentControl != null)
            {
                selectionContentControl = selectionRange.ParentContentControl;
            }

            // The tag is tested with Contains, so a tag holding "Allocation_" anywhere counts;
            // only the innermost control around the selection is examined.
            if (selectionContentControl != null && selectionContentControl.Tag != null && selectionContentControl.Tag.Contains("Allocation_"))
            {
                return "Sub-Allocations are not allowed when allocating to private or external team members.";
            }

            if (selectionRange != null && UtilSelection.IsShapeSelected())
            {
                return "Images are not supported for External or Private allocations. Please revise the selected area for this Contribution.";
            }

            if ((selectionRange != null) && (selectionRange.Tables.Count > 0))
            {
                // Word collections are 1-based. A table whose full text does not appear inside the
                // selection's text is taken as only partly selected: selecting two rows of a
                // three-row table gives selection text without the third row, so IndexOf returns
                // -1 and the message is returned.
                for (int tableIndex = 1; tableIndex <= selectionRange.Tables.Count; tableIndex++)
                {
                    var table = selectionRange.Tables[tableIndex];
                    if (selectionRange.Text.IndexOf(table.Range.Text, StringComparison.InvariantCulture) == -1)
                    {
                        return
                            "You can only allocate the entire table. Please revise the selected area for this Allocation.\nTip: Select the table selection icon in the top left corner of your table to select the entire table.";
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns true if an allocation can be created here
        /// </summary>
        /// <returns>Empty string if successful, otherwise an error message</returns>
        public static string CanCreate(string contributorName, string contributorEmail, bool isDocumentOwner, string currentUserEmail)
        {
            // Three outcomes are possible. An empty string means a top-level allocation is
            // allowed, and a string starting "sub-allocation_" means the selection lies inside an
            // allocation and may be sub-allocated. Anything else is an error message, so callers
            // must tell the two success forms apart.
            Word.Selection currentSelection = Globals.ThisAddIn.Application.ActiveWindow.Selection;
            Word.ContentControl selectionContentControl = currentSelection.ParentContentControl;

            // The duplicate check runs only when both name and email are given; GetSafeEditor
            // looks up an editor for that email on the current selection.
            if (!String.IsNullOrEmpty(contributorName) && !String.IsNullOrEmpty(contributorEmail))
            {
                // Check if selection is already allocated to the new editor
                Word.Editor existingEditor = UtilEditor.GetSafeEditor(Globals.ThisAddIn.Application.ActiveWindow.Selection, contributorEmail);
                if (existingEditor != null)
                {
                    return "This selection has already been allocated to " + contributorName;
                }
            }

            // Looks at controls inside the selection with the looser test for "Allocation" without
            // the underscore, so an existing allocation cannot be wrapped by a new one.
            if (currentSelection.Range.ContentControls != null && (currentSelection.Range.ContentControls).Count > 0)
            {
                if((currentSelection.Range.ContentControls).Cast<Word.ContentControl>().Any(contentControl => contentControl.Tag != null && contentControl.Tag.Contains("Allocation")))
                {
                    return "You are not allowed to allocate over an existing allocation";
                }
            }

            if (selectionContentControl != null &&  selectionContentControl.Tag != null && selectionContentControl.Tag.Contains("Allocation_"))
            {
                // If you are already inside an allocation, you can then only create sub allocations
                if (selectionContentControl.ParentContentControl != null && selectionContentControl.ParentContentControl.Tag != null && selectionContentControl.ParentContentControl.Tag.Contains("Allocation_"))
                {
                    return "Creating an allocation inside a sub-allocation is not allowed.";
                }

                // You need to be specified as an editor in the parent allocation to add subs
                // (Or if you are document owner)
                Word.Editor editor = UtilEditor.GetSafeEditor(selectionContentControl.Range, currentUserEmail);
                // The document owner passes even without an editor entry on the parent allocation.
                if (!isDocumentOwner && editor == null)
                {
                    return "You do not have permission to allocate in this section.";
                }
                // For example, a parent tagged "Allocation_{id}" yields "sub-allocation_{id}", so
                // the parent's Guid text follows the new prefix.
                return "sub-allocation_" + selectionContentControl.Tag.Substring("Allocation_".Length);
            }

            // Conditions that are allowed
            // Document owner is allowed to make allocations outside existing allocations at top level
            if (!isDocumentOwner)
            {
                return
                    "Only document owners are allowed to create allocations in this part of the document. Please adjust your selection.";
            }

            // Reached only by a document owner whose selection is neither inside nor over an
            // allocation.
            return string.Empty;
        }

        public static Guid Create(string title, string teamMemberEmail, string teamMemberName)
        {
            // A new Guid on each call keeps the tag unique; Delete and Update rebuild the same tag
            // from the Guid to find the control again.
            var allocationId = Guid.NewGuid();
            string tag = "Allocation_" + allocationId;

            // Editors.Add takes its argument by reference as an object, so the email is placed in
            // a local first.
            object editorRef = teamMemberEmail;

            // Insert the content control at the current selection
            Word.ContentControl allocationContentControl;
            try
            {
                allocationContentControl = UtilContentControl.CreateContentControl(
                    Globals.ThisAddIn.Application.ActiveDocument, Globals.ThisAddIn.Application.ActiveWindow.Selection.Range, tag,
                    title, teamMemberName);
            }
            catch (Exception)
            {
                // Any failure from the helper is replaced by a message for the user, and the
                // original exception is not passed on.
                throw new Exception("Unable to create allocation content control. Please adjust your selection.");
            }
            
            if (allocationContentControl == null)
            {
                throw new Exception("Could not create an allocation for your selection. Please check that the contents is not locked.");
            }

            try
            {
                allocationContentControl.Range.Editors.Add(ref editorRef);
            }
            catch (Exception ex)
            {
                // Rolls back the new control when the permission cannot be added. The argument
                // deletes the contents too only when the range still holds exactly the placeholder
                // text built from the member's name, so text the user had selected stays.
                allocationContentControl.Delete(allocationContentControl.Range.Text == teamMemberName + " please enter your answer here");
                throw new Exception(string.Format("Cannot create allocation for team member '{0}'. {1}", editorRef, ex.Message));
            }

            // Marks the document as changed so the add-in knows a save is needed.
            Globals.ThisAddIn.SaveRequired = true;

            return allocationId;
        }

        public static void DeleteUnsavedAllocationControl(string controlId, string emailAddress)
        {
            var selectedPlaceholders =
                Globals.ThisAddIn.Application.ActiveDocument.SelectContentControlsByTag("Allocation_" + controlId);
            // Only the first control with the tag is handled because of the break. Unlike Delete,
            // the selection is left on the removed control's range and SaveRequired is not set.
            foreach (Word.ContentControl contentControl in selectedPlaceholders)
            {
                contentControl.Range.Select();
                var editor = UtilEditor.GetSafeEditor(Globals.ThisAddIn.Application.ActiveWindow.Selection,
                    emailAddress);
                if (editor != null)
                {
                    editor.Delete();
                }

                contentControl.Delete(false);
                break;
            }
        }

        /// <summary>
        /// Deletes the selected allocation.
        /// </summary>
        
        public static void Delete(Guid allocationId, string emailAddress)
        {
            // Kept so the user's selection can be restored at the end, after the loop has moved it
            // onto the allocation.
            Word.Range currentRange = Globals.ThisAddIn.Application.ActiveWindow.Selection.Range;

            // Select the allocation by matching tag - need to take the whole tag in consideration because
            // when nested allocations are used the outer allocation can have the same guid as the
            // inner allocation
            var selectedPlaceholders =
                Globals.ThisAddIn.Application.ActiveDocument.SelectContentControlsByTag("Allocation_" + allocationId);
            foreach (Word.ContentControl contentControl in selectedPlaceholders)
            {
                // Select the content in the control
                contentControl.Range.Select();
               
                // Get the editor for the selected range and delete it 
                // (doing the content control delete will not do the trick because it checks for any ranges in the selection)
                var editor = UtilEditor.GetSafeEditor(Globals.ThisAddIn.Application.ActiveWindow.Selection, emailAddress);
                if (editor != null)
                {
                    editor.Delete();
                }

                // Delete 
                contentControl.Delete(false);
                // Deleting with false removes the control but keeps its text; the break limits the
                // work to the first control with the tag.
                break;
            }

            // Set even when no control matched the tag.
            Globals.ThisAddIn.SaveRequired = true;

            currentRange.Select();
        }
        
        public static void Update(Guid allocationId, string title, string oldEmail, string newEmail)
        {
            // Boxed once here because Editors.Add needs it by reference.
            object editorRef = newEmail;

            // Select the allocation by matching tag - need to take the whole tag in consideration because
            // when nested allocations are used the outer allocation can have the same guid as the
            // inner allocation
            var selectedPlaceholders =
                Globals.ThisAddIn.Application.ActiveDocument.SelectContentControlsByTag("Allocation_" + allocationId);
            foreach (Word.ContentControl contentControl in selectedPlaceholders)
            {
                // Update the title if it has changed
                if (contentControl.Title != title)
                {
                    contentControl.Title = title;
                    Globals.ThisAddIn.SaveRequired = true;
                }

                // Update the editor if necessary
                if (oldEmail != newEmail)
                {
                    // Select the content in the control
                    contentControl.Range.Select();

                    // Get the editor for the selected range and delete it 
                    // (doing the content control delete will not do the trick because it checks for any ranges in the selection)
                    var editor = UtilEditor.GetSafeEditor(Globals.ThisAddIn.Application.ActiveWindow.Selection, oldEmail);
                    if (editor != null)
                    {
                        editor.Delete();
                    }

                    // Delete 
                    contentControl.Delete(false);

                    // Insert the content control at the current selection
                    Word.ContentControl allocationContentControl;
                    // The earlier Range.Select leaves the selection on the removed control's text,
                    // so the new control with the same tag is created over the same content.
                    try
                    {
                        allocationContentControl = UtilContentControl.CreateContentControl(
                            Globals.ThisAddIn.Application.ActiveDocument, Globals.ThisAddIn.Application.ActiveWindow.Selection.Range,
                            "Allocation_" + allocationId,
                            title, newEmail);
                    }
                    catch (Exception)
                    {
                        throw new Exception("Unable to create allocation content control. Please adjust your selection.");
                    }

                    if (allocationContentControl == null)
                    {
                        throw new Exception(
                            "Could not create an allocation for your selection. Please check that the contents is not locked.");
                    }

                    try
                    {
                        // The permission for the new email is added to both the selection and the
                        // new control's range, which cover the same text after the control is
                        // re-created.
                        Globals.ThisAddIn.Application.ActiveWindow.Selection.Editors.Add(ref editorRef);
                        allocationContentControl.Range.Editors.Add(ref editorRef);
                    }
                    catch (Exception ex)
                    {
                        // Same rollback as in Create, with the placeholder text checked against
                        // the new email.
                        allocationContentControl.Delete(allocationContentControl.Range.Text == newEmail + " please enter your answer here");
                        throw new Exception(string.Format("Cannot create allocation for team member '{0}'. {1}", editorRef, ex.Message));
                    }
                }

                // Runs for the first matched control whether or not anything changed, and the
                // break stops the loop after it.
                Globals.ThisAddIn.SaveRequired = true;
                break;
            }
        }

        public static bool Finalize()
        {
            // Order matters: protection is lifted first so the editor ranges and allocation
            // controls can be removed. Contents tables are refreshed before the save so the saved
            // file includes the updated tables.
            try
            {
                // Remove protections
                UtilProtection.UnProtectDocument(string.Empty);

                // Remove all editable ranges
                UtilEditor.RemoveAllEditableRanges();

                // Convert all allocation controls to plain content controls
                UtilContentControl.RemoveAllocationControls();

                // Update the table of contents
                var tables = Globals.ThisAddIn.Application.ActiveDocument.TablesOfContents;
                // Each table of contents is refreshed so its entries match the text once the
                // allocation controls are gone.
                foreach (Word.TableOfContents toc in tables)
                {
                    toc.Update();
                }

                // Save
                Globals.ThisAddIn.Application.ActiveDocument.Save();
                return true;
            }
            catch (Exception ex)
            {
                // Any failure is logged and reported as false; steps finished before the failure
                // are not undone, and the document is not saved.
                BreezeLogHelper.Error(ex);
            }
            return false;
        }
        #endregion
    }
}

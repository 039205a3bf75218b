/*
 * Validates, creates, updates and removes allocations: rich-text content controls tagged
 * "Allocation_" plus a GUID, whose range is made editable for one team member through a Word
 * editor permission. The two checks return an empty string when allowed and a message otherwise;
 * Create runs none of these checks itself. Update and the two delete methods find a control by its
 * tag and select its range, because the editor lookup reads the active selection. Finalize strips
 * all permissions and allocation controls, keeping their content, then saves.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Interop.Word;
using Lormevik.BreezePanel.Shared;
using Lormevik.BreezePanel.Word2013.UtilWord;
using Document = Microsoft.Office.Interop.Word.Document;

namespace Lormevik.BreezePanel.Word2013.Objects
{
    public class Allocations
    {
        /// <summary>
        /// Returns an empty string if the selection may go to a private or external member, else
        /// the first failing reason: inside an allocation, a shape selected, or a partly selected
        /// table. A null range passes.
        /// </summary>
        public static string CanCreatePrivateOrExternalAllocation()
        {
            var selection = Globals.ThisAddIn.Application.ActiveWindow.Selection.Range;

            if (selection != null)
            {
                ContentControl contentControl = selection.ParentContentControl;

                if (contentControl != null && contentControl.Tag != null && contentControl.Tag.Contains("Allocation_"))
                {
                    return
                        "Sub-Allocations are not allowed when allocating to private or external team members.";
                }

                if (UtilSelection.IsShapeSelected())
                {
                    return
                        "Images are not supported for External or Private allocations. Please revise the selected area for this Contribution.";
                }

                
                if (selection.Tables.Count > 0)
                {
                    for (int i = 1; i <= selection.Tables.Count; i++)
                    {
                        var table = selection.Tables[i];

                        // A table counts as whole only if its full text occurs in the selected
                        // text. Selecting two of its four rows leaves the table text unmatched, so
                        // IndexOf gives -1.
                        if (selection.Text.IndexOf(table.Range.Text, StringComparison.InvariantCulture) == -1)
                        {
                            return "You can only allocate the entire table. Please revise the selected area for this Allocation.\nTip: Select the table selection icon in the top left corner of your table to select the entire table.";
                        }
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// There are three kinds of result. An empty string means a top-level allocation is
        /// allowed, "sub-allocation_" plus the parent id means a sub-allocation is allowed, and any
        /// other text is an error to show.
        /// </summary>
        public static string CanCreate(string contributorName, string contributorEmail, bool isDocumentOwner, string currentUserEmail)
        {
            var selection = Globals.ThisAddIn.Application.ActiveWindow.Selection;

            ContentControl contentControl = selection.ParentContentControl;

            // Runs first, and only when both name and email are given: an existing editor
            // permission for that email on the selection means the selection is already allocated.
            if (!string.IsNullOrEmpty(contributorName) && !string.IsNullOrEmpty(contributorEmail) && UtilEditor.GetSafeEditor(Globals.ThisAddIn.Application.ActiveWindow.Selection, contributorEmail) != null)
            {
                return "This selection has already been allocated to " + contributorName;
            }
            if (selection.Range.ContentControls != null && selection.Range.ContentControls.Count > 0)
            {
                // Any control inside the selection whose tag contains "Allocation" blocks the
                // request, so an allocation never encloses another.
                if (selection.Range.ContentControls.Cast<ContentControl>().Any(control => control.Tag != null && control.Tag.Contains("Allocation")))
                {
                    return "You are not allowed to allocate over an existing allocation";
                }
            }

            // Inside an allocation, nesting is allowed one level only, and only for the owner or
            // an editor of the enclosing range.
            if (contentControl != null && contentControl.Tag != null && contentControl.Tag.Contains("Allocation_"))
            {
                if (contentControl.ParentContentControl != null && contentControl.ParentContentControl.Tag != null && contentControl.ParentContentControl.Tag.Contains("Allocation_"))
                {
                    return "Creating an allocation inside a sub-allocation is not allowed.";
                }

                Editor editor = UtilEditor.GetSafeEditor(contentControl.Range, currentUserEmail);

                if (!isDocumentOwner && editor == null)
                {
                    return "You do not have permission to allocate in this section.";
                }

                // For the tag "Allocation_abc" this returns "sub-allocation_abc".
                return "sub-allocation_" + contentControl.Tag.Substring("Allocation_".Length);
            }

            if (!isDocumentOwner)
            {
                return "Only document owners are allowed to create allocations in this part of the document. Please adjust your selection.";
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the new id, the tag suffix later passed to Update and Delete. Failures throw an
        /// Exception with a user-facing message; the original creation error is not kept.
        /// </summary>
        public static Guid Create(string title, string teamMemberEmail, string teamMemberName)
        {
            Guid allocationId = Guid.NewGuid();

            string controlTitle = "Allocation_" + allocationId;
            object editorEmail = teamMemberEmail;

            ContentControl newContentControl;
           
            try
            {
                newContentControl = UtilContentControl.CreateContentControl(Globals.ThisAddIn.Application.ActiveDocument, Globals.ThisAddIn.Application.ActiveWindow.Selection.Range, controlTitle, title, teamMemberName);
            }
            catch (Exception)
            {
                throw new Exception("Unable to create allocation content control. Please adjust your selection.");
            }

            if (newContentControl == null)
            {
                throw new Exception("Could not create an allocation for your selection. Please check that the contents is not locked.");
            }

            try
            {
                // This editor permission is what ties the member to the control's range.
                newContentControl.Range.Editors.Add(ref editorEmail);
            }
            catch (Exception ex)
            {
                // The control is undone. Its text goes too only when it still equals this member's
                // placeholder, so selected content stays.
                newContentControl.Delete(newContentControl.Range.Text == teamMemberName + " please enter your answer here");

                throw new Exception(string.Format("Cannot create allocation for team member '{0}'. {1}", editorEmail, ex.Message));
            }
            
            // Create, Update and Delete set this flag after a change.
            Globals.ThisAddIn.SaveRequired = true;

            return allocationId;
        }
       
        /// <summary>
        /// Like Delete, but it neither sets SaveRequired nor restores the earlier selection.
        /// </summary>
        public static void DeleteUnsavedAllocationControl(string controlId, string emailAddress)
        {
            ContentControls contentControls = Globals.ThisAddIn.Application.ActiveDocument.SelectContentControlsByTag("Allocation_" + controlId);

            foreach (ContentControl tag in contentControls)
            {
                // Selecting first is needed because the editor lookup reads the active selection.
                tag.Range.Select();

                Editor editor = UtilEditor.GetSafeEditor(Globals.ThisAddIn.Application.ActiveWindow.Selection, emailAddress);

                if (editor != null)
                {
                    editor.Delete();
                }

                // Placeholder text is cleared, then Delete(false) removes the control while
                // keeping whatever content remains.
                if (tag.Range.Text.Contains("please enter your answer here")) tag.Range.Text = string.Empty;

                tag.Delete(false);

                break;
            }
        }

        /// <summary>
        /// The selection is saved first and reselected at the end, since selecting the control's
        /// range moves it. SaveRequired is set even when no control has the tag.
        /// </summary>
        public static void Delete(Guid allocationId, string emailAddress)
        {
            Range currentSelection = Globals.ThisAddIn.Application.ActiveWindow.Selection.Range;

            ContentControls contentControls = Globals.ThisAddIn.Application.ActiveDocument.SelectContentControlsByTag("Allocation_" + allocationId);

            foreach (ContentControl tag in contentControls)
            {
                tag.Range.Select();

                Editor editor = UtilEditor.GetSafeEditor(Globals.ThisAddIn.Application.ActiveWindow.Selection, emailAddress);

                if (editor != null)
                {
                    editor.Delete();
                }

                if (tag.Range.Text.Contains("please enter your answer here")) tag.Range.Text = string.Empty;

                tag.Delete(false);

                break;
            }

            Globals.ThisAddIn.SaveRequired = true;

            currentSelection.Select();
        }

        /// <summary>
        /// Only the first tagged control is handled. A new email is applied by removing the old
        /// editor and deleting the control with its content kept. A control with the same tag is
        /// then created over the current selection, which was set to the old control's range. The
        /// email also serves as the placeholder name.
        /// </summary>
        public static void Update(Guid allocationId, string title, string oldEmail, string newEmail)
        {
            object editorEmail = newEmail;
            ContentControls contentControls = Globals.ThisAddIn.Application.ActiveDocument.SelectContentControlsByTag("Allocation_" + allocationId);

            foreach (ContentControl cc in contentControls)
            {
                if (cc.Title != title)
                {
                    cc.Title = title;

                    Globals.ThisAddIn.SaveRequired = true;
                }

                if (oldEmail != newEmail)
                {
                    cc.Range.Select();

                    Editor editor = UtilEditor.GetSafeEditor(Globals.ThisAddIn.Application.ActiveWindow.Selection, oldEmail);

                    if (editor != null)
                    {
                        editor.Delete();
                    }

                    cc.Delete(false);

                    ContentControl newContentControl;

                    try
                    {
                        newContentControl = UtilContentControl.CreateContentControl(Globals.ThisAddIn.Application.ActiveDocument, Globals.ThisAddIn.Application.ActiveWindow.Selection.Range, "Allocation_" + allocationId, title, newEmail);
                    }
                    catch (Exception)
                    {
                        throw new Exception("Unable to create allocation content control. Please adjust your selection.");
                    }

                    if (newContentControl == null)
                    {
                        throw new Exception("Could not create an allocation for your selection. Please check that the contents is not locked.");
                    }

                    try
                    {
                        Globals.ThisAddIn.Application.ActiveWindow.Selection.Editors.Add(ref editorEmail);

                        newContentControl.Range.Editors.Add(ref editorEmail);
                    }
                    catch (Exception ex)
                    {
                        newContentControl.Delete(newContentControl.Range.Text == newEmail + " please enter your answer here");

                        throw new Exception(string.Format("Cannot create allocation for team member '{0}'. {1}", editorEmail, ex.Message));
                    }
                }

                // Set once a control is found, whether or not anything changed.
                Globals.ThisAddIn.SaveRequired = true;

                break;
            }
        }

        /// <summary>
        /// Protection is lifted first so the removals and the save can run. Returns true on
        /// success. An exception is logged and gives false, and the steps already done stay done.
        /// </summary>
        public static bool Finalize()
        {
            try
            {
                UtilProtection.UnProtectDocument(string.Empty);

                UtilEditor.RemoveAllEditableRanges();

                UtilContentControl.RemoveAllocationControls();
                
                TablesOfContents collection = Globals.ThisAddIn.Application.ActiveDocument.TablesOfContents;

                foreach (TableOfContents c in collection)
                {
                    c.Update();
                }
                
                Globals.ThisAddIn.Application.ActiveDocument.Save();

                return true;
            }
            catch (Exception ex)
            {
                BreezeLogHelper.Error(ex);
                return false;
            }
        }

    }
}

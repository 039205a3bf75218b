/*
 * Static entry points that check, create, change and remove allocations in the active Word
 * document, and that finish it. Each allocation is a content control tagged "Allocation_" plus a
 * GUID, and the assigned person is added as an editor of that control's range. Delete,
 * DeleteUnsavedAllocationControl and Update find the control again by this tag, and the two Can
 * methods use the same tag to spot existing allocations. The Can methods return an empty string
 * when the action may go ahead and a message otherwise. Every method works on the live window
 * selection, and the delete and update paths select the control's range before calling
 * UtilEditor.GetSafeEditor on it.
 */
using System;
using System.Linq;
using System.Security.Policy;
using Microsoft.Office.Interop.Word;
using Lormevik.BreezePanel.AddIn.UtilWord;
using Lormevik.BreezePanel.Shared;
using Word = Microsoft.Office.Interop.Word;

namespace Lormevik.BreezePanel.AddIn.Objects
{
    /// <summary>
    /// Proxy that performs allocation actions in the word doc
    /// Created: 02 Feb 2012 10:54 AM
    /// </summary>
    public class Allocations
    {
        /// <summary>
        /// This method should be used with caution. By executing this method, 
        /// we assure that a single allocation can be allocated to one team member and one external person.
        /// Currently, we only allow to one person to allocate;
        /// Therefore, allocation.IsExternal stands for the external user of the 
        /// type of member is indicated in the allocation as an External Team member
        /// </summary>
        /// <returns>an empty string if the user can start an external or private allocation, the reason why not otherwise</returns>
        public static string CanCreatePrivateOrExternalAllocation()
        {
            // Reads the live selection. The checks below run in order, and the first one that
            // fails decides the message.
            Selection sel = Globals.ThisAddIn.Application.ActiveWindow.Selection;
            Range selRange = sel.Range;

            // With no range, no check runs, and the empty string lets the allocation start.
            if (selRange != null)
            {
                ContentControl parent = selRange.ParentContentControl;
                // If the innermost control around the selection carries the allocation tag prefix,
                // this would be a sub-allocation, which private or external members may not get.
                if (parent != null && parent.Tag != null && parent.Tag.Contains("Allocation_"))
                {
                    return
                        "Sub-Allocations are not allowed when allocating to private or external team members.";
                }

                if (UtilSelection.IsShapeSelected())
                {
                    return "Images are not supported for External or Private allocations. Please revise the selected area for this Contribution.";
                }

                if (selRange.Tables.Count > 0)
                {
                    // if a paragraph is after or before a table in the text
                    // then, the paragraph itself will be counted among the document tables
                    for (int index = 1; index <= selRange.Tables.Count; index++)
                    {
                        Table currentTable = selRange.Tables[index];
                        // Every table that touches the selection must appear whole in the selected
                        // text. A table whose full text is not a substring of the selection text,
                        // for example one with only two of its rows selected, is rejected.
                        if (selRange.Text.IndexOf(currentTable.Range.Text, StringComparison.InvariantCulture) == -1)
                        {
                            return
                                "You can only allocate the entire table. Please revise the selected area for this Allocation.\nTip: Select the table selection icon in the top left corner of your table to select the entire table.";
                        }
                    }
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Determines whether a visual element object can be created 
        /// in the current selection (for the current NOS user) or not
        /// </summary>
        /// <param name="contributorName">Full Name of the team member being added</param>
        /// <param name="contributorEmail">Email Address of the team member being added</param>
        /// <param name="currentUserEmail">Email of the current user</param>
        /// <returns>
        /// true if a visual element representing an allocation can be created, 
        /// false if not
        /// </returns>
        public static string CanCreate(string contributorName, string contributorEmail, bool isDocumentOwner, string currentUserEmail)
        {
            Selection sel = Globals.ThisAddIn.Application.ActiveWindow.Selection;
            // This is the innermost content control around the selection, or null. It is read
            // before any check runs.
            var parent = sel.ParentContentControl;

            // The duplicate check runs only when both name and email are given. GetSafeEditor
            // returns null both when the email is not an editor of the selection and on any COM
            // error.
            if (!String.IsNullOrEmpty(contributorName) && !String.IsNullOrEmpty(contributorEmail))
            {
                // check if this addition of editor is repeated
                if (
                    UtilEditor.GetSafeEditor(Globals.ThisAddIn.Application.ActiveWindow.Selection, contributorEmail) !=
                    null)
                {
                    return "This selection has already been allocated to " + contributorName;
                }
            }

            // it is not allowed to include an allocation in a selection that has one or substantial parts of one 
            if (sel.Range.ContentControls != null && sel.Range.ContentControls.Count > 0)
            {
                // Any control inside the selection whose tag contains "Allocation" blocks the
                // request, so a new allocation cannot enclose an existing one through this path.
                if (sel.Range.ContentControls.Cast<ContentControl>().Any(
                    contentControl => contentControl.Tag != null && contentControl.Tag.Contains("Allocation")))
                {
                    return "You are not allowed to allocate over an existing allocation";
                }
            }

            // Inside an allocation, the request becomes a sub-allocation. Only one level is
            // allowed, so a grandparent with the tag prefix stops it.
            if (parent != null && parent.Tag != null && parent.Tag.Contains("Allocation_"))
            {
                if (parent.ParentContentControl != null && parent.ParentContentControl.Tag != null &&
                    parent.ParentContentControl.Tag.Contains("Allocation_"))
                {
                    return "Creating an allocation inside a sub-allocation is not allowed.";
                }
                else
                {
                    // A non-owner may sub-allocate only where they are already an editor of the
                    // parent allocation's range.
                    var safeEditor = UtilEditor.GetSafeEditor(parent.Range, currentUserEmail);
                    if (!isDocumentOwner && safeEditor == null)
                    {
                        return "You do not have permission to allocate in this section.";
                    }
                    // A non-empty result here is not an error, because it carries the parent id.
                    // For the tag "Allocation_abc", the text after the prefix's 11 characters is
                    // "abc", which gives "sub-allocation_abc". Callers must tell this apart from
                    // the refusal messages.
                    return "sub-allocation_" + parent.Tag.Substring("Allocation_".Length);
                }
            }
            
            // Outside any allocation, only document owners may allocate, and owners fall through
            // to the empty string.
            if (!isDocumentOwner)
            {
                return
                    "Only document owners are allowed to create allocations in this part of the document. Please adjust your selection.";
            }

            return String.Empty;
        }

        /// <summary>
        /// Creates a new visual element representing a living allocation, with the specified data
        /// </summary>
        /// <param name="title">The title of the allocation</param>
        /// <param name="teamMemberEmail">The team member allocated in the given selection</param>
        /// <param name="teamMemberName">The full name of the team member</param>
        /// <returns>An Id that identifies the newly created allocation</returns>
        public static Guid Create(string title, string teamMemberEmail, string teamMemberName)
        {
            //creates allocation control id
            var allocationControlId = Guid.NewGuid();
            // The tag embeds the new id, and Delete, Update and the tag searches later match on
            // it.
            var tag = "Allocation_" + allocationControlId;
            // Editors.Add takes its argument by ref as an object, so the email is boxed once here.
            object email = teamMemberEmail;

            ContentControl newControl;
            try
            {
                // The control is built over the live selection range, and the title and team
                // member name are handed to the helper.
                newControl = UtilContentControl.CreateContentControl(Globals.ThisAddIn.Application.ActiveDocument, Globals.ThisAddIn.Application.ActiveWindow.Selection.Range, tag, title, teamMemberName);

            }
            catch (Exception)
            {
                // Any failure of the helper is replaced by a message for the user, and the
                // original exception is dropped.
                throw new Exception( "Unable to create allocation content control. Please adjust your selection.");
            }

            // A null result is reported as locked content, separately from a thrown error.
            if (newControl == null)
                throw new Exception( "Could not create an allocation for your selection. Please check that the contents is not locked.");

            // enable editor
            try
            {
                newControl.Range.Editors.Add(ref email);
            }
            catch ( Exception e)
            {
                // If the editor cannot be added, the control is removed so no half-made allocation
                // stays. Its contents are deleted too only when they are still the placeholder
                // "<name> please enter your answer here", so text the user had selected survives.
                newControl.Delete(newControl.Range.Text == String.Format("{0} please enter your answer here", teamMemberName));
                throw new Exception(String.Format("Cannot create allocation for team member '{0}'. {1}", email, e.Message));
            }

            // This is reached only when both the control and its editor exist.
            Globals.ThisAddIn.SaveRequired = true;
            return allocationControlId;
        }

        /// <summary>
        /// Deletes the embryonic allocation from the document and the 
        /// executor, to whom it was delegated to from the team
        /// </summary>
        /// <param name="controlId">The allocation control id on the document</param>
        /// <param name="emailAddress">The email address of the allocator</param>
        public static void DeleteUnsavedAllocationControl(string controlId, string emailAddress)
        {
            // Controls are found by the full tag. The loop handles just the first match and does
            // nothing when there is none.
            Word.ContentControls contentControls =
                Globals.ThisAddIn.Application.ActiveDocument.SelectContentControlsByTag("Allocation_" + controlId);

            foreach (ContentControl toDeleteControl in contentControls)
            {
                // The control's range is selected because the editor lookup works on the live
                // selection.
                toDeleteControl.Range.Select();
                // remove the external user
                var editor = UtilEditor.GetSafeEditor(Globals.ThisAddIn.Application.ActiveWindow.Selection, emailAddress);
                if (editor != null)
                {
                    editor.Delete();
                }

                // Placeholder text is cleared first, and the control is then removed with its
                // contents kept, so real text stays while the placeholder goes. Unlike Delete,
                // this method neither restores the selection nor sets SaveRequired.
                if (toDeleteControl.Range.Text.Contains("please enter your answer here")) toDeleteControl.Range.Text = string.Empty;
                toDeleteControl.Delete(false);
                break;
            }
        }

        /// <summary>
        /// Performs the 'remove allocation' action in the document
        /// </summary>
        public static void Delete(Guid allocationId, string emailAddress)
        {
            // The selection is saved first because the loop moves it onto the control, and it is
            // selected again at the end.
            var range = Globals.ThisAddIn.Application.ActiveWindow.Selection.Range;

            Word.ContentControls contentControls =
                Globals.ThisAddIn.Application.ActiveDocument.SelectContentControlsByTag(
                    "Allocation_" + allocationId);

            // Follows the same steps as DeleteUnsavedAllocationControl for the first control with
            // this id's tag. SaveRequired is set even when no control matched.
            foreach (ContentControl toDeleteControl in contentControls)
            {
                toDeleteControl.Range.Select();
                // remove the external user
                var editor = UtilEditor.GetSafeEditor(Globals.ThisAddIn.Application.ActiveWindow.Selection, emailAddress);
                if (editor != null)
                {
                    editor.Delete();
                }

                if (toDeleteControl.Range.Text.Contains("please enter your answer here")) toDeleteControl.Range.Text = string.Empty;
                toDeleteControl.Delete(false);
                break;
            }
            Globals.ThisAddIn.SaveRequired = true;
            range.Select();
        }

        /// <summary>
        /// Performs the 'update allocation' action in the document
        /// </summary>
        /// BPA-12604
        public static void Update(Guid allocationId, string title, string oldEmail, string newEmail)
        {
            // Boxed once for the by-ref Editors.Add calls below.
            object newEmailToAdd = newEmail;

            //update the document
            Word.ContentControls contentControls =
                Globals.ThisAddIn.Application.ActiveDocument.SelectContentControlsByTag("Allocation_" + allocationId);

            // Only the first control with the tag is updated. With none, nothing changes and
            // SaveRequired is left as it was.
            foreach (ContentControl toUpdateControl in contentControls)
            {
                //update the title of the allocation
                if (toUpdateControl.Title != title)
                {
                    toUpdateControl.Title = title;
                }
                //update the email of the editor
                if (oldEmail != newEmail)
                {
                    // A changed email rebuilds the control. The old editor is removed from the
                    // selected range, the control is deleted with its contents kept, and a new
                    // control with the same tag is made over the current selection.
                    toUpdateControl.Range.Select();
                    // oldEmail is the current editor being removed
                    var editor = UtilEditor.GetSafeEditor(Globals.ThisAddIn.Application.ActiveWindow.Selection, oldEmail);
                    if (editor != null)
                    {
                        editor.Delete();
                    }
                    toUpdateControl.Delete(false);

                    // add the new content control with the new editor
                    ContentControl newControl;
                    try
                    {
                        newControl = UtilContentControl.CreateContentControl(Globals.ThisAddIn.Application.ActiveDocument,
                                                                             Globals.ThisAddIn.Application.ActiveWindow.
                                                                                 Selection.Range,
                                                                             "Allocation_" + allocationId, title,
                                                                             newEmail);
                    } catch (Exception)
                    {
                        throw new Exception("Unable to create allocation content control. Please adjust your selection.");
                    }

                    if (newControl == null)
                        throw new Exception(
                            "Could not create an allocation for your selection. Please check that the contents is not locked.");

                    // enable editor
                    try
                    {
                        // The new email is added as an editor both through the selection and
                        // through the new control's range.
                        Globals.ThisAddIn.Application.ActiveWindow.Selection.Editors.Add(ref newEmailToAdd);
                        newControl.Range.Editors.Add(ref newEmailToAdd);
                    }
                    catch (Exception e)
                    {
                        // On failure the new control is removed, together with its contents only
                        // when they equal the placeholder built from the new email. The old
                        // control was deleted earlier, so after this throw the id has no control
                        // in the document.
                        newControl.Delete(newControl.Range.Text == String.Format("{0} please enter your answer here", newEmail));
                        throw new Exception(String.Format("Cannot create allocation for team member '{0}'. {1}",newEmailToAdd, e.Message));
                    }
                }
                // Set for the first matching control whether or not its title or email changed.
                Globals.ThisAddIn.SaveRequired = true;
                break;
            }
        }

        /// <summary>
        /// Performs the 'finish' action in the document: remove 'Breeze content', leaving the document
        /// ready for the final allocators to edit the content
        /// </summary>
        public static bool Finalize()
        {
            // The steps run in order inside one try. Any exception skips the rest, including the
            // save, is logged, and makes the result false.
            try
            {
                // Protection is lifted with an empty password before any editable range or control
                // is removed.
                UtilProtection.UnProtectDocument(String.Empty);

                UtilEditor.RemoveAllEditableRanges();

                UtilContentControl.RemoveAllocationControls();

                // Once editors and allocation controls are gone, every table of contents is
                // updated so its entries follow the edited text, and then the document is saved.
                Word.TablesOfContents tableOfContListToRefresh = Globals.ThisAddIn.Application.ActiveDocument.TablesOfContents;
                foreach (TableOfContents item in tableOfContListToRefresh)
                {
                    item.Update();
                }

                Globals.ThisAddIn.Application.ActiveDocument.Save();

                return true;
            }catch (Exception e)
            {
                BreezeLogHelper.Error(e);
            }
           
            return false;
        }
    }
}

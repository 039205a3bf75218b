using Microsoft.Office.Interop.Word;
using Lormevik.BreezePanel.AddIn;
using Lormevik.BreezePanel.AddIn.UtilWord;
using Lormevik.BreezePanel.Shared;
using System;
using System.Linq;

namespace Lormevik.BreezePanel.AddIn.Objects
{
    
	/// <summary>
	/// Static helpers that map allocations to content controls tagged "Allocation_" plus a GUID,
	/// with the assigned team member added as an editor of the control's range.
	/// </summary>
	public class Allocations
	{
		/// <summary>
		/// Returns an empty string when a private or external allocation may be made, otherwise a
		/// message to show the user.
		/// </summary>
		public static string CanCreatePrivateOrExternalAllocation()
		{
			Range range = Globals.ThisAddIn.Application.ActiveWindow.Selection.Range;
			if (range != null)
			{
				ContentControl parentContentControl = range.ParentContentControl;
				if (UtilSelection.IsShapeSelected())
				{
					return "Images are not supported for External or Private allocations. Please revise the selected area for this Contribution.";
				}
				// A table counts as wholly selected only when its full text appears inside the
				// selection text, so a partial table selection is refused.
				if (range.Tables.Count > 0)
				{
					int num = 1;
					while (true)
					{
						int num2 = num;
						int tables = range.Tables.Count;
						if (num2 > tables)
						{
							break;
						}
						Table table = range.Tables[num];
						if (range.Text.IndexOf(table.Range.Text, StringComparison.InvariantCulture) == -1)
						{
							return "You can only allocate the entire table. Please revise the selected area for this Allocation.\nTip: Select the table selection icon in the top left corner of your table to select the entire table.";
						}
						num = num + 1;
					}
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Returns an empty string when allowed, a message when refused, or "sub-allocation_" plus
		/// the parent's GUID when the selection lies inside an allocation; callers must tell these
		/// three results apart.
		/// </summary>
		public static string CanCreate(string contributorName, string contributorEmail, bool isDocumentOwner, string currentUserEmail)
		{
			Selection selection = Globals.ThisAddIn.Application.ActiveWindow.Selection;
			ContentControl parentContentControl = selection.ParentContentControl;
			if (!string.IsNullOrEmpty(contributorName))
			{
				if (!string.IsNullOrEmpty(contributorEmail))
				{
					// Only checked when both name and email are given; an existing editor entry
					// for this member on the selection means it is already allocated.
					if (UtilEditor.GetSafeEditor(selection, (object)contributorEmail) != null)
					{
						return $"This selection has already been allocated to { contributorName }";
					}
				}
			}
			if (selection.Range.ContentControls != null && selection.Range.ContentControls.Count > 0)
			{
				// Any allocation control inside the selection blocks a new one, which keeps
				// allocations from overlapping.
				if (selection.Range.ContentControls.Cast<ContentControl>().Any((ContentControl contentControl) => contentControl.Tag.Contains("Allocation")))
				{
					return $"You are not allowed to allocate over an existing allocation";
				}
			}
			if ((object)parentContentControl != null)
			{
				if ((object)parentContentControl.Tag != null)
				{
					if (parentContentControl.Tag.Contains("Allocation_"))
					{
						// Nesting is limited to one level: a parent allocation that itself sits in
						// an allocation is refused.
						if ((object)parentContentControl.ParentContentControl != null)
						{
							if ((object)parentContentControl.ParentContentControl.Tag != null)
							{
								if (parentContentControl.ParentContentControl.Tag.Contains("Allocation_"))
								{
									return $"Creating an allocation inside a sub-allocation is not allowed.";
								}
							}
						}
						Editor safeEditor = UtilEditor.GetSafeEditor(parentContentControl.Range, (object)currentUserEmail);
						// Inside an allocation, the document owner or that allocation's own editor
						// may sub-allocate.
						if (!isDocumentOwner && (object)safeEditor == null)
						{
							return $"You do not have permission to allocate in this section.";
						}
						// For example, tag "Allocation_1234" gives "sub-allocation_1234".
						return "sub-allocation_" + parentContentControl.Tag.Substring("Allocation_".Length);
					}
				}
			}
			if (!isDocumentOwner)
			{
				return "Only document owners are allowed to create allocations in this part of the document. Please adjust your selection.";
			}
			return string.Empty;
		}

		/// <summary>
		/// Returns the new allocation's GUID, which is also the tag suffix used later by Update and
		/// Delete.
		/// </summary>
		public static Guid Create(string title, string teamMemberEmail, string teamMemberName)
		{
			Guid result = Guid.NewGuid();
			string newTag = $"Allocation_{ result }";
			object editorEmail = teamMemberEmail;
			ContentControl contentControl;
			try
			{
				contentControl = UtilContentControl.CreateContentControl(Globals.ThisAddIn.Application.ActiveDocument, Globals.ThisAddIn.Application.ActiveWindow.Selection.Range, newTag, title, teamMemberName);
			}
			catch (Exception)
			{
				throw new Exception("Unable to create allocation content control. Please adjust your selection.");
			}
			if (contentControl == null)
			{
				throw new Exception("Could not create an allocation for your selection. Please check that the contents is not locked.");
			}
			try
			{
				contentControl.Range.Editors.Add(ref editorEmail);
			}
			catch (Exception err)
			{
				// Rolls the control back so no allocation is left without an editor; the content
				// is removed too only when it is still the placeholder text.
				contentControl.Delete(contentControl.Range.Text == $"{ teamMemberName } please enter your answer here");
				throw new Exception($"Cannot create allocation for team member '{ editorEmail }'. { err.Message }");
			}
			Globals.ThisAddIn.SaveRequired = true;
			return result;
		}

		/// <summary>
		/// Only the first control with the tag is handled, because of the break.
		/// </summary>
		public static void DeleteUnsavedAllocationControl(string controlId, string emailAddress)
		{
			ContentControls contentControlsByTag = Globals.ThisAddIn.Application.ActiveDocument.SelectContentControlsByTag($"Allocation_{ controlId }");
			foreach (ContentControl contentControl in contentControlsByTag)
			{
				// The selection is moved to the control because the editor lookup works on the
				// active selection.
				contentControl.Range.Select();
				Editor safeEditor = UtilEditor.GetSafeEditor(Globals.ThisAddIn.Application.ActiveWindow.Selection, (object)emailAddress);
				if ((object)safeEditor != null)
				{
					safeEditor.Delete();
				}
				// Placeholder text is cleared first so deleting the control does not leave it in
				// the document.
				if (contentControl.Range.Text.Contains("please enter your answer here"))
				{
					contentControl.Range.Text = string.Empty;
				}
				contentControl.Delete();
				break;
			}
		}

		/// <summary>
		/// Puts the user's original selection back after the control has been selected for the
		/// editor lookup.
		/// </summary>
		public static void Delete(Guid allocationId, string emailAddress)
		{
			Range range = Globals.ThisAddIn.Application.ActiveWindow.Selection.Range;
			ContentControls contentControlsByTag = Globals.ThisAddIn.Application.ActiveDocument.SelectContentControlsByTag($"Allocation_{ allocationId }");
			foreach (ContentControl contentControl in contentControlsByTag)
			{
				contentControl.Range.Select();
				Editor safeEditor = UtilEditor.GetSafeEditor(Globals.ThisAddIn.Application.ActiveWindow.Selection, (object)emailAddress);
				if ((object)safeEditor != null)
				{
					safeEditor.Delete();
				}
				if (contentControl.Range.Text.Contains("please enter your answer here"))
				{
					contentControl.Range.Text = string.Empty;
				}
				contentControl.Delete();
				break;
			}
			Globals.ThisAddIn.SaveRequired = true;
			range.Select();
		}

		public static void Update(Guid allocationId, string title, string oldEmail, string newEmail)
		{
			object obj = newEmail;
			ContentControls contentControlsByTag = Globals.ThisAddIn.Application.ActiveDocument.SelectContentControlsByTag($"Allocation_{ allocationId }");
			foreach (ContentControl contentControl in contentControlsByTag)
			{
				if (contentControl.Title != title)
				{
					contentControl.Title = title;
				}
				// A change of assignee rebuilds the control: the old editor and control are
				// removed, then a new control is made over the still-selected range.
				if (oldEmail != newEmail)
				{
					contentControl.Range.Select();
					Editor safeEditor = UtilEditor.GetSafeEditor(Globals.ThisAddIn.Application.ActiveWindow.Selection, (object)oldEmail);
					if ((object)safeEditor != null)
					{
						safeEditor.Delete();
					}
					contentControl.Delete();
					ContentControl itm;
					try
					{
						itm = UtilContentControl.CreateContentControl(Globals.ThisAddIn.Application.ActiveDocument, Globals.ThisAddIn.Application.ActiveWindow.Selection.Range, $"Allocation_{ allocationId }", title, newEmail);
					}
					catch (Exception)
					{
						throw new Exception("Unable to create allocation content control. Please adjust your selection.");
					}
					if (itm == null)
					{
						throw new Exception("Could not create an allocation for your selection. Please check that the contents is not locked.");
					}
					try
					{
						// The new editor is added to both the selection and the new control's
						// range.
						Globals.ThisAddIn.Application.ActiveWindow.Selection.Editors.Add(ref obj);
						itm.Range.Editors.Add(ref obj);
					}
					catch (Exception ex2)
					{
						Exception err = ex2;
						contentControl.Delete(contentControl.Range.Text == $"{ newEmail } please enter your answer here");
						throw new Exception($"Cannot create allocation for team member '{ obj }'. { err.Message }");
					}
				}
				Globals.ThisAddIn.SaveRequired = true;
				break;
			}
		}

		/// <summary>
		/// Removes the document password, editable ranges and allocation controls, then updates
		/// every table of contents and saves; returns false and logs on any failure.
		/// </summary>
		public static bool Finalize()
		{
			try
			{
				// Protection must be lifted first, or removing editors and controls would fail.
				UtilProtection.UnProtectDocument("");
				UtilEditor.RemoveAllEditableRanges();
				UtilContentControl.RemoveAllocationControls();
				TablesOfContents tablesOfContents = Globals.ThisAddIn.Application.ActiveDocument.TablesOfContents;
				foreach (TableOfContents item in tablesOfContents)
				{
					item.Update();
				}
				Globals.ThisAddIn.Application.ActiveDocument.Save();
				return true;
			}
			catch (Exception ex)
			{
				BreezeLogHelper.Error(ex);
			}
			return false;
		}

    }
}

using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools.Word.Extensions;
using Lormevik.BreezePanel.Shared;
using System;
using System.Collections.Generic;

namespace Lormevik.BreezePanel.AddIn.UtilWord
{
	public static class UtilEditor
	{
		/// <summary>
		/// Returns null instead of throwing when the email has no editor entry on the selection.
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
			return (Editor)null;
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
			return (Editor)null;
		}

		/// <summary>
		/// Failures are logged and swallowed so that one editor does not stop the remaining
		/// removals.
		/// </summary>
		public static void RemoveEditableRanges(object editorId)
		{
			try
			{
				Microsoft.Office.Tools.Word.Document vstoObject = Microsoft.Office.Tools.Word.Extensions.DocumentExtensions.GetVstoObject(Globals.ThisAddIn.Application.ActiveDocument);
				vstoObject.DeleteAllEditableRanges(ref editorId);
			}
			catch (Exception ex)
			{
				BreezeLogHelper.Error(ex);
			}
		}

		/// <summary>
		/// Walks the user's editable ranges and also opens each to everyone, stopping at the first
		/// range that already has an everyone editor.
		/// </summary>
		public static void EnableEditableRanges(object emailAddress)
		{
			try
			{
				Range range = Globals.ThisAddIn.Application.ActiveDocument.ActiveWindow.Selection.Range;
				object editorId = WdEditorType.wdEditorEveryone;
				Microsoft.Office.Tools.Word.Document vstoObject = Microsoft.Office.Tools.Word.Extensions.DocumentExtensions.GetVstoObject(Globals.ThisAddIn.Application.ActiveDocument);
				vstoObject.EnforceStyle = false;
				// Selecting the user's ranges makes the editor lookup below apply to them.
				vstoObject.SelectAllEditableRanges(ref emailAddress);
				Editor safeEditor = GetSafeEditor(Globals.ThisAddIn.Application.ActiveWindow.Selection, emailAddress);
				if ((object)safeEditor != null)
				{
					while (true)
					{
						Range nextRange = safeEditor.NextRange;
						Editor safeEditor2 = GetSafeEditor(nextRange, editorId);
						if ((object)safeEditor2 != null)
						{
							break;
						}
						nextRange.Select();
						object editorId2 = editorId;
						nextRange.Editors.Add(ref editorId2);
					}
					// Puts back the selection saved before the loop.
					range.Select();
				}
			}
			catch (Exception ex)
			{
				BreezeLogHelper.Error(ex);
			}
		}

		/// <summary>
		/// Removes ranges for each named editor in the document, then for the four built-in editor
		/// groups, so no permission is left over.
		/// </summary>
		public static void RemoveAllEditableRanges()
		{
			try
			{
				List<string> allEditors = UtilWordXml.GetAllEditors(Globals.ThisAddIn.Application.ActiveDocument);
				foreach (string item in allEditors)
				{
					RemoveEditableRanges(item);
				}
				List<int> list = new List<int>();
				list.Add(Convert.ToInt32(WdEditorType.wdEditorCurrent));
				list.Add(Convert.ToInt32(WdEditorType.wdEditorEditors));
				list.Add(Convert.ToInt32(WdEditorType.wdEditorEveryone));
				list.Add(Convert.ToInt32(WdEditorType.wdEditorOwners));
				foreach (int item2 in list)
				{
					object editorId = item2;
					RemoveEditableRanges(editorId);
				}
			}
			catch (Exception ex)
			{
				BreezeLogHelper.Error(ex);
			}
		}
	}
}

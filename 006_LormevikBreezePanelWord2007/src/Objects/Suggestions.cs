using System.IO;
using System;
using System.Windows.Forms;
using System.Security;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Core;
using Office = Microsoft.Office.Core;
using Word = Microsoft.Office.Interop.Word;
using Lormevik.BreezePanel.Shared;
using Lormevik.BreezePanel.Word2007.UtilWord;
using Lormevik.BreezePanel.Word2007.Objects;
using System.Web;

namespace Lormevik.BreezePanel.Word2007.Objects
{
	public class Suggestions
	{

		#region FunctionWithSelectionObj

		public static SelectionInformation GetSelectedContentRange(Document activeDocument, bool useWholeDocument)
		{
			object missingValue = Type.Missing;
			Console.Write(activeDocument.ActiveWindow.Selection.Text);
			Console.Write(activeDocument.ActiveWindow.Selection.Start);
			Console.Write(activeDocument.ActiveWindow.Selection.End);
			SelectionInformation selInfo = new SelectionInformation()
			                               	{
			                               		SelectedRange =
			                               			useWholeDocument
			                               				? activeDocument.Range(ref missingValue, ref missingValue)
			                               				: activeDocument.ActiveWindow.Selection.Range,
			                               		Selection = activeDocument.ActiveWindow.Selection,
			                               		WholeDocumentSelected = useWholeDocument
			                               	};

			return selInfo;
		}

		public static byte[] GetSelectedContent(Document activeDocument, bool useWholeDocument)
		{
			Word.Application objApp = null;
			Word.Document objDoc = null;

			object missingValue = Type.Missing;
			object filePath = Path.GetTempPath() + "SuggestedContent.docx";
			object fileFormat = WdSaveFormat.wdFormatDocumentDefault;
			object locking = false;
			object encoding = MsoEncoding.msoEncodingUTF8;
			object lineEnd = WdLineEndingType.wdCRLF;
			object saveoptions = WdSaveOptions.wdDoNotSaveChanges;
			bool isTableCell = false;

			#region Selection/Copy

			try
			{
				// User has not explicitly selected any content - we will take the whole
				// document.

				if (useWholeDocument == true)
				{
					Range range = activeDocument.Range(ref missingValue, ref missingValue);
					range.Copy();
					Marshal.ReleaseComObject(range);
				}
				else
				{
					Selection selection = activeDocument.ActiveWindow.Selection;
					selection.Copy();
					if (activeDocument.ActiveWindow.Selection.ShapeRange.Count !=0
					|| activeDocument.ActiveWindow.Selection.InlineShapes.Count != 0
						)
					{
						if (activeDocument.ActiveWindow.Selection.Text == null)
						{
							isTableCell = true;
						}
					}
					Marshal.ReleaseComObject(selection);
				}
			    
				// Create another word instance to paste into.
				objApp = new Microsoft.Office.Interop.Word.Application();
				objApp.Visible = false; // <- this stops the new window
				objDoc = objApp.Documents.Add(ref missingValue,
										ref missingValue, ref missingValue, ref locking);

				// Http caller message has a maximum length allowed. If the provider is sent
				// a document that is too big it will throw an exception. Copying a large
				// document into another document without the formatting makes the new
				// document a manageable size.
				object option;
				if (isTableCell) {
					option = WdPasteDataType.wdPasteShape;
				} else {
					option = WdPasteDataType.wdPasteHTML;
				}
				object link = false;
				object placement = WdOLEPlacement.wdInLine;

				objDoc.Content.PasteSpecial(ref missingValue, ref link, ref placement,
										ref missingValue, ref option, ref missingValue, ref missingValue);

				objDoc.Saved = false;

				// Save the new document to a temp directory.
				objDoc.SaveAs(ref filePath, ref fileFormat, ref locking,
							  ref missingValue, ref locking, ref missingValue,
							  ref locking, ref locking, ref locking, ref locking, ref locking, ref encoding,
							  ref locking, ref locking, ref lineEnd, ref locking);

				// Kill the word instance.
				objDoc.Close(ref saveoptions, ref missingValue, ref missingValue);

#endregion

				#region Read New File Into A Byte Array

				// Read the bytes into a content buffer.
				byte[] bytes;
				bytes = File.ReadAllBytes(filePath.ToString());

				#endregion

				// Put the cursor back.
				UtilSelection.MoveForwardOne(activeDocument.ActiveWindow.Selection);
				Marshal.ReleaseComObject(activeDocument);

				return bytes;
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				// Release the objects, of those a failed copy got to.
				if (objApp != null) objApp.Quit(ref saveoptions, ref missingValue, ref missingValue);
				if (objDoc != null) Marshal.ReleaseComObject(objDoc);
				if (objApp != null) Marshal.ReleaseComObject(objApp);
				GC.Collect();
			}
		}

		#endregion
	}
}

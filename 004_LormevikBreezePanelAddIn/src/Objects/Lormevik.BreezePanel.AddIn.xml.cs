namespace Lormevik.BreezePanel.AddIn.Objects;
using System;
using System.IO;
using System.Linq;
using System.Xml.Schema;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Document = Microsoft.Office.Interop.Word.Document;

/// <summary>
/// Captures the user's selection or whole document, copies it through a hidden Word instance and
/// returns the saved .docx bytes.
/// </summary>
public class Suggestions
{
    public static SelectionInformation GetSelectedContentRange(Document activeDocument, bool useWholeDocument)
    {
        var missingType = Type.Missing;

        Console.Write(activeDocument.ActiveWindow.Selection.Text);
        Console.Write(activeDocument.ActiveWindow.Selection.Start);
        Console.Write(activeDocument.ActiveWindow.Selection.End);
        // Whole-document mode uses a range built from missing start and end arguments, covering
        // the entire document.
        var results = new SelectionInformation
        {
            SelectedRange = useWholeDocument
                ? activeDocument.Range(ref missingType, ref missingType)
                : activeDocument.ActiveWindow.Selection.Range,
            Selection = activeDocument.ActiveWindow.Selection,
            WholeDocumentSelected = useWholeDocument
        };
        return results;
    }

    public static byte[] GetSelectedContent(Document activeDocument, bool useWholeDocument)
    {
        Application objApp = null;
        Document tempDoc = null;

        var missingType = Type.Missing;
        object saveFilename = Path.GetTempPath() + @"SuggestedContent.docx";
        object format = WdSaveFormat.wdFormatXMLDocument;
        object falseVal = false;
        object encoding = MsoEncoding.msoEncodingUTF8;
        object xmlLineEnding = WdLineEndingType.wdCRLF;
        object saveOption = WdSaveOptions.wdDoNotSaveChanges;
        bool pasteInline = false;
        try
        {
            // Copy the whole document or the current selection.
            if (useWholeDocument)
            {
                // Get full range content ranges.
                var sourceRange = activeDocument.Range(ref missingType, ref missingType);
                sourceRange.Copy();
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sourceRange);
            }
            else
            {
                // Get selection range.
                var selection = activeDocument.ActiveWindow.Selection;
                selection.Copy();
                // A selection holding only shapes can have null Text; then the clipboard is pasted
                // as an inline shape instead of RTF.
                if (activeDocument.ActiveWindow.Selection.ShapeRange.Count != 0 ||
                    activeDocument.ActiveWindow.Selection.InlineShapes.Count != 0)
                {
                    if (activeDocument.ActiveWindow.Selection.Text == null)
                    {
                        pasteInline = true;
                    }
                }

                System.Runtime.InteropServices.Marshal.ReleaseComObject(selection);
            }

            // Release the source document from memory.
            System.Runtime.InteropServices.Marshal.ReleaseComObject(activeDocument);

            // Create temp document application and paste content.
            objApp = new Application { Visible = false };
            // The last argument false makes the new document invisible in the hidden instance.
            tempDoc = objApp.Documents.Add(ref missingType, ref missingType, ref missingType, ref falseVal);

            object dataType = pasteInline ? WdPasteDataType.wdPasteInlineShape : WdPasteDataType.wdPasteRTF;
            object link = false;
            object placement = WdOLEPlacement.wdInLine;

            tempDoc.Content.PasteSpecial(ref missingType, ref link, ref placement, ref missingType, ref dataType,
                ref missingType, ref missingType);
            // Marks the pasted content as unsaved so SaveAs2 writes it out.
            tempDoc.Saved = false;
            object itemMissing = System.Reflection.Missing.Value;
            tempDoc.SaveAs2(ref saveFilename, ref format, ref falseVal, ref missingType, ref falseVal,
                ref missingType, ref falseVal, ref falseVal, ref falseVal, ref falseVal, ref falseVal, ref encoding,
                ref falseVal, ref falseVal, ref xmlLineEnding, ref falseVal, ref itemMissing);

            // Close the temp document.
            tempDoc.Close(ref saveOption, ref missingType, ref missingType);

            // The file was closed just above, so its bytes can be read; the fixed temp name means
            // every call overwrites the previous file.
            var results = File.ReadAllBytes(saveFilename.ToString());

            // Move the selection.
            object unit = System.Reflection.Missing.Value;
            object extend = System.Reflection.Missing.Value;
            activeDocument.ActiveWindow.Selection.Move(ref unit, ref extend);

            return results;
        }
        finally
        {
            object originalFormat = missingType;
            object routeDocument = missingType;
            // Quit runs before releasing tempDoc and objApp, so the hidden instance closes even if
            // pasting or saving threw.
            if (objApp != null)
            {
                objApp.Quit(ref saveOption, ref originalFormat, ref routeDocument);
            }
            if (tempDoc != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(tempDoc);
            }
            if (objApp != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(objApp);
            }
            // Forces collection so released runtime callable wrappers drop their COM references
            // promptly.
            GC.Collect();
        }
    }
}

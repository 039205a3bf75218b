/*
 * Exports either the user's selection or the whole document as a standalone DOCX byte array for a
 * suggestions request. It also hands out uniquely named temporary files. The export goes through
 * the clipboard: it copies content from the active document and pastes it into a new document in a
 * separate, hidden Word instance. It then saves that document to a fixed temp path and reads the
 * file back as bytes. The hidden instance is quit and released in a finally block whenever it was
 * started. GetSelectedContentRange describes the same choice without copying anything.
 * UtilFileManager records each name it generates so that Cleanup can delete them together.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Word;
using System.IO;
using System.Collections.Generic;


namespace Lormevik.BreezePanel.AddIn.Objects
{
    using BreezePanel;

    public class Suggestions
    {
        /// <summary>
        /// Return the document's range of the selected text
        /// </summary>
        /// <param name="activeDocument"></param>
        /// <param name="useWholeDocument"></param>
        /// <returns></returns>
        public static SelectionInformation GetSelectedContentRange(Document activeDocument, bool useWholeDocument)
        {
            // The selection's text, start and end are written to the console before the range is
            // chosen.
            object missing = System.Type.Missing;

            System.Console.Write(activeDocument.ActiveWindow.Selection.Text);
            System.Console.Write(activeDocument.ActiveWindow.Selection.Start);
            System.Console.Write(activeDocument.ActiveWindow.Selection.End);


            SelectionInformation si = new SelectionInformation();
            // Range with both bounds missing covers the whole main document. Otherwise the current
            // selection's range is used. The Selection object itself is stored in either case.
            si.SelectedRange =  useWholeDocument ? activeDocument.Range(ref missing, ref missing) : activeDocument.ActiveWindow.Selection.Range;
            si.Selection = activeDocument.ActiveWindow.Selection;
            si.WholeDocumentSelected = useWholeDocument;

            return si;
        }

        /// <summary>
        /// Returns a byte[] array to be sent to Lormevik for suggestions.  First creates a copy of the selected content
        /// then creates a new word document and saves off the new document in DOCX format as a new file.  Inside the file
        /// the method will paste whatever is in the clipboard.  This enables pasting large sets of content such as shapes, text, content controls, etc.
        /// </summary>
        /// <param name="activeDocument"></param>
        /// <param name="useWholeDocument"></param>
        /// <returns></returns>
        public static byte[] GetSelectedContent(Document activeDocument, bool useWholeDocument)
        {
            Microsoft.Office.Interop.Word.Application app = null;
            Microsoft.Office.Interop.Word.Document doc = null;
            object missing = System.Type.Missing;
            // The same file name in the temp folder is used on every call, so each export
            // overwrites the previous one.
            object outputFile = System.IO.Path.GetTempPath() + "SuggestedContent.docx";
            object fileFormat = WdSaveFormat.wdFormatDocumentDefault;
            object falseValue = false;
            object encoding = Microsoft.Office.Core.MsoEncoding.msoEncodingUTF8;
            object lineEnding = WdLineEndingType.wdCRLF;
            object saveOptions = WdSaveOptions.wdDoNotSaveChanges;
            bool shapeOnly = false;

            try
            {
                //select the text to be evaluated.
                if (useWholeDocument)
                {
                    Microsoft.Office.Interop.Word.Range range = activeDocument.Range(ref missing, ref missing);
                    // Copying replaces whatever the user had on the clipboard.
                    range.Copy();

                    System.Runtime.InteropServices.Marshal.ReleaseComObject(range);
                }
                else
                {
                    Microsoft.Office.Interop.Word.Selection selection = activeDocument.ActiveWindow.Selection;

                    selection.Copy();

                    //see if we are copying a shape only (no text)
                    if ((activeDocument.ActiveWindow.Selection.ShapeRange.Count >0 || activeDocument.ActiveWindow.Selection.InlineShapes.Count >0) && activeDocument.ActiveWindow.Selection.Text == null)
                        shapeOnly = true;

                    System.Runtime.InteropServices.Marshal.ReleaseComObject(selection);
                }

                // A new ApplicationClass starts a separate Word instance, so the scratch document
                // never opens among the user's windows.
                app = new Microsoft.Office.Interop.Word.ApplicationClass();
                app.Visible = false; //hides the added document / no way to disable pop-ups either

                // Open the new word document.
                doc = app.Documents.Add(ref missing, ref missing, ref missing, ref falseValue);
                // Content that was found to be shapes only is pasted as a shape. Everything else
                // is pasted as HTML.
                object pasteType = shapeOnly ? WdPasteDataType.wdPasteShape : WdPasteDataType.wdPasteHTML;

                //turning off link because was causing issues with document sizes
                object link = false;
                object dataType = WdOLEPlacement.wdInLine;

                doc.Content.PasteSpecial(
                    ref missing, ref link, ref dataType, ref missing, ref pasteType, ref missing, ref missing);
                doc.Saved = false;

                //save the content as a SAME name (force overwrite if file exists)
                // Save the existing selection into a new word word file.
                // The ToString try code and second parameter to SaveAs may not be required. But it's good to save it in the right format specifically if you are working with macros
                byte[] retVal;
                object oMissing = System.Reflection.Missing.Value;
                // The arguments are positional. The file format is Word's default DOCX,
                // AddToRecentFiles is false so the temp file stays off the recent list, the
                // encoding is UTF-8 and line endings are CRLF.
                doc.SaveAs2(ref outputFile, ref fileFormat, ref falseValue, ref missing, ref falseValue, ref missing,
                            ref falseValue, ref falseValue, ref falseValue, ref falseValue, ref falseValue, ref encoding, ref falseValue,
                            ref falseValue, ref lineEnding, ref falseValue, ref oMissing);

                // The scratch document is closed without saving before the file is read, so Word
                // has finished writing it.
                doc.Close(ref saveOptions, ref missing, ref missing);

                //read the saved file
                retVal = File.ReadAllBytes(outputFile.ToString());

                object unit;
                object extend;

                unit = oMissing;
                extend = oMissing;

                // With the unit and count missing, Move collapses the original selection, so the
                // copied content no longer appears selected.
                activeDocument.ActiveWindow.Selection.Move(ref unit, ref extend);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(activeDocument);

                return retVal;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {

                //close the app
                object doNotSaveChanges = missing;
                object originalFormat = missing;

                if (app != null)
                {
                    // Quitting without saving ends the hidden instance, including when an earlier
                    // step threw.
                    app.Quit(ref saveOptions, ref doNotSaveChanges, ref originalFormat);
                }

                if (doc != null)
                {
                    // Releasing the runtime callable wrappers and then forcing a collection drops
                    // the remaining COM references to the hidden instance.
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(doc);
                }
                if (app != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(app);
                }

                System.GC.Collect();
            }
        }
    }

    public class UtilFileManager
    {
        public UtilFileManager()
        {
            // The list starts empty and only grows through GetFileName.
            Files = new List<string>();
        }

        private List<string> _files;
        public List<string> Files
        {
            get { return _files; }
            private set { _files = value; }
        }

        public string GetFileName(string fileType)
        {
            //attempt to create a temporary file name and  use it to store the full  breezedocument

            string temporaryFileName;

            if (!string.IsNullOrEmpty(fileType))
            {
                // The name is the temp path plus "Breeze", a new GUID, a dot and the type. For
                // example, "pdf" gives "Breeze<guid>.pdf". The type is expected without a leading
                // dot, because ".pdf" would produce two dots.
                temporaryFileName = string.Format(System.IO.Path.GetTempPath() + "Breeze{0}." + fileType, System.Guid.NewGuid());
            }
            else
            {
                // A null or empty type falls back to ".docx".
                temporaryFileName = string.Format(System.IO.Path.GetTempPath() + "Breeze{0}.docx", System.Guid.NewGuid());
            }

            // The name is recorded even though no file is created here. Cleanup later tries every
            // recorded name.
            Files.Add(temporaryFileName);

            return temporaryFileName;
        }

        public void Cleanup()
        {
            // An error on one path is ignored so the remaining files are still deleted. The list
            // is not cleared, so calling Cleanup again retries the same names.
            foreach (string s in Files)
            {
                try
                {
                    File.Delete(s);
                }
                catch
                {
                }
            }
        }
    }
}

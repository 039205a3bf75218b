/*
 * Gathers the user's selection, or the whole document, for a suggestion. GetSelectedContentRange
 * only describes it as a SelectionInformation. GetSelectedContent copies it through the clipboard
 * into a hidden second Word instance, saves that as a .docx in the temp folder and returns the
 * file's bytes. The hidden instance is quit and released in the finally block, whether the steps
 * succeed or fail.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Word;
using System.IO;
using Exception = System.Exception;

namespace Lormevik.BreezePanel.Word2013.Objects
{
    public class Suggestions
    {
        /// <summary>
        /// Passing Missing for both start and end yields the range of the whole main document
        /// story; otherwise the active selection's range is used. Selection is set in either case.
        /// </summary>
        public static SelectionInformation GetSelectedContentRange(Document activeDocument, bool useWholeDocument)
        {
            object miss_object = System.Type.Missing;

            //Check Selection totals
            Console.Write(activeDocument.ActiveWindow.Selection.Text);
            Console.Write(activeDocument.ActiveWindow.Selection.Start);
            Console.Write(activeDocument.ActiveWindow.Selection.End);

            var selectionInformation = new SelectionInformation()
                                           {
                                               SelectedRange =
                                                   useWholeDocument
                                                       ? activeDocument.Range(ref miss_object, ref miss_object)
                                                       : activeDocument.ActiveWindow.Selection.Range,
                                               Selection = activeDocument.ActiveWindow.Selection,
                                               WholeDocumentSelected = useWholeDocument
                                           };

            return selectionInformation;
        }

        /// <summary>
        /// Replaces the clipboard contents as a side effect of copying.
        /// </summary>
        public static byte[] GetSelectedContent(Document activeDocument, bool useWholeDocument)
        {
            Microsoft.Office.Interop.Word.Application wordApp = null;

            Microsoft.Office.Interop.Word.Document selctedDoccument = null;

            object miss_object = System.Type.Missing;

            // The file name is fixed, so each call overwrites the previous output in the temp
            // folder.
            object filename = Path.GetTempPath() + "SuggestedContent.docx";

            object fileFormat = WdSaveFormat.wdFormatDocumentDefault;

            object readOnly = false;

            object wdEncode = Microsoft.Office.Core.MsoEncoding.msoEncodingUTF8;

            object endlineType = WdLineEndingType.wdCRLF;

            object saveOption = WdSaveOptions.wdDoNotSaveChanges;

            bool dataIsShape = false;

            try
            {
                //select whole activeDocument
                if (useWholeDocument)
                {
                    Range selectRange = activeDocument.Range(ref miss_object, ref miss_object);
                    selectRange.Copy();
                    Marshal.ReleaseComObject(selectRange);
                }
                else
                {
                    Selection selectionToCopy = activeDocument.ActiveWindow.Selection;
                    selectionToCopy.Copy();

                    // Only a selection that contains shapes and has null text is pasted as shapes;
                    // everything else is pasted as HTML.
                    if ((activeDocument.ActiveWindow.Selection.ShapeRange.Count > 0 ||
                        activeDocument.ActiveWindow.Selection.InlineShapes.Count > 0) &&
                        (activeDocument.ActiveWindow.Selection.Text) == null)
                    {
                        dataIsShape = true;
                    }

                    Marshal.ReleaseComObject(selectionToCopy);
                }
                
                wordApp = new Microsoft.Office.Interop.Word.Application { Visible = false };

                // readOnly (false) is passed as the Visible argument, so the new document stays
                // hidden too.
                selctedDoccument = wordApp.Documents.Add(ref miss_object, ref miss_object, ref miss_object, ref readOnly);

                object dataType = (dataIsShape) ? 
                    WdPasteDataType.wdPasteShape:WdPasteDataType.wdPasteHTML;

                object link = false;

                object placement = WdOLEPlacement.wdInLine;
                
                //paste to selctedDoccument
                selctedDoccument.Content.PasteSpecial(ref miss_object, ref link, ref placement, ref miss_object, ref dataType, ref miss_object, ref miss_object);

                selctedDoccument.Saved = false;
                
                // The shared false value fills every boolean SaveAs2 option, such as
                // AddToRecentFiles. Missing leaves the passwords and the compatibility mode at
                // their defaults.
                selctedDoccument.SaveAs2(ref filename, 
                                ref fileFormat, ref readOnly, ref miss_object, ref readOnly, ref miss_object, ref readOnly, ref readOnly,
                                  ref readOnly, ref readOnly, ref readOnly, ref wdEncode, ref readOnly, ref readOnly,
                                  ref endlineType, ref readOnly, ref miss_object);

                selctedDoccument.Close(ref saveOption, ref miss_object, ref miss_object);

                // The file is read only after Close, so the hidden instance no longer holds it
                // open.
                byte[] byteContent = File.ReadAllBytes(filename.ToString());

                //Move cursor after pasted element
                activeDocument.ActiveWindow.Selection.Move(Missing.Value, Missing.Value);
                // The caller's document object is released once it is read no more.
                Marshal.ReleaseComObject(activeDocument);
                
                return byteContent;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Quit runs before the COM references are released, on both the success and the
                // failure path.
                if (wordApp != null) wordApp.Quit(ref saveOption, ref miss_object, ref miss_object);
                if (selctedDoccument != null) Marshal.ReleaseComObject(selctedDoccument);
                if (wordApp != null) Marshal.ReleaseComObject(wordApp);
                GC.Collect();
            }
        }
    }
}

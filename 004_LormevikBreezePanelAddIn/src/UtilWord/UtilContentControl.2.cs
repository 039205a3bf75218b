using System;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Word;
using Lormevik.BreezePanel.Shared;
using Word = Microsoft.Office.Interop.Word;
using WordForms = Microsoft.Office.Tools.Word;

namespace Lormevik.BreezePanel.AddIn.UtilWord
{
    public static partial class UtilContentControl
    {
        /// <summary>
        /// Wraps the range in a rich-text content control carrying the given tag and title and
        /// returns the underlying interop control; on failure the error is logged and rethrown.
        /// </summary>
        public static ContentControl CreateContentControl(
            Word.Document document, Word.Range range, string tag, string title, string teamMemberName)
        {
            WordForms.RichTextContentControl richTextContent = null;

            try
            {
                // Read before the control is added, because adding it can change the selection; a
                // shape counts as selected text only when the selection is not inside a text box.
                var isTextSelected = UtilSelection.IsTextSelected() || (UtilSelection.IsShapeSelected() && !UtilSelection.IsSelectionInTextBox());

                var newDocument = WordForms.Extensions.DocumentExtensions.GetVstoObject(document);

                try
                {
                    // If the user selected shape text or just a single cell then we can not add range to the selection
                    // If this operation fails we'll catch the exception and throw an exception
                    richTextContent = newDocument.Controls.AddRichTextContentControl(range, Guid.NewGuid().ToString());
                }
                catch (COMException ex)
                {
                    if (null != richTextContent)
                    {
                        richTextContent.Delete(true);
                    }
                    // This COM error code is passed through unchanged; any other COM failure
                    // becomes a generic "Invalid Selection" error.
                    if (-2146824090 == ex.ErrorCode)
                    {
                        throw ex;
                    }
                    throw new Exception("Invalid Selection");
                }
                
                richTextContent.Tag = tag;
                richTextContent.Title = title;

                // With no text selected the control would be empty, so it gets a prompt naming the
                // team member.
                if (!isTextSelected)
                {
                    richTextContent.Text = teamMemberName + " please enter your answer here";
                }

                return richTextContent.InnerObject;
            }
            catch (Exception ex)
            {
                BreezeLogHelper.Error(ex);

                if (null != richTextContent)
                {
                    // Passing true deletes the contents along with the control only when they are
                    // still the untouched prompt; otherwise the user's text is kept.
                    richTextContent.Delete(richTextContent.Text == teamMemberName + " please enter your answer here");
                }
                throw ex;
            }
        }

        /// <summary>
        /// Errors are logged, not rethrown, so a failure partway leaves the controls already
        /// removed gone and the rest in place.
        /// </summary>
        public static void RemoveAllocationControls()
        {
            try
            {
                // Remove all content controls in the body of the document
                RemoveContentControls(Globals.ThisAddIn.Application.ActiveDocument.ContentControls);

                // Check the header and footer in each section of the document
                foreach (Section section in Globals.ThisAddIn.Application.ActiveDocument.Sections)
                {
                    foreach (HeaderFooter header in section.Headers)
                    {
                        RemoveContentControls(header.Range.ContentControls);
                    }

                    foreach (HeaderFooter footer in section.Footers)
                    {
                        RemoveContentControls(footer.Range.ContentControls);
                    }
                }

                // Remove all content controls in any text boxes in the document
                foreach (Word.Shape shape in Globals.ThisAddIn.Application.ActiveDocument.Shapes)
                {
                    // Only auto shapes and text boxes are searched, since other shape types are
                    // not expected to hold a text frame.
                    if (shape.Type == Microsoft.Office.Core.MsoShapeType.msoAutoShape || shape.Type == Microsoft.Office.Core.MsoShapeType.msoTextBox)
                    {
                        RemoveContentControls(shape.TextFrame.TextRange.ContentControls);
                    }
                }
            }
            catch (Exception ex)
            {
                BreezeLogHelper.Error(ex);
            }
        }

        public static void NavigateToControl(string tag)
        {
            try
            {
                var controls = Globals.ThisAddIn.Application.ActiveDocument.SelectContentControlsByTag(tag);
                foreach (ContentControl control in controls)
                {
                    control.Range.Select();
                    // Tags need not be unique; only the first match is selected.
                    break; // just take the first control in the collection
                }
            }
            catch (Exception ex)
            {
                BreezeLogHelper.Error(ex);
            }
        }
    }
}

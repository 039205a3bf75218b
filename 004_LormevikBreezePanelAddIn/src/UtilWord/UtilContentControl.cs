/*
 * Manages answer-region content controls in the active Word document. It creates a tagged
 * rich-text control over a range, strips controls from every story while keeping their content,
 * and moves the selection to a control found by tag. Creation goes through the VSTO host item for
 * the document and uses the current selection state to decide whether to write placeholder text.
 * Removal and navigation log their errors and continue, while creation logs and then rethrows.
 */
using System;
using System.Linq;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools.Word.Extensions;
using Lormevik.BreezePanel.Shared;

namespace Lormevik.BreezePanel.AddIn.UtilWord
{
    public static partial class UtilContentControl
    {
        //RichTextContentControl 
        public static ContentControl CreateContentControl(Document document, Range range, string tag, string title,
            string teamMemberName)
        {
            Microsoft.Office.Tools.Word.RichTextContentControl cc = null;

            try
            {
                // This is read before the control is added. It is true when text is selected, or a
                // shape that is not inside a text box. In that case the selected content stays
                // inside the new control and no placeholder text is written.
                var isDirectSelection = UtilSelection.IsTextSelected() ||
                                        (UtilSelection.IsShapeSelected() && !UtilSelection.IsSelectionInTextBox());
                var wDocument = document.GetVstoObject();

                try
                {
                    // Each control gets a new GUID as its VSTO name so names never collide. The
                    // caller's identifiers go into the tag and title instead.
                    cc = wDocument.Controls.AddRichTextContentControl(range, Guid.NewGuid().ToString());
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    if (cc != null) cc.Delete(true);

                    //unable to add text -- see if it is from trying to add inside a content control
                    if (ex.ErrorCode == -2146824090)
                    {
                        // For this one error code the original COM exception is passed up
                        // unchanged.
                        throw ex;
                    }

                    // Any other COM error is replaced by a generic "Invalid Selection" exception.
                    throw new Exception("Invalid Selection");
                }

                if (cc != null)
                {
                    cc.Tag = tag;
                    cc.Title = title;
                    if (!isDirectSelection)
                    {
                        cc.Text = teamMemberName + " please enter your answer here";
                    }
                }

                // The caller receives the underlying interop ContentControl, not the VSTO wrapper.
                return cc.InnerObject;
            }
            catch (Exception ex)
            {
                BreezeLogHelper.Error(ex);

                // A control created before the failure is deleted. Its contents go with it only
                // when its text still equals the generated placeholder. For example, with "Ann"
                // the text "Ann please enter your answer here" is removed, but content the user
                // selected is kept.
                if (cc != null) cc.Delete(cc.Text == teamMemberName + " please enter your answer here");
                throw ex;
            }
        }

        /// <summary>
        /// Deletes all content controls on the document without deleting the content
        /// </summary>
        public static void RemoveAllocationControls()
        {
            // The traversal runs in this order: the document's own collection, then each section's
            // headers and footers, then floating shapes. Every collection found is passed to
            // RemoveContentControls. An exception stops the rest of the traversal and is only
            // logged.
            try
            {
                //first level
                RemoveContentControls(Globals.ThisAddIn.Application.ActiveDocument.ContentControls);

                //nested content controls
                foreach (Section wordDocSection in Globals.ThisAddIn.Application.ActiveDocument.Sections)
                {
                    foreach (HeaderFooter header in wordDocSection.Headers)
                    {
                        RemoveContentControls(header.Range.ContentControls);
                    }
                    foreach (HeaderFooter footer in wordDocSection.Footers)
                    {
                        RemoveContentControls(footer.Range.ContentControls);
                    }
                }

                foreach (Shape wordDocShape in Globals.ThisAddIn.Application.ActiveDocument.Shapes)
                {
                    // Only AutoShapes and text boxes are searched. Every other shape type falls
                    // into the empty branch and is skipped.
                    if (wordDocShape.Type != Microsoft.Office.Core.MsoShapeType.msoAutoShape &&
                        wordDocShape.Type != Microsoft.Office.Core.MsoShapeType.msoTextBox)
                    {
                    }
                    else
                    {
                        RemoveContentControls(wordDocShape.TextFrame.TextRange.ContentControls);
                    }
                }
            }
            catch (Exception ex)
            {
                BreezeLogHelper.Error(ex);
            }
        }

        /// <summary>
        /// Removes the allocation controls (tag "Allocation_...") of the collection, keeping their content.
        /// </summary>
        private static void RemoveContentControls(ContentControls contentControls)
        {
            foreach (ContentControl contentControl in contentControls.Cast<ContentControl>().ToList())
            {
                if (contentControl.Tag != null && contentControl.Tag.StartsWith("Allocation_"))
                {
                    contentControl.Delete(false);
                }
            }
        }

        public static void NavigateToControl(string tag)
        {
            try
            {
                // Only the first control with a matching tag is selected. With no match the loop
                // does nothing.
                var cc = Globals.ThisAddIn.Application.ActiveDocument.SelectContentControlsByTag(tag);

                foreach (ContentControl control in cc)
                {
                    control.Range.Select();
                    break;
                }
            }
            catch (Exception ex)
            {
                BreezeLogHelper.Error(ex);
            }
        }
    }
}

using System;
using System.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools.Word.Extensions;
using Lormevik.BreezePanel.Shared;
using HeaderFooter = Microsoft.Office.Interop.Word.HeaderFooter;
using Shape = Microsoft.Office.Interop.Word.Shape;
using Table = Microsoft.Office.Interop.Word.Table;

namespace Lormevik.BreezePanel.Word2013.UtilWord
{
    public static partial class UtilContentControl
    {
        #region PUBLIC STATIC METHODS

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
        /// Removes allocation controls from the body, every header and footer, and autoshapes and
        /// text boxes, the only shapes whose text frames are searched; any error is logged, not
        /// thrown.
        /// </summary>
        public static void RemoveAllocationControls()
        {
            try
            {
                RemoveContentControls(Globals.ThisAddIn.Application.ActiveDocument.ContentControls);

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

                foreach (Shape shape in Globals.ThisAddIn.Application.ActiveDocument.Shapes)
                {
                    if (shape.Type != MsoShapeType.msoAutoShape &&
                        shape.Type != MsoShapeType.msoTextBox)
                        continue;

                    RemoveContentControls(shape.TextFrame.TextRange.ContentControls);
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

        /// <summary>
        /// Selects the first control with this tag; when none match, nothing changes.
        /// </summary>
        public static void NavigateToControl(string tag)
        {
            try
            {
                ContentControls contentControls = Globals.ThisAddIn.Application.ActiveDocument.SelectContentControlsByTag(tag);

                foreach (ContentControl contentControl in contentControls)
                {
                    contentControl.Range.Select();

                    break;
                }
            }
            catch (Exception ex)
            {
                BreezeLogHelper.Error(ex);
            }
        }
        #endregion PUBLIC STATIC METHODS
    }
}

using System;
using System.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Lormevik.BreezePanel.Shared;
using Column = Microsoft.Office.Interop.Word.Column;
using HeaderFooter = Microsoft.Office.Interop.Word.HeaderFooter;
using Shape = Microsoft.Office.Interop.Word.Shape;
using Table = Microsoft.Office.Interop.Word.Table;

namespace Lormevik.BreezePanel.Word2013.UtilWord
{
    public static partial class UtilContentControl
    {
        #region PUBLIC STATIC METHODS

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

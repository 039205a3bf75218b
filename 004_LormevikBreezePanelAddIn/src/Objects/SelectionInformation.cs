/*
 * Builds HTML that previews a selection: a line of text with the page count or a heading,
 * followed, unless the whole document is chosen, by an img tag that points to a PNG of the
 * selection. The PNG is drawn and written to the temp folder the first time SelectionPreviewUrl is
 * read, which also fills Base64Preview, and later reads reuse the same path. The image comes from
 * the active window's current selection, not from SelectedRange or Selection; those two only
 * decide the text and whether an image is shown.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Policy;
using Microsoft.Office.Interop.Word;

namespace Lormevik.BreezePanel.AddIn.Objects
{
    public class SelectionInformation
    {
        /// <summary>
        /// Empty until the first preview is made. Once it is set, no new image is drawn.
        /// </summary>
        private string _selectionPreviewUrl;

        public string Base64Preview { get; set; }

        public bool WholeDocumentSelected { get; set; }
        public Range SelectedRange { get; set; }

        public Selection Selection { get; set; }

        public string SelectionSummary
        {
            get
            {
                return SelectionSimpleSummary +
                       (!WholeDocumentSelected
                            ? SelectionImage
                            : string.Empty);
            }
        }

        public string SelectionSimpleSummary
        {
            get
            {
                // SelectedRange must be set before this is read. A page count of zero is shown as
                // one page.
                var pagesCount = SelectedRange.ComputeStatistics(WdStatistic.wdStatisticPages);
                pagesCount = pagesCount == 0 ? 1 : pagesCount;

                if (WholeDocumentSelected)
                    return "<div>The whole document will be suggested (" + pagesCount + " page" + (pagesCount == 1 ? "" : "s") + " in total)</div>";
                else if (Selection != null)
                {
                    return
                        "<div>A preview of the first page of your selection appears below:</div>";
                }
                return string.Empty;
            }
        }

        public string SelectionPreviewUrl
        {
            get
            {
                try
                {
                    if(string.IsNullOrEmpty(_selectionPreviewUrl))
                    {
                        // The path is set before drawing. If a later step fails, the same path is
                        // still returned, and later reads make no new attempt.
                        _selectionPreviewUrl = Path.GetTempPath() + "suggestion_preview_" + DateTime.Now.ToString("yyMMddHHmmss") + ".png" 
                            ;

                        var enhancedBits = (byte[])Globals.ThisAddIn.Application.ActiveDocument.ActiveWindow.
                                                           Selection.Range.EnhMetaFileBits;
                        var pageSelected = Convert.ToInt32(
                            Globals.ThisAddIn.Application.ActiveDocument.ActiveWindow.Selection.Range.get_Information(
                                WdInformation.wdActiveEndPageNumber));

                        // The canvas is the size of the page holding the selection's active end,
                        // converted from points to pixels and multiplied by 1.25. A 612 by 792
                        // point page at 96 DPI gives 1020 by 1320 pixels.
                        var height = (float) (Globals.ThisAddIn.Application.PointsToPixels(
                        (float)
                        Globals.ThisAddIn.Application.ActiveDocument.ActiveWindow.Panes[1].Pages[pageSelected].Height, true)*1.25);
                        var width = (float)(Globals.ThisAddIn.Application.PointsToPixels(
                        (float)
                        Globals.ThisAddIn.Application.ActiveDocument.ActiveWindow.Panes[1].Pages[pageSelected].Width, false)*1.25);

                        var canvas = new Size((int)width, (int)height);
                        var imageStream = new MemoryStream(enhancedBits);

                        var fullImage = Image.FromStream(imageStream);

                        var newImage = new Bitmap(canvas.Width, canvas.Height);
                        var graphics = Graphics.FromImage(newImage);
                        graphics.Clear(Color.White);
                        // The selection's metafile is drawn at a fifth of its size, 50 pixels in
                        // from the top left, on white.
                        graphics.DrawImage(fullImage, 50, 50, fullImage.Width / 5, fullImage.Height / 5);
                        newImage.Save(_selectionPreviewUrl, ImageFormat.Png);

                        // Read back from the saved file, so Base64Preview is set only when the
                        // save succeeded.
                        Base64Preview = Convert.ToBase64String(File.ReadAllBytes(_selectionPreviewUrl));
                        // Clean up
                        imageStream.Dispose();
                        fullImage.Dispose();
                        newImage.Dispose();
                        graphics.Dispose();
                        
                        GC.Collect();
                    }
                }
                catch
                {
                    return _selectionPreviewUrl;
                }

                return _selectionPreviewUrl;
            }
        }

        public string SelectionImage
        {
            get
            {
                // Reading SelectionPreviewUrl here is what makes the image.
                if (Selection != null)
                {
                    return
                        "<div style=\"width:100%; height: 300px; overflow: scroll;\"><img alt=\"Preview extract\" src=\"" +
                        SelectionPreviewUrl + "\" /></div>";
                }

                return string.Empty;
            }
        }
    }
}

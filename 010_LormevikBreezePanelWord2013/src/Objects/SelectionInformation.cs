/*
 * Describes a selection for display as HTML: a short text summary plus, unless the whole document
 * is chosen, an img tag pointing at a PNG preview. The preview is rendered lazily into a temp file
 * on first use of SelectionPreviewUrl, which also fills Base64Preview. The path is cached, so
 * later reads reuse it.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Microsoft.Office.Interop.Word;

namespace Lormevik.BreezePanel.Word2013.Objects
{
    public class SelectionInformation
    {
        private string _selectionPreviewUrl;

        public string Base64Preview { get; set; }

        public bool WholeDocumentSelected { get; set; }

        public Range SelectedRange { get; set; }

        public Selection Selection { get; set; }

        /// <summary>
        /// The preview image is appended only when not whole-document. Reading this renders the
        /// preview if a Selection is set.
        /// </summary>
        public string SelectionSummary
        {
            get
            {
                return SelectionSimpleSummary +
                       (!WholeDocumentSelected ? SelectionImage : string.Empty);
            }
        }

        public string SelectionSimpleSummary
        {
            get
            {
                int numberOfPages = SelectedRange.ComputeStatistics(WdStatistic.wdStatisticPages);
                // A range that Word reports as zero pages is shown as one. For 3 pages the text
                // reads "(3 pages in total)", for 1 it reads "(1 page in total)".
                numberOfPages = numberOfPages == 0 ? 1 : numberOfPages;

                if (WholeDocumentSelected)
                    return "<div>The whole document will be suggested (" + numberOfPages + " page" + ((numberOfPages == 1) ? "" : "s") + " in total)</div>";

                if (Selection != null)
                {
                    return "<div>A preview of the first page of your selection appears below:</div>";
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
                    // The path is stored before rendering, so once it is set it is returned as is
                    // and nothing is drawn again. Any exception is swallowed and the stored path
                    // is returned.
                    if (string.IsNullOrEmpty(_selectionPreviewUrl))
                    {
                        _selectionPreviewUrl = Path.GetTempPath() + "suggestion_preview_" +
                                               DateTime.Now.ToString("yyMMddHHmmss") + ".png";

                        // The preview comes from the active window's selection, not SelectedRange.
                        // The first page of the first pane sets the canvas size.
                        byte[] docContent = Globals.ThisAddIn.Application.ActiveDocument.ActiveWindow.Selection.Range.EnhMetaFileBits;
                        byte[] mainDocumentContent = Globals.ThisAddIn.Application.ActiveDocument.ActiveWindow.Panes[1].Pages[1].EnhMetaFileBits;

                        Size requestedImageSize;

                        using (var ms = new MemoryStream(mainDocumentContent))
                        {
                            using (Image i = Image.FromStream(ms))
                            {
                                // The canvas is one fifth of the first page's metafile size: a
                                // 5000×6500 page gives a 1000×1300 bitmap.
                                requestedImageSize = new Size(i.Width / 5, i.Height / 5);
                            }
                        }

                        using (var ms = new MemoryStream(docContent))
                        {
                            using (Image i = Image.FromStream(ms))
                            {
                                using (var bitmap = new Bitmap(requestedImageSize.Width, requestedImageSize.Height))
                                {
                                    Graphics g = Graphics.FromImage(bitmap);

                                    g.Clear(Color.White);

                                    // The selection is scaled by the same fifth and drawn 50
                                    // pixels in from the top-left on white, so content past the
                                    // canvas edge is cut off.
                                    g.DrawImage(i, 50, 50, i.Width / 5, i.Height / 5);

                                    bitmap.Save(_selectionPreviewUrl, ImageFormat.Png);
                                    g.Dispose();

                                    Base64Preview = Convert.ToBase64String(File.ReadAllBytes(_selectionPreviewUrl));
                                }
                            }
                        }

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

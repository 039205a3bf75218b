/*
 * Builds HTML fragments that describe the current selection: a page-count or heading line, plus a
 * preview image unless the whole document is selected. The preview is rendered once per instance
 * from the selection's enhanced metafile onto a white bitmap sized from its page. It is saved as a
 * PNG in the temp folder, and Base64Preview is filled as a side effect. SelectedRange must be set
 * before either summary is read, since the page count uses it.
 */
using System;
using Microsoft.Office.Interop.Word;
using System.IO;
using System.Drawing.Imaging;

namespace Lormevik.BreezePanel.Word2007.Objects
{
  public class SelectionInformation
  {
    string _selectionPreviewUrl;

    public string Base64Preview { get; set; }

    public bool WholeDocumentSelected { get; set; }

    public Range SelectedRange { get; set; }

    public Selection Selection { get; set; }

    public string SelectionSummary
    {
      get
      {
        return SelectionSimpleSummary + (!WholeDocumentSelected ? SelectionImage : string.Empty);
      }
    }

    public string SelectionSimpleSummary
    {
      get
      {
        int pages = SelectedRange.ComputeStatistics(WdStatistic.wdStatisticPages);
        // A zero page count is shown as 1, so the text reads "1 page", while 3 gives "3 pages".
        pages = pages == 0 ? 1 : pages;

        if (WholeDocumentSelected)
        {
          return "<div>The whole document will be suggested (" + pages + " page" + (pages == 1 ? "" : "s") + " in total)</div>";
        }
        else if (Selection != null)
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
          // The path is cached in the field, so later reads reuse the first image even if the
          // selection changes; the file name's timestamp has one-second resolution.
          if (string.IsNullOrEmpty(_selectionPreviewUrl))
          {
            _selectionPreviewUrl = System.IO.Path.GetTempPath() + "suggestion_preview_" + System.DateTime.Now.ToString("yyMMddHHmmss") + ".png";

            byte[] image = (byte[]) Globals.ThisAddIn.Application.ActiveDocument.ActiveWindow.Selection.Range.EnhMetaFileBits;
            int selectionPageNumber = Convert.ToInt32(Globals.ThisAddIn.Application.ActiveDocument.ActiveWindow.Selection.Range.get_Information(WdInformation.wdActiveEndPageNumber));
            object falseObj = false;
            object trueObj = true;
            // Bitmap size is the selection's page converted to pixels and scaled by 1.25; at 96
            // dpi a 792-point-high page gives 1056 pixels, then 1320.
            float imageHeight = (float)(Globals.ThisAddIn.Application.PointsToPixels((float)Globals.ThisAddIn.Application.ActiveDocument.ActiveWindow.Panes[1].Pages[selectionPageNumber].Height, ref trueObj) * 1.25);
            float imageWidth = (float)(Globals.ThisAddIn.Application.PointsToPixels((float)Globals.ThisAddIn.Application.ActiveDocument.ActiveWindow.Panes[1].Pages[selectionPageNumber].Width, ref falseObj) * 1.25);
            System.Drawing.Size imageSize = new System.Drawing.Size((int)imageWidth, (int)imageHeight);
            using (MemoryStream resourceStream = new MemoryStream(image))
            using (System.Drawing.Image resourceImage = System.Drawing.Image.FromStream(resourceStream))
            using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(imageSize.Width, imageSize.Height))
            {
              System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp);
              g.Clear(System.Drawing.Color.White);
              // The metafile is drawn 50 pixels in from the top-left corner and shrunk to 1/4.9 of
              // its size.
              g.DrawImage(resourceImage, 50, 50, (int)(resourceImage.Width / 4.9), (int)(resourceImage.Height / 4.9));
              bmp.Save(_selectionPreviewUrl, ImageFormat.Png);
              g.Dispose();

              Base64Preview = Convert.ToBase64String(File.ReadAllBytes(_selectionPreviewUrl));
            }

            System.GC.Collect();
          }
        }
        catch
        {
          // On failure the path assigned before the exception is returned, and Base64Preview may
          // stay unset.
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
          // Reading SelectionPreviewUrl here renders the preview file on first use.
          return "<div style=\"width:100%; height: 300px; overflow: scroll;\"><img alt=\"Preview extract\" src=\"" + SelectionPreviewUrl + "\" /></div>";
        }
        else
        {
          return string.Empty;
        }
      }
    }
  }
}

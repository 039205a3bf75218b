using Microsoft.Office.Interop.Word;
using System;
using System.IO;

namespace Lormevik.BreezePanel.AddIn.Objects
{
	public class SelectionInformation
	{
		private string _selectionPreviewUrl;

		public string Base64Preview { get; set; }

		public bool WholeDocumentSelected { get; set; }

		public Range SelectedRange { get; set; }

		public Selection Selection { get; set; }

		/// <summary>
		/// The image is added only for a partial selection; a whole-document selection shows just
		/// the page count.
		/// </summary>
		public string SelectionSummary => SelectionSimpleSummary + ((!WholeDocumentSelected) ? SelectionImage : string.Empty);

		public string SelectionSimpleSummary
		{
			get
			{
				int num = SelectedRange.ComputeStatistics(WdStatistic.wdStatisticPages);
				// A count of zero is shown as one page, so the text never says "0 pages".
				num = ((num == 0) ? 1 : num);
				if (WholeDocumentSelected)
				{
					return "<div>The whole document will be suggested (" + num + " page" + ((num == 1) ? "" : "s") + " in total)</div>";
				}
				if ((object)Selection != null)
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
				// The preview file is made once per instance and reused; a failure returns the
				// path even when no file was written.
				if (string.IsNullOrEmpty(_selectionPreviewUrl))
				{
					try
					{
						// The name carries the time to the second, so two previews made in the
						// same second share a file.
						_selectionPreviewUrl = Path.GetTempPath() + "suggestion_preview_" + DateTime.Now.ToString("yyMMddHHmmss") + ".png";
						byte[] array = (byte[])Globals.ThisAddIn.Application.ActiveDocument.ActiveWindow.Selection.Range.EnhMetaFileBits;
						int num = Convert.ToInt32(Globals.ThisAddIn.Application.ActiveDocument.ActiveWindow.Selection.Range.get_Information(WdInformation.wdActiveEndPageNumber));
						object obj = true;
						// The bitmap is the page size in pixels scaled by 1.25, for example 800
						// pixels high becomes 1000.
						float num2 = (float)(Globals.ThisAddIn.Application.PointsToPixels(Globals.ThisAddIn.Application.ActiveDocument.ActiveWindow.Panes[1].Pages[num].Height, obj) * 1.25);
						object obj2 = false;
						float num3 = (float)(Globals.ThisAddIn.Application.PointsToPixels(Globals.ThisAddIn.Application.ActiveDocument.ActiveWindow.Panes[1].Pages[num].Width, obj2) * 1.25);
						System.Drawing.Size size = new System.Drawing.Size((int)num3, (int)num2);
						using (MemoryStream stream = new MemoryStream(array))
						{
							using (System.Drawing.Image image = System.Drawing.Image.FromStream(stream))
							{
								using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(size.Width, size.Height))
								{
									System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap);
									graphics.Clear(System.Drawing.Color.White);
									// The metafile is drawn at a fifth of its size with a 50-pixel
									// margin on a white background.
									graphics.DrawImage(image, 50, 50, image.Width / 5, image.Height / 5);
									bitmap.Save(_selectionPreviewUrl, System.Drawing.Imaging.ImageFormat.Png);
									Base64Preview = Convert.ToBase64String(File.ReadAllBytes(_selectionPreviewUrl));
								}
							}
						}
						GC.Collect();
					}
					catch
					{
						return _selectionPreviewUrl;
					}
				}
				return _selectionPreviewUrl;
			}
		}

		public string SelectionImage
		{
			get
			{
				if ((object)Selection != null)
				{
					return "<div style=\"width:100%; height: 300px; overflow: scroll;\"><img alt=\"Preview extract\" src=\"" + SelectionPreviewUrl + "\" /></div>";
				}
				return string.Empty;
			}
		}
	}
}

/*
 * Returns the active document's full name when it parses as a Uri; any exception, for example with
 * no open document, gives an empty string.
 */
using System;
using Microsoft.Office.Interop.Word;

namespace Lormevik.BreezePanel.Word2007.UtilWord
{
  public class UtilDocument
  {
    public static string GetActiveDocumentUrl()
    {
      String url = string.Empty;
      
      try
      {
        url = Globals.ThisAddIn.Application.ActiveDocument.FullName;
        Uri newUri = new Uri(url);
      }
      catch (Exception)
      {
        url = string.Empty;
      }

      return url;
    }
  }
}

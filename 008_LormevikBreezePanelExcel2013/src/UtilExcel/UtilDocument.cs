/*
 * Returns the active workbook's full name, preferring the workbook in a Protected View window, and
 * reports whether a workbook has no saved path.
 */
using System;
using Lormevik.BreezePanel.Excel2013;
using Microsoft.Office.Interop.Excel;

namespace Lormevik.BreezePanel.Excel2013.UtilExcel
{
  public static class UtilDocument
  {
    public static string GetActiveDocumentUrl()
    {
      string activeDocumentUrl = string.Empty;
      try
      {
        if ( Globals.ThisAddIn.Application.ActiveProtectedViewWindow == null )
          activeDocumentUrl = Globals.ThisAddIn.Application.ActiveWorkbook.FullName;
        else
          activeDocumentUrl = Globals.ThisAddIn.Application.ActiveProtectedViewWindow.Workbook.FullName;
        // The Uri is built only to check the name. An unsaved name such as Book1 throws and yields
        // an empty string.
        new Uri( activeDocumentUrl );
      }
      catch
      {
        activeDocumentUrl = string.Empty;
      }

      return activeDocumentUrl;
    }

    public static bool IsEmbeddedDocument( Workbook document )
    {
      try
      {
        // An empty path counts as embedded. If reading Path throws, the result is false.
        if ( document.Path == null || document.Path.Length == 0  )
          return true;
      }
      catch ( System.Exception )
      {
      }

      return false;
    }

  }
}

/*
 * Hands out unique temp-folder file paths of the form Breeze plus a new GUID and records each one,
 * so Cleanup can later delete every path it has issued.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Lormevik.BreezePanel.Excel2013.Objects
{
  public class UtilFileManager
  {
    public UtilFileManager()
    {
      Files = new List<string>();
    }

    public List<string> Files { get; private set; }

    public string GetFileName(string fileType)
    {
      string filename;

      // A null or empty fileType falls back to docx; "xlsx" gives a path such as the temp folder
      // plus BreezeGUID.xlsx.
      if ( !string.IsNullOrEmpty(fileType) )
        filename = string.Format( Path.GetTempPath() + "Breeze{0}." + fileType, Guid.NewGuid() );
      else
        filename = string.Format( Path.GetTempPath() + "Breeze{0}.docx", Guid.NewGuid() );
      Files.Add( filename );
      return filename;
    }

    public void Cleanup()
    {
      // Failed deletes are ignored. The list is never cleared, so a later call retries every path.
      foreach ( string f in Files )
      {
        try
        {
          File.Delete( f );
        }
        catch
        {
        }
      }
    }
  }
}

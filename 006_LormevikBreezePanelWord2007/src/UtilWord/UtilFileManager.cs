/*
 * Hands out unique temp-folder file names and records each one so that Cleanup can delete them
 * later.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Lormevik.BreezePanel.Shared;

namespace Lormevik.BreezePanel.Word2007.UtilWord
{
  public class UtilFileManager
  {
    // File Key for tracking
    public List<string> Files { get; private set; }
     
    public UtilFileManager()
    {
      // Initialize elements
      this.Files = new List<string>();
    }


    public string GetFileName(string fileType)
    {
      string fileName;
      if (!string.IsNullOrEmpty(fileType))
      {
        // A null or empty type defaults to docx; "pdf" gives "Breeze", a new GUID and ".pdf" in
        // the temp folder.
        fileName = string.Format(Path.GetTempPath() + "Breeze{0}." + fileType, Guid.NewGuid());
      }
      else
      {
        fileName = string.Format(Path.GetTempPath() + "Breeze{0}.docx", Guid.NewGuid());
      }

      Files.Add(fileName);
      return fileName;
    }

    public void Cleanup()
    {
      foreach (var file in Files)
      {
        try
        {
          // Delete errors are ignored per file, and names stay in the list after Cleanup.
          File.Delete(file);
        }
        catch
        {
        }
      }
    }
  }
}

/*
 * Hands out unique temporary file paths and records each one so Cleanup can delete them later.
 * Cleanup tries every recorded path, ignores any deletion error, and does not clear the list.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Lormevik.BreezePanel.Excel2007.Objects
{
    public class UtilFileManager
    {
        public UtilFileManager()
        {
            this.Files = new List<string>();
        }

        public List<string> Files { get; private set; }

        public string GetFileName(string fileType)
        {
            string fileName;
            if (!string.IsNullOrEmpty(fileType))
            {
                // fileType is appended after a dot, so "xlsx" gives a path like
                // <temp>Breeze<guid>.xlsx; a null or empty type falls back to docx.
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
            foreach (string file in Files)
            {
                try
                {
                    File.Delete(file);
                }
                catch
                {
                    // Nothing we can do about this
                }
            }
        }
    }
}

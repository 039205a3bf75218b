/*
 * Hands out unique temporary file paths and records each one, so that Cleanup can later try to
 * delete them all.
 */
using System;
using System.Collections.Generic;
using System.IO;

using d = System.Drawing;

namespace Lormevik.BreezePanel.Powerpoint2013.Objects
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
                if (fileType.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                {
                    throw new ArgumentException("Invalid file type.", "fileType");
                }
                // For fileType "png" this gives the temp folder plus "Breeze", a new GUID and
                // ".png"; a null or empty type falls back to ".pptx".
                fileName = string.Format(Path.GetTempPath() + "Breeze{0}." + fileType, Guid.NewGuid());
            }
            else
            {
                fileName = string.Format(Path.GetTempPath() + "Breeze{0}.pptx", Guid.NewGuid());
            }
            this.Files.Add(fileName);
            return fileName;
        }

        public void Cleanup()
        {
            foreach (string file in this.Files)
            {
                // Each delete is wrapped on its own, so one locked file does not stop the rest.
                try
                {
                    File.Delete(file);
                }
                catch
                {
                }
            }
        }
    }
}

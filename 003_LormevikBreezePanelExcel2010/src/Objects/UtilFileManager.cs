/*
 * Hands out unique temp-file paths, using .docx when no type is given, and records them so Cleanup
 * can delete them later. No file is created here.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Lormevik.BreezePanel.Excel2010.Objects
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
            string fileName;

            if (!String.IsNullOrEmpty(fileType))
                fileName = String.Format(Path.GetTempPath() + @"Breeze{0}." + fileType, Guid.NewGuid());
            else
                fileName = String.Format(Path.GetTempPath() + @"Breeze{0}.docx", Guid.NewGuid());

            Files.Add(fileName);
            return fileName;
        }

        /// <summary>
        /// Delete errors are ignored per file, and the list is not cleared, so a second call tries
        /// the same paths again.
        /// </summary>
        public void Cleanup()
        {
            foreach (string fileName in Files)
            {
                try
                {
                    File.Delete(fileName);
                }
                catch 
                {
                }
            }
        }
    }
}

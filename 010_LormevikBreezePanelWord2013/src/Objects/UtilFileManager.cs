/*
 * Hands out unique temp file paths and remembers each one so Cleanup can delete them later.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Lormevik.BreezePanel.Word2013.Objects
{
    public class UtilFileManager
    {
        public UtilFileManager()
        {
            Files = new List<string>();
        }

        public List<string> Files { get; private set; }

        /// <summary>
        /// Pass the extension without a dot; empty or null gives .docx. For example, "pdf" yields
        /// the temp folder plus "Breeze", a new GUID and ".pdf".
        /// </summary>
        public string GetFileName(string fileType)
        {
            string filename;

            if (!String.IsNullOrEmpty(fileType))
            {
                filename = string.Format(Path.GetTempPath() + "Breeze{0}." + fileType, Guid.NewGuid());
            }
            else
            {
                filename = string.Format(Path.GetTempPath() + "Breeze{0}.docx", Guid.NewGuid());
            }

            Files.Add(filename);

            return filename;
        }

        /// <summary>
        /// Errors are ignored per file, and the list is not cleared, so a second call tries every
        /// path again.
        /// </summary>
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
                }
            }
        }
    }
}

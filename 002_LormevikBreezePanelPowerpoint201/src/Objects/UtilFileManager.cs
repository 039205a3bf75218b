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

        // Fields
        public List<string> Files { get; private set; }

        // Methods
        public string GetFileName(string fileType)
        {
            string str;
            if (!string.IsNullOrEmpty(fileType))
            {
                if (fileType.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                {
                    throw new ArgumentException("Invalid file type.", "fileType");
                }
                str = string.Format(Path.GetTempPath() + "Breeze{0}." + fileType, Guid.NewGuid());
            }
            else
            {
                str = string.Format(Path.GetTempPath() + "Breeze{0}.pptx", Guid.NewGuid());
            }
            this.Files.Add(str);
            return str;
        }

        public void Cleanup()
        {
            foreach (string file in this.Files)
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

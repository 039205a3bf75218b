namespace Lormevik.BreezePanel.AddIn.Objects
{
	using System;
	using System.Collections.Generic;
	using System.IO;

    /// <summary>
    /// Hands out unique temp file names and remembers them so Cleanup can delete them all.
    /// </summary>
    public class UtilFileManager
	{
	    public List<string> Files { get; private set; }

	    /// <summary>
	    /// Gets fully qualified file name to a file based on format provided.
	    /// </summary>
	    /// <param name="fileType">Name of file extension to finalize the file name.</param>
	    public string GetFileName(string fileType)
		{
			string fileName;

			if (!String.IsNullOrEmpty(fileType))
			{
				//generic type
				fileName = String.Format(Path.GetTempPath() + "Breeze{0}." + fileType, Guid.NewGuid());
			}
			else
			{
				//docx type
				fileName = String.Format(Path.GetTempPath() + "Breeze{0}.docx", Guid.NewGuid());
			}

		    Files.Add(fileName);

		    return fileName;
		}

	    public UtilFileManager()
	    {
	        Files = new List<string>();
	    }

	    public void Cleanup()
	    {
	        // Names stay in the list after deletion, so repeated Cleanup calls retry them.
	        foreach (var file in Files)
	        {
	            try
	            {
	                File.Delete(file);
	            }
	            catch 
	            { }
            }
	    }
	}
}

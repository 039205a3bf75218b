/*
 * Reads facts about the active Word document: its full name, whether it has no saved path, and the
 * names of its co-authors. Each helper catches exceptions and falls back to an empty string or
 * false.
 */
using System;
using Microsoft.Office.Interop.Word;

namespace Lormevik.BreezePanel.AddIn.UtilWord
{
    public static class UtilDocument
    {
        public static string GetActiveDocumentUrl()
        {
            var filename = string.Empty;
            try
            {
                //inner exception handling: untested
                if (Globals.ThisAddIn.Application.ActiveProtectedViewWindow == null)
                {
                    filename = Globals.ThisAddIn.Application.ActiveDocument.FullName;
                }else
                {
                    
                    filename = Globals.ThisAddIn.Application.ActiveProtectedViewWindow.Document.FullName;

                }
                // The Uri is built only as a test. A name that is not an absolute path or URL
                // throws, and the result is then an empty string.
                var uri = new Uri(filename);
            }
            catch
            {
                filename = string.Empty;
            }
            return filename;
        }

        public static bool IsEmbeddedDocument(Document document)
        {
            try
            {
                // A null or empty path counts as embedded, and any exception counts as not
                // embedded.
                if (document.Path == null || document.Path.Length == 0)
                {
                    return true;
                }
            }
            catch (Exception e)
            {
            }
            return false;
        }

        /// <summary>
        /// Returns the Author os current allocations, separated by semicolon ';'
        /// Returns string.Empty if the document has only one author/editor
        /// </summary>
        /// <returns></returns>
        public static string GetCoAuthoringUsers()
        {
            try
            {
                var coAuthoringUsers = string.Empty;

                // With two authors X and Y the result is "X;Y". With one author or none, or on any
                // error, it is empty.
                if (Globals.ThisAddIn.Application.ActiveDocument.CoAuthoring.Authors.Count > 1)
                {
                    foreach (CoAuthor author in Globals.ThisAddIn.Application.ActiveDocument.CoAuthoring.Authors)
                    {
                        coAuthoringUsers += author.Name + ";";
                    }

                    return coAuthoringUsers.TrimEnd(new[] {';'});
                }
            }
            catch (Exception e)
            {
                return string.Empty;
            }
            return string.Empty;
        }
    }
}

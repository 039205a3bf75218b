using Microsoft.Office.Interop.Word;
using Lormevik.BreezePanel.Shared;
using System;

namespace Lormevik.BreezePanel.AddIn.UtilWord
{
    /// <summary>
    /// This class provides utility methods to enable handling of information about Word documents.
    /// </summary>
    public static class UtilDocument
    {
        /// <summary>
        /// Returns the host document URL from the ActiveDocument, in a protected view this returns the document
        /// shown in the protected view window.
        /// </summary>
        public static string GetActiveDocumentUrl()
        {
            var docUrl = string.Empty;
            try
            {
                // ActiveDocument is not the document shown in protected view, so that window's
                // document is read instead.
                if (Globals.ThisAddIn.Application.ActiveProtectedViewWindow == null)
                {
                    docUrl = Globals.ThisAddIn.Application.ActiveDocument.FullName;
                }
                else
                {
                    docUrl = Globals.ThisAddIn.Application.ActiveProtectedViewWindow.Document.FullName;
                }

                // The Uri is built only as a check. A name that is not an absolute URI or path,
                // such as an unsaved document's bare name, throws, and an empty string is
                // returned.
                var authserver = new Uri(docUrl);
            }
            catch
            {
                //called from a split window so cannot get url 
                docUrl = string.Empty;
            }

            return docUrl;
        }

        /// <summary>
        /// Test if the document is embedded (has no path)
        /// </summary>
        public static bool IsEmbeddedDocument(Microsoft.Office.Interop.Word.Document document)
        {
            // Any failure while reading the path is treated as not embedded.
            try
            {
                var url = document.Path;
                if (url == null || url.Length == 0)
                    return true;
            }
            catch (Exception ex)
            {
            }

            return false;
        }

        /// <summary>
        /// Co-author names are joined with ';' only when there is more than one, e.g. "A;B". A
        /// single author, or any error, gives an empty string.
        /// </summary>
        public static string GetCoAuthoringUsers()
        {
            try
            {
                var users = string.Empty;
                if (Globals.ThisAddIn.Application.ActiveDocument.CoAuthoring.Authors.Count > 1)
                {
                    foreach (CoAuthor au in Globals.ThisAddIn.Application.ActiveDocument.CoAuthoring.Authors)
                    {
                        users += au.Name + ";";
                    }
                    return users.TrimEnd(';');
                }
            }
            catch(Exception ex)
            {
                return string.Empty;
            }
            return string.Empty;
        }
    }
}

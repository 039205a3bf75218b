/*
 * Reads facts about the active or a given document through the add-in's Word Application: the
 * active document's full name, whether a document has no path, and who is co-authoring the active
 * document.
 */
using System;
using Microsoft.Office.Interop.Word;
using Lormevik.BreezePanel.Shared;

namespace Lormevik.BreezePanel.Word2013.UtilWord
{
    public static class UtilDocument
    {
        /// <summary>
        /// Uses the protected view window's document when one is active, and the active document
        /// otherwise.
        /// </summary>
        public static string GetActiveDocumentUrl()
        {
            string url = string.Empty;
            try
            {
                if (Globals.ThisAddIn.Application.ActiveProtectedViewWindow == null)
                {
                    url = Globals.ThisAddIn.Application.ActiveDocument.FullName;
                }
                else
                {
                    url = Globals.ThisAddIn.Application.ActiveProtectedViewWindow.Document.FullName;
                }

                // Only a check: if the full name does not parse as an absolute URI, the
                // constructor throws and the method returns an empty string.
                Uri uri = new Uri(url);
            }
            catch
            {
                url = string.Empty;
            }
            return url;
        }

        public static bool IsEmbeddedDocument(Document document)
        {
            try
            {
                // A document without a path has never been saved to a file, and it is treated as
                // embedded. If reading Path throws, the result is false.
                if (document.Path == null || document.Path.Length == 0)
                {
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        public static string GetCoAuthoringUsers()
        {
            try
            {
                string users = string.Empty;

                // Names are collected only when more than one author is present. One author alone
                // gives an empty string. For example, authors Ann and Bo give "Ann;Bo".
                if (Globals.ThisAddIn.Application.ActiveDocument.CoAuthoring.Authors.Count > 1)
                {
                    foreach (CoAuthor author in Globals.ThisAddIn.Application.ActiveDocument.CoAuthoring.Authors)
                    {
                        users += author.Name + ";";
                    }
                    return users.TrimEnd(';');
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
            return string.Empty;
        }
    }
}

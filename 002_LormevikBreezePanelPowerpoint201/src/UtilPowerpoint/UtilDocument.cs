/*
 * Small helpers that read where the active presentation lives.
 */
using System;
using System.IO;

using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Tools.Ribbon;
using Lormevik.BreezePanel.Powerpoint2013;
using d = System.Drawing;

namespace Lormevik.BreezePanel.Powerpoint2013.UtilPowerpoint
{
    public static class UtilDocument
    {
        public static string GetActiveDocumentUrl()
        {
            string url = string.Empty;
            try
            {
                url = Globals.ThisAddIn.Application.ActivePresentation.FullName;
                // The Uri is built only as a check: an unsaved name such as "Presentation1" is not
                // an absolute URI, so it throws and yields an empty string, as does having no open
                // presentation.
                new Uri(url);
            }
            catch
            {
                url = string.Empty;
            }
            return url;
        }

        public static bool IsEmbeddedDocument(Presentation document)
        {
            // A presentation with an empty folder path, such as an unsaved one, counts as
            // embedded.
            if ((document.Path == null) || (document.Path.Length == 0))
            {
                return true;
            }
            return false;
        }
    }
}

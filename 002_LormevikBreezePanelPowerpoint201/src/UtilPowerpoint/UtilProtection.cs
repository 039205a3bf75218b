/*
 * Turns an unreadable active presentation into an exception carrying a user-facing message asking
 * to enable editing.
 */
using System;

using Microsoft.Office.Interop.PowerPoint;

namespace Lormevik.BreezePanel.Powerpoint2013.UtilPowerpoint
{
    public static class UtilProtection
    {
        public static bool IsDocumentProtected()
        {
            try
            {
                // Reading ActivePresentation is the whole check: when it succeeds the result is
                // false, and when it throws, the message below replaces the original exception.
                Presentation presentation = Globals.ThisAddIn.Application.ActivePresentation;
                return (false);
            }
            catch (Exception)
            {
                throw new Exception("Please enable editing on the current document in order to use this functionality");
            }
        }

        public static bool IsCurrentSelectionProtected(string currentUserEmail)
        {
            if (UtilProtection.IsDocumentProtected())
            {
                return true;
            }
            return false;
        }
    }
}

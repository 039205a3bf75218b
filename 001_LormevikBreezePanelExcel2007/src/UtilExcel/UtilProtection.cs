/*
 * Applies, removes and tests workbook structure protection with the password from Passwords.
 * ProtectDocument and UnProtectDocument act only when ProtectStructure shows a change is needed,
 * then set SaveRequired, and they log errors instead of rethrowing them. IsDocumentProtected reads
 * the flag through the VSTO wrapper and turns any failure into a message asking the user to enable
 * editing.
 */
using System;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Excel.Extensions;
using Lormevik.BreezePanel.Shared;
using Lormevik.BreezePanel.Shared.Constants;

namespace Lormevik.BreezePanel.Excel2007.UtilExcel
{
    public static class UtilProtection
    {
        public static void ProtectDocument(bool requireSave)
        {
            ProtectDocument(Globals.ThisAddIn.Application.ActiveWorkbook, requireSave);
        }

        public static void ProtectDocument(Workbook document, bool requireSave)
        {
            try
            {
                object documentProtectionPassword = Passwords.DocumentProtectionPassword;
                // Excel's Workbook.Protect takes Password, Structure and Windows by position, so
                // these two true values protect both the structure and the windows.
                object useUserInterfaceOnly = true;
                object allowFiltering = true;

                // An already protected workbook is left alone, so a repeat call neither protects
                // again nor sets SaveRequired.
                if (!document.ProtectStructure)
                {
                    document.Protect(documentProtectionPassword, useUserInterfaceOnly, allowFiltering);

                    // SaveRequired is set only when requireSave is true and protection was
                    // actually applied.
                    if (requireSave)
                    {
                        Globals.ThisAddIn.SaveRequired = true;
                    }
                }
            }
            catch (Exception ex)
            {
                BreezeLogHelper.Error(ex);
            }
        }

        public static void UnProtectDocument()
        {
            try
            {
                if (Globals.ThisAddIn.Application.ActiveWorkbook.ProtectStructure)
                {
                    object documentProtectionPassword = Passwords.DocumentProtectionPassword;
                    Globals.ThisAddIn.Application.ActiveWorkbook.Unprotect(documentProtectionPassword);

                    Globals.ThisAddIn.SaveRequired = true;
                }
            }
            catch (Exception ex)
            {
                BreezeLogHelper.Error(ex);
            }
        }

        public static bool IsDocumentProtected()
        {
            try
            {
                // Any exception here, not only one about protection, is replaced by the same
                // message and the original exception is dropped.
                Microsoft.Office.Tools.Excel.Workbook vsto = Globals.ThisAddIn.Application.ActiveWorkbook.GetVstoObject();

                if (vsto.ProtectStructure)
                {
                    return true;
                }
            }
            catch (Exception)
            {
                throw new Exception("Please enable editing on the current document in order to use this functionality");
            }

            return false;
        }
    }
}

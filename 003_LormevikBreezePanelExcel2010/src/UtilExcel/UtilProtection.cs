/*
 * Locks and unlocks the active workbook's structure with a shared protection password, and sets
 * the add-in's SaveRequired flag when the change leaves the workbook needing a save. Errors from
 * protecting or unprotecting are logged and swallowed, so callers carry on even if Excel refused.
 * The protection check instead turns any failure into an exception asking the user to enable
 * editing.
 */
using System;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Excel.Extensions;
using Lormevik.BreezePanel.Shared;
using Lormevik.BreezePanel.Shared.Constants;

namespace Lormevik.BreezePanel.Excel2010.UtilExcel {
    public static class UtilProtection {
        /// <summary>
        /// Marks the active workbook as protected.
        /// </summary>
        public static void ProtectDocument(bool requireSave) {
            ProtectDocument(Globals.ThisAddIn.Application.ActiveWorkbook , requireSave);
        }

        /// <summary>
        /// Marks the workbook as protected.
        /// </summary>
        public static void ProtectDocument(Workbook document , bool requireSave) {
            try {
                object protectionPasswordObject = Passwords.DocumentProtectionPassword;
                object confirmPassword = true;
                object recommendReadOnly = true;

                // Protection is applied only when the workbook is not protected yet; otherwise
                // nothing happens and SaveRequired is left as is.
                if (!document.ProtectStructure) {
                    // Excel's Workbook.Protect reads these positional arguments as Password,
                    // Structure and Windows, so both structure and windows are locked.
                    document.Protect(protectionPasswordObject ,
                        confirmPassword ,
                        recommendReadOnly);
                    if (requireSave) {
                        Globals.ThisAddIn.SaveRequired = true;
                    }
                }
            } catch (Exception ex) {
                BreezeLogHelper.Error(ex);
            }
        }

        /// <summary>
        /// Clears the workbook protection.
        /// </summary>
        public static void UnProtectDocument() {
            try {
                // Unprotect runs only on a protected workbook, so SaveRequired is set only when
                // protection actually changes.
                if (Globals.ThisAddIn.Application.ActiveWorkbook.ProtectStructure) {
                    object protectionPasswordObject = Passwords.DocumentProtectionPassword;
                    Globals.ThisAddIn.Application.ActiveWorkbook.Unprotect(protectionPasswordObject);
                    Globals.ThisAddIn.SaveRequired = true;
                }
            } catch (Exception ex) {
                BreezeLogHelper.Error(ex);
            }
        }

        public static bool IsDocumentProtected() {
            try {
                // Any failure while getting the VSTO wrapper or reading ProtectStructure is
                // replaced by one enable-editing message, and the original error is dropped.
                Microsoft.Office.Tools.Excel.Workbook document = Globals.ThisAddIn.Application.ActiveWorkbook.GetVstoObject();
                if (document.ProtectStructure) {
                    return true;
                }
            } catch(Exception) {
                throw new Exception("Please enable editing on the current document in order to use this functionality");
            }
            return false;
        }
    }
}

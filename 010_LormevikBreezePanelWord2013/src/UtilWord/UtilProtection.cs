/*
 * Locks and unlocks the document with Word's read-only protection and a fixed password, and checks
 * whether the current user may edit the selection. ProtectDocument makes the whole document an
 * editable range for the lowercased user email before protecting it. UnProtectDocument removes
 * that user's ranges and the everyone ranges after unprotecting. Both save the caller's selection
 * first and select it again on success or failure.
 */
using System;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools.Word.Extensions;
using Lormevik.BreezePanel.Shared;
using Lormevik.BreezePanel.Shared.Constants;

namespace Lormevik.BreezePanel.Word2013.UtilWord
{
    public static partial class UtilProtection
    {
        public static void ProtectDocument(bool requireSave, string currentUserEmail)
        {
            ProtectDocument(Globals.ThisAddIn.Application.ActiveDocument, requireSave, currentUserEmail);
        }

        public static void ProtectDocument(Document document, bool requireSave, string currentUserEmail)
        {
            // The selection is taken from the active document even when another document is passed
            // in.
            Range range = Globals.ThisAddIn.Application.ActiveDocument.ActiveWindow.Selection.Range;

            try
            {
                object noReset = false;
                object password = Passwords.DocumentProtectionPassword;
                object useIRM = false;
                object enforceStyleLock = false;
                // The email is lowercased, and UnProtectDocument lowercases it the same way before
                // it removes the ranges.
                object addCurrentUserAsEditor = currentUserEmail.ToLower();
                object missing = Type.Missing;

                // An already protected document is left as it is, and it is not saved.
                if (document.ProtectionType == WdProtectionType.wdNoProtection)
                {                    
                    // Range with both bounds missing covers the whole document. Adding the user as
                    // its editor lets that user edit everything once read-only protection is on.
                    Range nullRange = document.Range(ref missing, ref missing);
                    nullRange.Select();
                    nullRange.Editors.Add(ref addCurrentUserAsEditor);

                    document.Protect(WdProtectionType.wdAllowOnlyReading, ref noReset, ref password, ref useIRM, ref enforceStyleLock);

                    if (requireSave == true)
                    {
                        document.Save();
                    }

                    range.Select();
                }
            }
            catch (Exception exception)
            {
                range.Select();
                BreezeLogHelper.Error(exception);
            }
        }

        public static void UnProtectDocument(string currentUserEmail)
        {
            Range range = Globals.ThisAddIn.Application.ActiveDocument.ActiveWindow.Selection.Range;

            try
            {
                // An unprotected document is neither changed nor saved.
                if (Globals.ThisAddIn.Application.ActiveDocument.ProtectionType != WdProtectionType.wdNoProtection)
                {
                    object password = Passwords.DocumentProtectionPassword;
                    Globals.ThisAddIn.Application.ActiveDocument.Unprotect(ref password);

                    // With a null or empty email, only the unprotect and the save take place.
                    if (string.IsNullOrEmpty(currentUserEmail) == false)
                    {
                        object missing = Type.Missing;
                        object userEmail = currentUserEmail.ToLower();

                        Range nullRange = Globals.ThisAddIn.Application.ActiveDocument.Range(ref missing, ref missing);
                        nullRange.Select();
                        if (IsCurrentSelectionProtected(currentUserEmail.ToLower()) == true)
                        {
                            nullRange.Select();
                            Editor editor = UtilEditor.GetSafeEditor(Globals.ThisAddIn.Application.ActiveWindow.Selection, currentUserEmail.ToLower());
                            if (editor != null)
                            {
                                editor.Delete();
                            }
                        }

                        nullRange.Select();
                        // Removes the ranges added for this user and then the ranges open to
                        // everyone, over the whole document.
                        UtilEditor.RemoveEditableRanges(userEmail);

                        object editorType = WdEditorType.wdEditorEveryone;
                        UtilEditor.RemoveEditableRanges(editorType);

                        range.Select();
                    }

                    // The save happens whether or not an email was given.
                    Globals.ThisAddIn.Application.ActiveDocument.Save();
                }
            }
            catch (Exception exception)
            {
                range.Select();
                BreezeLogHelper.Error(exception);
            }
        }

        /// <summary>
        /// Use this to verify that the document is in Protect mode
        /// </summary>
        /// <returns></returns>
        public static bool IsDocumentProtected()
        {
            try
            {
                Microsoft.Office.Tools.Word.Document document =
                    Globals.ThisAddIn.Application.ActiveDocument.GetVstoObject();
                // Any protection type other than none counts as protected, including read-only.
                return document.ProtectionType != WdProtectionType.wdNoProtection;
            }
            catch (Exception)
            {
                // Any failure while reading the protection state becomes this message. Callers
                // such as IsCurrentSelectionProtected receive it as an exception.
                throw new Exception(
                    "Please enable editing on the current document in order to use this functionality");
            }
        }

        /// <summary>
        /// Check if user has permission on current selection
        /// </summary>
        public static bool IsCurrentSelectionProtected(string currentUserEmail)
        {
            // Returns true only when the document is protected and the selection has no editor
            // entry for this email. The email is compared as given, so callers lowercase it.
            // Failures from IsDocumentProtected are not caught here.
            if (IsDocumentProtected() == true)
            {
                Selection selection = Globals.ThisAddIn.Application.ActiveDocument.ActiveWindow.Selection;
                Editor editor = UtilEditor.GetSafeEditor(selection, currentUserEmail);
                if (editor == null)
                {
                    return true;
                }
            }
            return false;
        }
    }
}

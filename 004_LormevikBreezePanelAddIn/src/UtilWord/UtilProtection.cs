/*
 * Switches the active Word document between read-only protection and no protection, and checks
 * whether a user may edit the current selection. Protecting first makes the lower-cased user email
 * an editor of the whole document, then applies read-only protection with a shared password
 * constant. That user can edit everything while others can only read. Unprotecting removes the
 * password, then removes that user's editable ranges and the Everyone ranges, then saves. Each
 * method saves the selection it starts with and selects it again after moving it, also when an
 * error is caught and logged. Editor lookup and range removal go through UtilEditor.
 */
using System;
using Lormevik.BreezePanel.Shared;
using _Document = Microsoft.Office.Interop.Word._Document;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools.Word.Extensions;

namespace Lormevik.BreezePanel.AddIn.UtilWord
{
    public static class UtilProtection
    {
        public static void ProtectDocument(bool requireSave, string currentUserEmail)
        {
            // Overload that applies protection to the active document.
            ProtectDocument(Globals.ThisAddIn.Application.ActiveDocument, requireSave, currentUserEmail);
        }

        /// <summary>
        /// A helper method that enables document protection allowing the use of editable ranges
        /// </summary>
        /// <param name="document"></param>
        /// <param name="requireSave"></param>
        /// <param name="currentUserEmail"></param>
        public static void ProtectDocument(Document document, bool requireSave, string currentUserEmail)
        {
            // The saved selection comes from the active document's window, while the whole-document
            // range, Protect and Save are those of the document passed in.
            var initialRange = Globals.ThisAddIn.Application.ActiveDocument.ActiveWindow.Selection.Range;

            try
            {
                object usepassword = false;
                object password = Shared.Constants.Passwords.DocumentProtectionPassword;
                object protectForms = false;
                object noReset = false;
                // Emails are lower-cased both here and when unprotecting, so the editor added here
                // matches the one removed later.
                object currentPerson = currentUserEmail.ToLower();
                object missing = System.Type.Missing;

                // A document that is already protected is left unchanged and is not saved.
                if (document.ProtectionType == WdProtectionType.wdNoProtection)
                {
                    Range range = document.Range(ref missing, ref missing);
                    range.Select();
                    range.Editors.Add(ref currentPerson);

                    // The arguments are passed by position as Protect's NoReset, Password, UseIRM
                    // and EnforceStyleLock. Apart from the password, all are false.
                    document.Protect(WdProtectionType.wdAllowOnlyReading, ref usepassword, ref password,
                        ref protectForms, ref noReset);

                    if (requireSave)
                    {
                        document.Save();
                    }

                    initialRange.Select();
                }
            }
            catch (Exception e)
            {
                initialRange.Select();
                BreezeLogHelper.Error(e);
            }
        }

        /// <summary>
        /// Use this to set the document back to not protected keeping all the editable regions and styles
        /// </summary>
        /// <param name="currentUserEmail"></param>
        public static void UnProtectDocument(string currentUserEmail)
        {
            var initialRange = Globals.ThisAddIn.Application.ActiveDocument.ActiveWindow.Selection.Range;

            try
            {
                // An unprotected document is not changed and is not saved.
                if (Globals.ThisAddIn.Application.ActiveDocument.ProtectionType != WdProtectionType.wdNoProtection)
                {
                    object password = Shared.Constants.Passwords.DocumentProtectionPassword;
                    Globals.ThisAddIn.Application.ActiveDocument.Unprotect(ref password);

                    // With a null or empty email, the document is only unprotected and saved, and
                    // every editable range is kept.
                    if (!string.IsNullOrEmpty(currentUserEmail))
                    {
                        object missing = System.Type.Missing;
                        object currentUser = currentUserEmail.ToLower();

                        Range userRange = Globals.ThisAddIn.Application.ActiveDocument.Range(ref missing, ref missing);
                        userRange.Select();

                        if (IsCurrentSelectionProtected(currentUserEmail.ToLower()))
                        {
                            userRange.Select();
                            var UEEditors = UtilEditor.GetSafeEditor(
                                Globals.ThisAddIn.Application.ActiveWindow.Selection,
                                currentUserEmail.ToLower());
                            if (UEEditors != null)
                            {
                                UEEditors.Delete();
                            }
                        }

                        //now remove the editable ranges for the current user
                        userRange.Select();
                        // The current user's ranges are removed first, then the ranges granted to
                        // Everyone.
                        UtilEditor.RemoveEditableRanges(currentUser);

                        object standard = WdEditorType.wdEditorEveryone;
                        UtilEditor.RemoveEditableRanges(standard);
                        initialRange.Select();
                    }

                    // The save runs whether or not an email was given.
                    Globals.ThisAddIn.Application.ActiveDocument.Save();
                }
            }
            catch (Exception e)
            {
                initialRange.Select();
                BreezeLogHelper.Error(e);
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
        /// Determines if the current user has the ability to edit the current selection.  These ability is enabled through the
        /// use of editable regions.
        /// </summary>
        /// <param name="currentUserEmail"></param>
        /// <returns></returns>
        public static bool IsCurrentSelectionProtected(string currentUserEmail)
        {
            // An unprotected document gives false. A protected one gives true only when
            // UtilEditor.GetSafeEditor finds no editor for this user on the selection.
            if (IsDocumentProtected())
            {
                Selection selection = Globals.ThisAddIn.Application.ActiveDocument.ActiveWindow.Selection;

                var editor = UtilEditor.GetSafeEditor(selection, currentUserEmail);
                if (editor == null)
                {
                    return true;
                }
            }

            return false;
        }
    }
}

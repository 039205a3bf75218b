using System;
using Microsoft.Office.Interop.Word;

using Lormevik.BreezePanel.Shared;
using Lormevik.BreezePanel.Shared.Constants;
using Word = Microsoft.Office.Interop.Word;
using WordForms = Microsoft.Office.Tools.Word;

namespace Lormevik.BreezePanel.AddIn.UtilWord
{
    public static class UtilProtection
    {
        public static void ProtectDocument(bool requireSave, string currentUserEmail)
        {
            ProtectDocument(Globals.ThisAddIn.Application.ActiveDocument, requireSave, currentUserEmail);
        }

        /// <summary>
        /// Protection is applied only to an unprotected document; an already protected one is left
        /// as is. Errors are logged, not rethrown.
        /// </summary>
        public static void ProtectDocument(Document document, bool requireSave, string currentUserEmail)
        {
            // Store the user's current selection in case it changes
            var range = Globals.ThisAddIn.Application.ActiveDocument.ActiveWindow.Selection.Range;

            try
            {
                object noReset = false;
                object password = Passwords.DocumentProtectionPassword;
                object useIRM = false;
                object enforceStyleLock = false;
                // Lower-cased so the editor entry matches the lower-cased address used when
                // unprotecting.
                object currentUserEmailAddress = currentUserEmail.ToLower();

                // Optional parameter passed as Type.Missing
                var missing = System.Type.Missing;

                // Protecting an already protected document would fail, and would add a second
                // editor entry for the user.
                if (document.ProtectionType == WdProtectionType.wdNoProtection)
                {
                    // Use the range of the whole document
                    var documentRange = Globals.ThisAddIn.Application.ActiveDocument.Range(ref missing, ref missing);
                    
                    // Need to select the range in order to make the ranges editable by the given email address 
                    documentRange.Select();
                    // The editor must be added before Protect, since the read-only protection
                    // blocks changes to editors afterwards.
                    documentRange.Editors.Add(ref currentUserEmailAddress);

                    // Make the document read only so only the ranges set for the user can be edited
                    document.Protect(WdProtectionType.wdAllowOnlyReading, ref noReset, ref password, ref useIRM, ref enforceStyleLock);

                    // Always save if the function parameter is set
                    if (requireSave)
                    {
                        document.Save(); // tell it to save for us
                    }
 
                    // Selecting the whole document moved the user's cursor; this puts it back.
                    range.Select(); // get back the user's current selection location in case it changes
                }
            }
            catch (Exception ex)
            {
                // Restore the selection on failure as well, since the whole-document select may
                // already have run.
                range.Select(); // get back the user's current selection location in case it changes
                BreezeLogHelper.Error(ex);
            }
        }

        /// <summary>
        /// Removes protection with the shared password and, if an email is given, strips that
        /// user's and Everyone's editable ranges, then always saves. With an empty email only
        /// protection is removed.
        /// </summary>
        public static void UnProtectDocument(string currentUserEmail)
        {
            // Store the user's current selection in case it changes
            var range = Globals.ThisAddIn.Application.ActiveDocument.ActiveWindow.Selection.Range;

            try
            {
                if (Globals.ThisAddIn.Application.ActiveDocument.ProtectionType != WdProtectionType.wdNoProtection)
                {
                    object password = Passwords.DocumentProtectionPassword;
                    Globals.ThisAddIn.Application.ActiveDocument.Unprotect(ref password);

                    if (!string.IsNullOrEmpty(currentUserEmail))
                    {
                        // Get the range of the entire document
                        object missing = System.Type.Missing;
                        object currentUserEmailAddress = currentUserEmail.ToLower();
                        var documentRange = Globals.ThisAddIn.Application.ActiveDocument.Range(ref missing, ref missing);

                        // Need to select the range in order to remove the editing rights from the given account
                        documentRange.Select();

                        // Note that the document has already been unprotected here, so this check
                        // returns false and the delete below is skipped unless protection stayed
                        // on.
                        if (IsCurrentSelectionProtected(currentUserEmail.ToLower()))
                        {
                            documentRange.Select();
                            var editor = UtilEditor.GetSafeEditor(Globals.ThisAddIn.Application.ActiveWindow.Selection, currentUserEmail.ToLower());
                            if (null != editor)
                            {
                                editor.Delete();
                            }
                        }

                        // Now we can remove the user's controls from the document and save the document
                        documentRange.Select();
                        UtilEditor.RemoveEditableRanges(currentUserEmailAddress);

                        // Remove any editable ranges that are set to 'Everyone'
                        object everyone = WdEditorType.wdEditorEveryone;
                        // Ranges granted to Everyone are removed too, so none stay marked editable
                        // for later protection.
                        UtilEditor.RemoveEditableRanges(everyone);

                        range.Select(); // get back the user's current selection location in case it changes
                    }

                    // Now save the document 
                    Globals.ThisAddIn.Application.ActiveDocument.Save();
                }
            }
            catch (Exception ex)
            {
                range.Select(); // get back the user's current selection location in case it changes
                BreezeLogHelper.Error(ex);
            }
        }

        /// <summary>
        /// Goes through the VSTO document object; any failure is reported as editing being
        /// disabled, as in a document opened in protected view.
        /// </summary>
        public static bool IsDocumentProtected()
        {
            try
            {
                var newDocument = WordForms.Extensions.DocumentExtensions.GetVstoObject(Globals.ThisAddIn.Application.ActiveDocument);
                return (WdProtectionType.wdNoProtection != newDocument.ProtectionType);
            }
            catch (Exception)
            {
                throw new Exception("Please enable editing on the current document in order to use this functionality");
            }
        }

        /// <summary>
        /// A selection counts as protected only when the document is protected and the user has no
        /// editor entry on it; an unprotected document always gives false.
        /// </summary>
        public static bool IsCurrentSelectionProtected(string currentUserEmail)
        {
            var isProtected = false;

            if (IsDocumentProtected())
            {
                var selection = Globals.ThisAddIn.Application.ActiveDocument.ActiveWindow.Selection;

                // If we can locate a safe editor then the range is NOT protected
                var editor = UtilEditor.GetSafeEditor(selection, currentUserEmail);
                if (null == editor)
                {
                    isProtected = true;
                }
            }

            return isProtected;
        }
    }
}

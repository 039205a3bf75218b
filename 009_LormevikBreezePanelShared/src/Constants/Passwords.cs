namespace Lormevik.BreezePanel.Shared.Constants
{
    public static class Passwords
    {
        /// <summary>
        /// The password with which the add-ins protect and unprotect documents and sheets.
        /// </summary>
        public const string DocumentProtectionPassword = "BreezeDocumentProtection";
    }
}

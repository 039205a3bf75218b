namespace Lormevik.Breeze.SecureStore
{
    /// <summary>
    /// Holds the key that EncryptionManager derives its SHA512/Rijndael key and salt from. The key is
    /// shared with the Breeze server, which decrypts the query string; as with the other keys of
    /// EncryptionManager, the deployment puts the real one in place of the placeholder.
    /// </summary>
    internal static class SecureSettings
    {
        private const string Sha512EncryptKey = "SHA512_ENCRYPT_KEY_PLACEHOLDER";

        public static string GetSha512EncryptKey()
        {
            return Sha512EncryptKey;
        }
    }
}

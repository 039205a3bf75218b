using System.Security.Cryptography;
using System.IO;
using System.Text;
using System;
using Lormevik.Breeze.SecureStore;
namespace Lormevik.Breeze.Encrypt
{
    internal static class EncryptionManager
    {
        public static string EncryptSHA512(string sourceString)
        {
            //Byte array wre the ecnrypted data will be stored
            Byte[] encryptedBytes = null;

            UTF8Encoding UTFEncoder = new UTF8Encoding();
            SHA512CryptoServiceProvider SHA512Provider = new SHA512CryptoServiceProvider();

            //salt derived from the SHA512 hash of the key
            byte[] salt = SHA512Provider.ComputeHash(UTFEncoder.GetBytes(SecureSettings.GetSha512EncryptKey()));

            //PasswordDeriveBytes derives the key and IV from the secret key and salt
            PasswordDeriveBytes key = new PasswordDeriveBytes(SecureSettings.GetSha512EncryptKey(), salt);

            //Create an instance of the Rijndael algorithm
            RijndaelManaged RijndaelProvider = new RijndaelManaged();

            Byte[] sourceBytes = System.Text.Encoding.Unicode.GetBytes(sourceString);
            try
            {
                //Create an instance of the encryptor using our secure key
                ICryptoTransform Encryptor = RijndaelProvider.CreateEncryptor(key.GetBytes(32), key.GetBytes(16));

                //Create a MemoryStream where the encrypted text will be stored
                MemoryStream memoryStream = new MemoryStream();

                //Create a CryptoStream for encrypting purposes
                CryptoStream encryptStream = new CryptoStream(memoryStream, Encryptor, CryptoStreamMode.Write);

                //write the source bytes to the encryption stream
                encryptStream.Write(sourceBytes, 0, sourceBytes.Length);

                //Flush the stream
                encryptStream.FlushFinalBlock();

                //Retrieve the encrypted data from the MemoryStream to the
                //byte array
                encryptedBytes = memoryStream.ToArray();

                //close the streams
                memoryStream.Close();
                encryptStream.Close();

            }
            finally
            {
                //Clear the keys
                RijndaelProvider.Clear();
                SHA512Provider.Clear();

            }
            //Convert the bytes to base64 and return string
            return Convert.ToBase64String(encryptedBytes);
        }
        public static string EncryptString(string sourceString, string password)
        {
            Byte[] encryptedBytes;
            //Set up the encryption objects
            UTF8Encoding UTFEncoder = new UTF8Encoding();
            MD5CryptoServiceProvider MD5Provider =
                new MD5CryptoServiceProvider();
            byte[] keyHash = MD5Provider.ComputeHash(
                UTFEncoder.GetBytes(password));
            TripleDESCryptoServiceProvider encryptor =
                    new TripleDESCryptoServiceProvider();

            //Store the secret key, mode, and padding
            encryptor.Key = keyHash;
            encryptor.Mode = CipherMode.ECB;
            encryptor.Padding = PaddingMode.PKCS7;

            Byte[] sourceBytes = UTFEncoder.GetBytes(sourceString);
            //Perform the encryption
            try
            {
                ICryptoTransform CryptoTransform =
                    encryptor.CreateEncryptor();
                encryptedBytes =
                    CryptoTransform.TransformFinalBlock(
                    sourceBytes, 0, sourceBytes.Length);
            }
            finally
            {
                encryptor.Clear();
                MD5Provider.Clear();
            }
            //Convert the encrypted result
            return Convert.ToBase64String(encryptedBytes);
        }
        public static string DecryptSHA512(string encryptedString)
        {
            //String that will hold the decrypted data
            string decryptedString = string.Empty;
            try
            {
                if (string.IsNullOrEmpty(encryptedString))
                {
                    return encryptedString;
                }
                Byte[] decryptedBytes = null;
                int decryptedCount = 0;

                UTF8Encoding UTFEncoder = new UTF8Encoding();
                SHA512CryptoServiceProvider SHA512Provider = new SHA512CryptoServiceProvider();

                //salt derived from the SHA512 hash of the key
                byte[] salt = SHA512Provider.ComputeHash(UTFEncoder.GetBytes(SecureSettings.GetSha512EncryptKey()));
                //PasswordDeriveBytes derives the key and IV from the secret key and salt

                PasswordDeriveBytes key = new PasswordDeriveBytes(SecureSettings.GetSha512EncryptKey(), salt);

                //Create an instance of the Rijndael algorithm
                RijndaelManaged RijndaelProvider = new RijndaelManaged();

                //Convert the source string from base64 to byte
                Byte[] sourceBytes = Convert.FromBase64String(encryptedString);

                ICryptoTransform Decryptor = RijndaelProvider.CreateDecryptor(key.GetBytes(32), key.GetBytes(16));
                MemoryStream memoryStream = new MemoryStream(sourceBytes);
                CryptoStream decryptStream = new CryptoStream(memoryStream, Decryptor, CryptoStreamMode.Read);

                //byte arracy to hold the decrypted data
                decryptedBytes = new Byte[sourceBytes.Length];
                decryptedCount = decryptStream.Read(decryptedBytes, 0, decryptedBytes.Length);
                memoryStream.Close();
                decryptStream.Close();
                decryptStream.Clear();
                RijndaelProvider.Clear();
                SHA512Provider.Clear();
                decryptedString = System.Text.Encoding.Unicode.GetString(decryptedBytes, 0, decryptedCount);
                return decryptedString;
            }
            catch
            {
                decryptedString = DecryptString(encryptedString, SecureSettings.GetSha512EncryptKey());
                return decryptedString;
            }

        }

       public static string DecryptGalrotro(string strEncrypted)
        {
            TripleDESCryptoServiceProvider objDESProvider = new TripleDESCryptoServiceProvider();
            MD5CryptoServiceProvider objHashMD5 = new MD5CryptoServiceProvider();
            byte[] byt;
            byte[] toEncryptArray;
            byte[] resultArray;
            try
            {
                string key = "CUSTOMER_DECRYPT_KEY_PLACEHOLDER";
                byt = Encoding.ASCII.GetBytes(key);

                toEncryptArray = objHashMD5.ComputeHash(byt);
                objHashMD5 = null;
                objDESProvider.Key = toEncryptArray;
                objDESProvider.Mode = CipherMode.ECB;
                toEncryptArray = Convert.FromBase64String(strEncrypted);

                resultArray = objDESProvider.CreateDecryptor().TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                string resEncrypt = Encoding.ASCII.GetString(resultArray);
                objDESProvider = null;
                return resEncrypt;
            }
            catch (Exception ex)
            {
                return "Wrong Input. " + ex.Message;
            }

        }
       public static string Decrypt(string strEncrypted)
        {
            TripleDESCryptoServiceProvider objDESProvider = new TripleDESCryptoServiceProvider();
            MD5CryptoServiceProvider objHashMD5 = new MD5CryptoServiceProvider();
            byte[] byt;
            byte[] toEncryptArray;
            byte[] resultArray;
            try
            {
                string key = "DECRYPT_KEY_PLACEHOLDER";
                byt = Encoding.ASCII.GetBytes(key);

                toEncryptArray = objHashMD5.ComputeHash(byt);
                objHashMD5 = null;
                objDESProvider.Key = toEncryptArray;
                objDESProvider.Mode = CipherMode.ECB;
                toEncryptArray = Convert.FromBase64String(strEncrypted);

                resultArray = objDESProvider.CreateDecryptor().TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                string resEncrypt = Encoding.ASCII.GetString(resultArray);
                objDESProvider = null;
                return resEncrypt;
            }
            catch (Exception ex)
            {
                return "Wrong Input. " + ex.Message;
            }

        }
        public static string DecryptString(string encryptedString, string password)
        {
            try
            {
                if (string.IsNullOrEmpty(encryptedString))
                {
                    return encryptedString;
                }
                //Byte array that will hold decrypted bytes
                Byte[] decryptedBytes;

                //Create the encryption objects
                UTF8Encoding UTFEncoder = new UTF8Encoding();
                MD5CryptoServiceProvider MD5Provider = new MD5CryptoServiceProvider();
                Byte[] keyHash = MD5Provider.ComputeHash(
                    UTFEncoder.GetBytes(password));
                TripleDESCryptoServiceProvider decryptor = new TripleDESCryptoServiceProvider();

                //Store the secret key, mode, and padding
                decryptor.Key = keyHash;
                decryptor.Mode = CipherMode.ECB;
                decryptor.Padding = PaddingMode.PKCS7;

                Byte[] sourceBytes = Convert.FromBase64String(encryptedString);
                //Perform the decryption
                try
                {
                    ICryptoTransform Transform = decryptor.CreateDecryptor();
                    decryptedBytes = Transform.TransformFinalBlock(
                        sourceBytes, 0, sourceBytes.Length);
                }
                finally
                {
                    decryptor.Clear();
                    MD5Provider.Clear();
                }
                //Convert and return the decrypted data
                return UTFEncoder.GetString(decryptedBytes);
            }
            catch
            {
                throw new Exception("Unable to decrypt string");
            }
        }
    }
}

using System;
using System.Security.Cryptography;
using System.Text;

namespace Utilities.EncryptAndDecrypt
{
    /// <summary>
    /// Encrypts the licence identifiers the program keeps (order ids, e-mails, product ids) with AES.
    /// </summary>
    public static class AESManage
    {
        private static readonly byte[] _key = SHA256.HashData(Encoding.UTF8.GetBytes("Program.AESManage"));

        /// <summary>
        /// The text encrypted, in base 64; urlSafe replaces the characters a URL cannot carry.
        /// </summary>
        public static string AESEncrypt(string text, bool urlSafe)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = _key;
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text ?? string.Empty), new byte[16]);
                string result = Convert.ToBase64String(cipher);
                return urlSafe ? result.Replace('+', '-').Replace('/', '_') : result;
            }
        }

        /// <summary>
        /// The text AESEncrypt encrypted; a text that is not such a cipher is given back as it is.
        /// </summary>
        public static string AESDecrypt(this string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            try
            {
                using (Aes aes = Aes.Create())
                {
                    aes.Key = _key;
                    byte[] cipher = Convert.FromBase64String(text.Replace('-', '+').Replace('_', '/'));
                    return Encoding.UTF8.GetString(aes.DecryptCbc(cipher, new byte[16]));
                }
            }
            catch (FormatException)
            {
                return text;
            }
            catch (CryptographicException)
            {
                return text;
            }
        }
    }
}

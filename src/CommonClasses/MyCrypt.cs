/*
 * Symmetric string encryption with TripleDES: text goes from UTF-8 to bytes, through the cipher,
 * then to Base64, and decryption reverses each step. Key and IV are derived once, when the type is
 * first used. Every call in the process therefore shares the same pair, so output from
 * EncryptString round-trips through DecryptString.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace CommonClasses
{
    public static class MyCrypt
    {
        /// <summary>
        /// Rfc2898DeriveBytes is PBKDF2, here with 1000 iterations; 24 bytes form a three-key
        /// TripleDES key, and the 8-byte IV matches the cipher's 64-bit block.
        /// </summary>
        private static readonly byte[] m_Key = new Rfc2898DeriveBytes("KeyMagic pro", Encoding.UTF8.GetBytes("MyCrypt.Salt"), 1000).GetBytes(24);
        private static readonly byte[] m_IV = new Rfc2898DeriveBytes("KeyMagic pro IV", Encoding.UTF8.GetBytes("MyCrypt.Salt"), 1000).GetBytes(8);

        public static string EncryptString(string s)
        {
            using (var des = TripleDES.Create())
            using (var enc = des.CreateEncryptor(m_Key, m_IV))
            {
                // Null is treated as empty text rather than throwing.
                byte[] b = Encoding.UTF8.GetBytes(s ?? string.Empty);
                return Convert.ToBase64String(enc.TransformFinalBlock(b, 0, b.Length));
            }
        }

        public static string DecryptString(string s)
        {
            try
            {
                using (var des = TripleDES.Create())
                using (var dec = des.CreateDecryptor(m_Key, m_IV))
                {
                    byte[] b = Convert.FromBase64String(s ?? string.Empty);
                    return Encoding.UTF8.GetString(dec.TransformFinalBlock(b, 0, b.Length));
                }
            }
            catch (Exception e) when (e is FormatException || e is CryptographicException)
            {
                // Malformed Base64 (FormatException) or a failed decryption
                // (CryptographicException) ends here, so callers receive an empty string; other
                // exception types still propagate.
                return string.Empty;
            }
        }
    }
}

/*
 * Decrypt turns Base64 text back into UTF-8 text through AES. The 32-byte key is the SHA-256 hash
 * of Secret, so every call uses the same key.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace SolmeRen.Core
{
    /// <summary>
    /// Deciphers what the server sends: AES with the product's fixed key, as Base64 text
    /// </summary>
    internal static class Cryptography
    {
        private const string Secret = "PrireVel PDF Convert Pro";

        public static string Decrypt(string value)
        {
            // Null or empty input, bad Base64, a wrong key or bad padding all give an empty
            // string, so a failure reads the same as empty text.
            if (string.IsNullOrEmpty(value))
                return string.Empty;
            try
            {
                using (var aes = Aes.Create())
                using (var sha = SHA256.Create())
                {
                    aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(Secret));
                    aes.IV = new byte[16];
                    var data = Convert.FromBase64String(value);
                    using (var decryptor = aes.CreateDecryptor())
                    {
                        return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
                    }
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}

/*
 * Encrypts text with an RSA public key and decrypts it with the private key, both given as XML.
 * Every RSA call goes through InBlocks, so input longer than one call allows is cut, processed
 * piece by piece and joined.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace SolmeRen.Core
{
    internal class BnHelper
    {
        /// <summary>
        /// RSA with the XML public key, block by block, as Base64
        /// </summary>
        public string Encryption(string text, string publicKeyXml)
        {
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(publicKeyXml);
                // PKCS#1 v1.5 padding (the false flag) takes 11 bytes, so a 2048-bit key encrypts
                // 245 bytes a block. For example, 500 bytes go as 245, 245 and 10, each giving 256
                // bytes, 768 in all.
                var data = InBlocks(Encoding.UTF8.GetBytes(text), rsa.KeySize / 8 - 11, x => rsa.Encrypt(x, false));
                return Convert.ToBase64String(data);
            }
        }

        /// <summary>
        /// The reverse of Encryption; "" when the value or the key can't be used
        /// </summary>
        public string Decrypt(string value, string privateKeyXml)
        {
            try
            {
                using (var rsa = new RSACryptoServiceProvider())
                {
                    rsa.FromXmlString(privateKeyXml);
                    // Each encrypted block is exactly KeySize / 8 bytes, so the ciphertext is cut
                    // at that size.
                    var data = InBlocks(Convert.FromBase64String(value), rsa.KeySize / 8, x => rsa.Decrypt(x, false));
                    return Encoding.UTF8.GetString(data);
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private static byte[] InBlocks(byte[] data, int blockSize, Func<byte[], byte[]> transform)
        {
            var result = new List<byte>();
            for (var i = 0; i < data.Length; i += blockSize)
            {
                var block = new byte[Math.Min(blockSize, data.Length - i)];
                Array.Copy(data, i, block, 0, block.Length);
                result.AddRange(transform(block));
            }
            return result.ToArray();
        }
    }
}

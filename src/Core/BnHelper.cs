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
                var data = Encoding.UTF8.GetBytes(text);
                var blockSize = rsa.KeySize / 8 - 11;
                var result = new List<byte>();
                for (var i = 0; i < data.Length; i += blockSize)
                {
                    var block = new byte[Math.Min(blockSize, data.Length - i)];
                    Array.Copy(data, i, block, 0, block.Length);
                    result.AddRange(rsa.Encrypt(block, false));
                }
                return Convert.ToBase64String(result.ToArray());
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
                    var data = Convert.FromBase64String(value);
                    var blockSize = rsa.KeySize / 8;
                    var result = new List<byte>();
                    for (var i = 0; i < data.Length; i += blockSize)
                    {
                        var block = new byte[Math.Min(blockSize, data.Length - i)];
                        Array.Copy(data, i, block, 0, block.Length);
                        result.AddRange(rsa.Decrypt(block, false));
                    }
                    return Encoding.UTF8.GetString(result.ToArray());
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}

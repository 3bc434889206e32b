/*
 * DES string encryption in CBC mode: Encode turns UTF-8 text into Base64 ciphertext and Decode
 * reverses it. Both take the key as an ASCII string and use the same bytes as the IV, so a value
 * decodes only with the exact key it was encoded with. Decode leaves mode and padding at the
 * provider defaults, which match what Encode uses.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace LANVINIA.Safe
{
    public static class DES
    {
        public static string Encode(string source, string _DESKey)
        {
            // 字符串加密
            using (DESCryptoServiceProvider provider = new DESCryptoServiceProvider())
            {
                // DES needs exactly 8 key bytes, so _DESKey must be 8 ASCII characters; another
                // length makes the Key and IV setters throw, and non-ASCII characters become ?
                // bytes.
                byte[] bytekey = System.Text.ASCIIEncoding.ASCII.GetBytes(_DESKey);
                byte[] byteiv = System.Text.ASCIIEncoding.ASCII.GetBytes(_DESKey);
                byte[] byteTemp = System.Text.UTF8Encoding.UTF8.GetBytes(source);
                provider.Mode = CipherMode.CBC;
                provider.Key = bytekey;
                provider.IV = byteiv;
                string buff = "";
                using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, provider.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(byteTemp, 0, byteTemp.Length);
                        // FlushFinalBlock writes the padded last block before the buffer is read;
                        // e.g. a 5-byte input pads to one 8-byte block, which Base64 renders as 12
                        // characters.
                        cryptoStream.FlushFinalBlock();
                        buff = Convert.ToBase64String(memoryStream.ToArray());
                    }
                }
                return buff;
            }
        }

        public static string Decode(string source, string sKey)
        {
            // Input that is not valid Base64 throws FormatException here; a wrong key can surface
            // as a CryptographicException at FlushFinalBlock.
            byte[] inputByteArray = Convert.FromBase64String(source);
            using (DESCryptoServiceProvider dESCryptoServiceProvider = new DESCryptoServiceProvider())
            {
                dESCryptoServiceProvider.Key =
                    System.Text.ASCIIEncoding.ASCII.GetBytes(sKey);
                dESCryptoServiceProvider.IV =
                    System.Text.ASCIIEncoding.ASCII.GetBytes(sKey);
                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                string str;
                using (CryptoStream cs = new CryptoStream(ms, dESCryptoServiceProvider.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(inputByteArray, 0, inputByteArray.Length);
                    cs.FlushFinalBlock();
                    cs.Close();
                }

                // ToArray still works after the CryptoStream has closed ms, which is why the bytes
                // are read here, after the using block.
                str = Encoding.UTF8.GetString(ms.ToArray());
                ms.Close();
                return str;
            }
        }
    }
}

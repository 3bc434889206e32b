/*
 * Lowercase hex MD5 digests of bytes, UTF-8 strings or file contents. The string overload encodes
 * and delegates to the byte overload, while the file one hashes a stream. Every method returns
 * null instead of throwing, asserting first in debug builds.
 */
using System.Text;
using System.Diagnostics;

namespace LANVINIA.Safe
{
    public static class MD5
    {
        public static string GetMD5Hash(byte[] bytedata)
        {
            try
            {
                System.Security.Cryptography.MD5 md5Hasher = new System.Security.Cryptography.MD5CryptoServiceProvider();
                byte[] hashedDataBytes;
                hashedDataBytes = md5Hasher.ComputeHash(bytedata);
                StringBuilder tmp = new StringBuilder();
                for (int i = 0; i < hashedDataBytes.Length; i++)
                {
                    // x2 renders each byte as two lowercase hex digits, e.g. 0x0A as 0a, so the
                    // 16-byte digest becomes 32 characters.
                    tmp.Append(hashedDataBytes[i].ToString("x2"));
                }
                return tmp.ToString();
            }
            catch
            {
                // Debug.Assert fires only in debug builds; release builds just return null.
                Debug.Assert(false, "无法将字节数组格式化成字符串.");
                return null;
            }
        }

        public static string GetMD5Hash(string stringdata)
        {
            byte[] tmpByte = null;
            try
            {
                // A null stringdata throws here and ends as null through the catch.
                tmpByte = System.Text.Encoding.UTF8.GetBytes(stringdata);
                return GetMD5Hash(tmpByte);
            }
            catch
            {
                Debug.Assert(false, "无法将字符串 " + stringdata + " 转换成字节数组");
                return null;
            }
        }

        public static string GetMD5HashFromFile(string fileName)
        {
            try
            {
                // FileShare.ReadWrite lets the file be read while other handles have it open for
                // writing; a missing file throws and returns null.
                System.IO.FileStream file = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
                System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                byte[] retVal = md5.ComputeHash(file);
                file.Close();

                StringBuilder tmp = new StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    tmp.Append(retVal[i].ToString("x2"));
                }
                return tmp.ToString();
            }
            catch
            {
                Debug.Assert(false, "无法md5 " + fileName);
                return null;
            }
        }
    }
}

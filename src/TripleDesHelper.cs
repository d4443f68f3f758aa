/*
 * Wraps TripleDESCryptoServiceProvider to encrypt a string into bytes and to decrypt bytes back
 * into a string, using the provider's default mode and padding and UTF-8 for the text. Both
 * methods push data through a write-mode CryptoStream into a MemoryStream, and both return null
 * when a CryptographicException is raised.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// 三重DES分组加密算法。
    /// 密钥长度一般为192位（3 x 64）。
    /// </summary>
    public class TripleDesHelper
    {
        #region 对外提供接口
        /// <summary>
        /// With the default PKCS7 padding and the 8-byte block, the output is the UTF-8 length
        /// rounded up to the next multiple of 8, plus a full extra block when it is already a
        /// multiple: 5 bytes of text give 8 bytes, and 8 give 16.
        /// </summary>
        public static byte[] EncryptStringToMemory(string data, byte[] key, byte[] iv)
        {            
            try
            {
                MemoryStream strm = new MemoryStream();
                TripleDES tdesAlg = new TripleDESCryptoServiceProvider();
                //ICryptoTransform结构
                //完成加密算法，加密数据，加密数据存储在一个内存流里
                ICryptoTransform encryptor = tdesAlg.CreateEncryptor(key, iv);
                CryptoStream cs = new CryptoStream(strm, encryptor, CryptoStreamMode.Write);
                UTF8Encoding textConverter = new UTF8Encoding();
                byte[] buffer = textConverter.GetBytes(data);
                cs.Write(buffer, 0, buffer.Length);
                //最终块写入流中
                cs.FlushFinalBlock();
                //转换
                byte[] byte_array = strm.ToArray();
                cs.Close();
                strm.Close();
                return byte_array;
            }
            catch (CryptographicException e)
            {
                // The error is only written to the console; callers see nothing but the null
                // result.
                Console.Write("A Cryptorgraphic error occurred: " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// The key and IV must be the ones used to encrypt. Corrupted data or a wrong key usually
        /// fails the padding check in FlushFinalBlock and returns null, though a wrong key can also
        /// yield garbled text.
        /// </summary>
        public static string DecryptStringFromMemory(byte[] data, byte[] key, byte[] iv)
        {            
            try
            {
                //ICryptoTransform结构
                //完成解密算法，解密数据存储在一个内存流里
                MemoryStream strm = new MemoryStream();
                TripleDES tdesAlg = new TripleDESCryptoServiceProvider();
                ICryptoTransform decryptor = tdesAlg.CreateDecryptor(key, iv);
                CryptoStream cs = new CryptoStream(strm, decryptor, CryptoStreamMode.Write);
                cs.Write(data, 0, data.Length);
                //最终块写入流中
                cs.FlushFinalBlock();
                //转换
                byte[] byte_array = strm.ToArray();
                cs.Close();
                strm.Close();
                // Decoding uses UTF-8 to match the encoder, so non-ASCII text round-trips.
                return (new UTF8Encoding()).GetString(byte_array);
            }
            catch (CryptographicException e)
            {
                Console.Write("A Cryptorgraphic error occurred: " + e.Message);
                return null;
            }
        }
        #endregion

        #region 非置顶

        /// <summary>
        /// Returns a fixed string rather than byte data, so its value must be converted before it
        /// can be passed to the methods above.
        /// </summary>
        protected internal static string GetTripleDesKey()
        {
            return "YOUR_TRIPLE_DES_KEY";
        }
        #endregion
    }
}

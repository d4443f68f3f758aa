/*
 * Builds and checks licensing codes. CreateMachineCode packs a two-hex-digit product code and a
 * two-hex-digit version into eight Base24 characters and appends the disk serial.
 * ValidateMachineCode decodes that prefix and compares it with an expected product code and a list
 * of accepted versions. ValidateActivationCodeSign checks an RSA SHA-1 signature over the
 * ciphertext part of an activation code and returns that ciphertext as Base64 text.
 * ValidateActivationCodeRawString decrypts that text with Triple DES and requires it to read as
 * the product key followed by the exact machine code. Rejections are signalled by returning
 * string.Empty, but malformed Base64 or strings that are too short can still throw from the
 * framework calls.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using Cyriza.WinApp.GrowthCurve.Utility;
using System.Text.RegularExpressions;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// 客户端激活帮助类
    /// </summary>
    public class ActivationClientHelper
    {
        /// <summary>
        /// These marker lines may wrap the activation text; ValidateActivationCodeSign deletes them
        /// before measuring or decoding anything.
        /// </summary>
        private const string BeginActivationCodeRemark = "****BEGIN*ACTIVATION*CODE****";
        private const string EndActivationCodeRemark = "****END*ACTIVATION*CODE****";

        /// <summary>
        /// 生成机器码
        /// </summary>
        /// <param name="productCode">产品代码（两位十六进制字符串）</param>
        /// <param name="productVersion">产品版本（两位十六进制字符串）</param>
        /// <param name="diskSerial">物理硬盘的序列号</param>
        /// <returns></returns>
        public static string CreateMachineCode(string productCode, string productVersion, string diskSerial)
        {
            string machineCode = string.Empty;
            // Whitespace is removed before the empty check, so a serial made only of spaces or
            // line breaks is rejected as empty.
            diskSerial = Regex.Replace(diskSerial, @"[\s]", "");
            if (productCode.Length != 2 || productVersion.Length != 2 || string.IsNullOrEmpty(diskSerial))
            {
                return string.Empty;
            }
                byte[] version = new byte[4];
                try
                {
                    // Each character is parsed on its own, so every byte holds 0 to 15 and its
                    // high half is always zero; a non-hex character such as 'G' throws, and the
                    // catch turns that into string.Empty.
                    version[0] = byte.Parse(productCode[0].ToString(), System.Globalization.NumberStyles.HexNumber);
                    version[1] = byte.Parse(productCode[1].ToString(), System.Globalization.NumberStyles.HexNumber);
                    version[2] = byte.Parse(productVersion[0].ToString(), System.Globalization.NumberStyles.HexNumber);
                    version[3] = byte.Parse(productVersion[1].ToString(), System.Globalization.NumberStyles.HexNumber);
                }catch{
                    return string.Empty;
                }
                // Worked example: product code "12" and version "03" give bytes {1,2,0,3}, which
                // Base24 turns into "98CF77FJ", so serial "AB12" yields "98CF77FJAB12". Four bytes
                // always encode to eight characters, which ValidateMachineCode relies on.
                machineCode = Base24Helper.ToBase24String(version) + diskSerial;
                return machineCode;
        }

        /// <summary>
        /// 验证机器码与产品的合法性
        /// </summary>
        /// <param name="machineCode">机器码</param>
        /// <param name="productCode">产品代码</param>
        /// <param name="productVersions">产品版本</param>
        /// <returns>验证结果，如果返回为string.Empty表示验证失败</returns>
        public static string ValidateMachineCode(string machineCode, string productCode, string[] productVersions)
        {
            // Whitespace is stripped the same way as in CreateMachineCode, so a code copied with
            // spaces or line breaks still matches.
            machineCode = Regex.Replace(machineCode, @"[\s]", "");
            string productString= string.Empty;
            // Eight characters hold the encoded product and version, so a valid code needs at
            // least one more character for the serial, matching CreateMachineCode's refusal of an
            // empty serial.
            if (machineCode.Length <= 8)
            {
                return string.Empty;
            }
            // Eight Base24 characters decode to four bytes: two product digits, then two version
            // digits.
            byte[] product = Base24Helper.FromBase24String(machineCode.Substring(0, 8));
            StringBuilder str = new StringBuilder();
            for (int i = 0; i < product.Length; i++)
            {
                // Each byte is appended as decimal text; bytes {1,2,0,3} give "1203", so
                // characters 0–1 are compared with productCode and characters 2–3 with the
                // versions.
                str.Append(product[i].ToString());
            }
            productString = str.ToString();
            if (productCode != productString.Substring(0, 2))
            {
                return string.Empty;
            }
            bool hasSameProductVersion = false;
            // The loop does not stop at the first match; finding any matching entry is enough, and
            // an empty array always fails.
            for (int i = 0; i < productVersions.Length; i++)
            {
                if (productVersions[i] == productString.Substring(2, 2))
                {
                    hasSameProductVersion = true;
                }
            }
            if (!hasSameProductVersion)
            {
                return string.Empty;
            }
            // On success the caller gets the combined text, for example "1203", not just a flag.
            return productString;
        }

        /// <summary>
        /// 验证用户激活码的合法性
        /// </summary>
        /// <param name="rsaPublicKey">RSA公钥节点（Base64编码的XML）</param>
        /// <param name="activationCode">激活码（RSA签名 || Base64(TDES3密钥加密(产品代码+机器码)))</param>
        /// <returns></returns>
        public static string ValidateActivationCodeSign(string rsaPublicKey, string activationCode)
        {
            #region 验证用户激活码

            #region 去除激活码的开始和结束标记，RSA签名长度为172
            //验证并去除激活码的开始和结束标记
            activationCode = activationCode.Replace(GetBeginActivationCodeRemark(), "");
            // Replace deletes the markers wherever they appear, and text that has no markers
            // passes through unchanged.
            activationCode = activationCode.Replace(GetEndActivationCodeRemark(), "");
            //消除无效的字符
            activationCode = Regex.Replace(activationCode, @"[\r\n\s]", "");
            // The first 172 characters are the Base64 signature; 172 Base64 characters encode 128
            // bytes, the signature size of a 1024-bit RSA key.
            if (activationCode.Length < 172)
            {
                return string.Empty;
            }
            #endregion

            #region 验证签名
            //提取签名码
            string encryptString1 = activationCode.Substring(0, 172);
            // Convert.FromBase64String throws FormatException on invalid Base64; that exception is
            // not caught here.
            byte[] encryptBitArray1 = System.Convert.FromBase64String(encryptString1);
            //提取密文
            string encryptString2 = activationCode.Substring(172);
            // Everything after the signature is the ciphertext; if the code is exactly 172
            // characters this part is empty and decodes to an empty array.
            byte[] encryptBitArray2 = System.Convert.FromBase64String(encryptString2);

            //对密文获取散列
            byte[] hashValue = SHA1HashHelper.GetHashValue(encryptBitArray2);
            //导入RSA公钥
            RSACryptoServiceProvider provider = new RSACryptoServiceProvider();
            // The key argument is Base64 of UTF-8 XML key text, so it is decoded twice before
            // FromXmlString can read it.
            provider.FromXmlString(System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(rsaPublicKey)));
            RSAPKCS1SignatureDeformatter formatter = new RSAPKCS1SignatureDeformatter(provider);
            // The hash algorithm named here must match the SHA-1 hash computed above, or
            // VerifySignature compares digests of different kinds.
            formatter.SetHashAlgorithm("SHA1");
            //验证签名
            if (!formatter.VerifySignature(hashValue, encryptBitArray1))
            {
                return string.Empty;
            }
            #endregion

            // The ciphertext is returned still Base64-encoded, in the form
            // ValidateActivationCodeRawString takes as its encryptedString argument.
            return encryptString2;

            #endregion
        }

        /// <summary>
        /// 验证激活选项字符串
        /// </summary>
        /// <param name="productKey">产品代码</param>
        /// <param name="machineCode">机器码</param>
        /// <param name="tdesKey">3DES密钥</param>
        /// <param name="encryptedString">密文（TDES3密钥加密(产品代码+机器码)）</param>
        /// <returns></returns>
        public static string ValidateActivationCodeRawString(string productKey,string machineCode, string tdesKey, string encryptedString)
        {
            // Returning before the key is split means an empty ciphertext never reaches the
            // Substring calls below.
            if (encryptedString.Length == 0)
            {
                return string.Empty;
            }

            #region 分解3DES密钥
            //分解3DES密钥
            string tripleDESKeyString1 = tdesKey.Substring(0, 5) + tdesKey.Substring(31, 4) + tdesKey.Substring(5, 23);
            // The key text is reassembled as characters 0–4, then 31–34, then 5–27, which is 32
            // Base64 characters, or 24 bytes; the IV is characters 28–30 plus everything from 35
            // on. A tdesKey shorter than 35 characters makes Substring throw.
            string initVectorString2 = tdesKey.Substring(28, 3) + tdesKey.Substring(35);
            #endregion

            #region 解密激活码
            //解密激活码
            byte[] encryptedBitArray1 = System.Convert.FromBase64String(encryptedString);

            // The decrypted plaintext must be the product key immediately followed by the machine
            // code, with no separator.
            string decryptString = TripleDesHelper.DecryptStringFromMemory(encryptedBitArray1, System.Convert.FromBase64String(tripleDESKeyString1), System.Convert.FromBase64String(initVectorString2));
            //验证激活码
            int pklen = productKey.Length;
            // The length test comes first so that Substring cannot run past the end of a short
            // plaintext.
            if (decryptString.Length < pklen || productKey != decryptString.Substring(0, pklen))
            {
                return string.Empty;
            }

            // The whole remainder must equal the machine code exactly, so extra or missing
            // trailing characters fail.
            if (machineCode != decryptString.Substring(pklen))
            {
                return string.Empty;
            }
            // Worked example: productKey "1203" and plaintext "120398CF77FJAB12" with machine code
            // "98CF77FJAB12" return "1203".
            return decryptString.Substring(0,pklen);
            #endregion
        }

        /// <summary>
        /// 获取公钥
        /// </summary>
        /// <returns></returns>
        protected internal static string GetRsaPublicKey()
        {
            // Returns a constant Base64 string. Being protected internal, it is visible inside the
            // assembly and to derived classes.
            return "PFJTQUtleVZhbHVlPjxNb2R1bHVzPnBxNVJRQVJId3Q0Vld5M3lpMHpHd0tQNWpNY05VTm04dlRWWGtVNE9EMHlpem4yU1Ezc2dsb3BoQXZQc1k2YW1xS2JvdjJEbGdRcExLTDlwaTg4R0tHR003R2tDWFZOOUk3NXU1aDU4MGV0ajBzejJoOERoeGdoeWdwM1VqdXlIdXE2WnJwMkFWM05QOTF2WDRYKzVWaTJzMW4xTXpLSGsvaFI2Y1cvK21Zaz08L01vZHVsdXM+PEV4cG9uZW50PkFRQUI8L0V4cG9uZW50PjwvUlNBS2V5VmFsdWU+";
        }

        /// <summary>
        /// Thin wrapper that exposes the begin marker constant to ValidateActivationCodeSign.
        /// </summary>
        private static string GetBeginActivationCodeRemark()
        {
            return BeginActivationCodeRemark;
        }

        private static string GetEndActivationCodeRemark()
        {
            return EndActivationCodeRemark;
        }
    }
}

/*
 * Static helpers turn Base64 text into plain strings with TripleDesHelper, and one of them turns
 * plain text into Base64. Each method rebuilds two byte arrays from a Base64 string held in the
 * method, by cutting it into five slices and joining them in another order. The two config methods
 * share one string, so output of EncryptConfigValue reads back through DecryptConfigValue. Decrypt
 * results that come back null are turned into empty strings.
 */
using System;

namespace Cyriza.WinApp.GrowthCurve
{
    public class GcUtils
    {
        public static string DecryptDatabasePassword(string encryptedPassword)
        {
            string key = "eWVCeZ0WuLGsg9Xo8zA0w8q4GDIEmoJRN1V5anicvAI=";
            // The slices cover the 44-character string exactly once: 0–4, 5–27, 28–30, 31–34 and
            // 35 to the end. The first array joins 0–4, 31–34 and 5–27, which is 32 Base64
            // characters or 24 bytes. The second joins 28–30 and the tail, 12 characters ending in
            // one '=', or 8 bytes.
            string keyPart1 = key.Substring(0, 5);
            string keyPart2 = key.Substring(31, 4);
            string keyPart3 = key.Substring(5, 23);
            string keyPart4 = key.Substring(28, 3);
            string keyPart5 = key.Substring(35);           

            // Convert.FromBase64String throws ArgumentNullException on null input and
            // FormatException on text that is not Base64; these exceptions reach the caller.
            string password = TripleDesHelper.DecryptStringFromMemory(Convert.FromBase64String(encryptedPassword),
                Convert.FromBase64String(keyPart1 + keyPart2 + keyPart3), Convert.FromBase64String(keyPart4 + keyPart5));

            // Callers get a non-null string from this method in every path that returns.
            if (password == null)
            {
                return string.Empty;
            }
            else
            {
                return password;
            }
        }

        /// <summary>
        /// Same slicing and null handling as DecryptDatabasePassword, with a string of its own.
        /// </summary>
        public static string DecryptDatabaseUpgradeSql(string encryptedSql)
        {
            string key = "6C/LWzkElaIGw+c6Hsjecq2sMMms04d9WICjjx/hfG0=";
            string keyPart1 = key.Substring(0, 5);
            string keyPart2 = key.Substring(31, 4);
            string keyPart3 = key.Substring(5, 23);
            string keyPart4 = key.Substring(28, 3);
            string keyPart5 = key.Substring(35);

            string upgradeSql = TripleDesHelper.DecryptStringFromMemory(Convert.FromBase64String(encryptedSql),
                Convert.FromBase64String(keyPart1 + keyPart2 + keyPart3), Convert.FromBase64String(keyPart4 + keyPart5));

            if (upgradeSql == null)
            {
                return string.Empty;
            }
            else
            {
                return upgradeSql;
            }
        }

        public static string EncryptConfigValue(string rawValue)
        {
            string key = "qU9XU6DDIbOkfxC2Ne/UVnrhm6+t6v+C1OT39+rZzyU=";
            string keyPart1 = key.Substring(0, 5);
            string keyPart2 = key.Substring(31, 4);
            string keyPart3 = key.Substring(5, 23);
            string keyPart4 = key.Substring(28, 3);
            string keyPart5 = key.Substring(35);

            // Null or empty input is returned as is without encryption, and DecryptConfigValue
            // passes it back unchanged the same way.
            if (string.IsNullOrEmpty(rawValue))
            {
                return rawValue;
            }

            byte[] rs = TripleDesHelper.EncryptStringToMemory(rawValue,
                Convert.FromBase64String(keyPart1 + keyPart2 + keyPart3), Convert.FromBase64String(keyPart4 + keyPart5));
           
            // The encrypted bytes are returned as Base64 so they can be stored as text.
            return Convert.ToBase64String(rs);
        }

        public static string DecryptConfigValue(string encryptedValue)
        {
            string key = "qU9XU6DDIbOkfxC2Ne/UVnrhm6+t6v+C1OT39+rZzyU=";
            string keyPart1 = key.Substring(0, 5);
            string keyPart2 = key.Substring(31, 4);
            string keyPart3 = key.Substring(5, 23);
            string keyPart4 = key.Substring(28, 3);
            string keyPart5 = key.Substring(35);

            if (string.IsNullOrEmpty(encryptedValue))
            {
                return encryptedValue;
            }

            string configValue = TripleDesHelper.DecryptStringFromMemory(Convert.FromBase64String(encryptedValue),
                Convert.FromBase64String(keyPart1 + keyPart2 + keyPart3), Convert.FromBase64String(keyPart4 + keyPart5));

            if (configValue == null)
            {
                return string.Empty;
            }
            else
            {
                return configValue;
            }
        }
    }
}

/*
 * Converts bytes to and from a 24-character alphabet, two characters per byte, one for each 4-bit
 * half. Each half is shifted by the byte's position modulo 9, and at even positions it is read
 * from the far end of the alphabet. Equal bytes therefore encode differently depending on where
 * they sit. Decoding repeats the same position arithmetic in reverse, so both methods must agree
 * on the alphabet and the rules.
 */
using System;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// Base24 编码/解码帮助类。相对于Base64编码而言，Base24是一种易被人接受的编码方案，因为它将
    /// 按以下书序均衡排布的字母看作数字。
    /// B C D F G H J K M P Q R T V W X Y 2 3 4 6 7 8 9
    /// 以下字母与数字没有被使用
    /// A E I L N O S U Z 1 5 
    /// </summary>
    public class Base24Helper
    {
        /// <summary>
        /// The order of this table defines the encoding; reordering it makes every previously
        /// issued string decode to different bytes.
        /// </summary>
        private static char[] Base24Chars = new char[] { 'B', 'C', 'D', 'F', 'G', 'H', 'J', 'K', 'M', 'P', 'Q', 'R', 'T', 'V', 'W', 'X', 'Y', '2', '3', '4', '6', '7', '8', '9' };

        public static string ToBase24String(byte[] original)
        {
            int length = original.Length;
            char[] result = new char[length * 2];
            int count = 0;
            for (int i = 0; i < length; i++)
            {
                byte b = original[i];
                bool even = i % 2 == 0;
                int round;
                // round is i modulo 9, at most 8, so a half of at most 15 plus round stays within
                // index 23, the last table slot.
                Math.DivRem(i, 9, out round);
                int index;
                index = (b >> 4) + round;
                // Worked example: byte 0x01 at position 0 gives halves 0 and 1, mirrored to
                // indices 23 and 22, which are "98"; byte 0x02 at position 1 gives 1 and 3, which
                // are "CF".
                index = even ? Base24Chars.Length - 1 - index : index;
                result[count++] = Base24Chars[index];
                index = (b & 0x0F) + round;
                index = even ? Base24Chars.Length - 1 - index : index;
                result[count++] = Base24Chars[index];
            }
            return new string(result);
        }

        public static byte[] FromBase24String(string original)
        {
            // Each pair of characters yields one byte; in an odd-length string the last character
            // is ignored.
            byte[] result = new byte[original.Length / 2];
            string base24Chars = new string(Base24Chars);
            int count = 0;
            for (int i = 0; i < original.Length - 1; i += 2)
            {
                bool even = (count % 2) == 0;
                int round;
                Math.DivRem(count, 9, out round);
                char c = original[i];
                int j = base24Chars.IndexOf(c);
                // This inverts the encoding: at even positions 23 minus index minus round recovers
                // the half, and at odd positions index minus round does.
                j = even ? base24Chars.Length - 1 - j - round : j - round;
                byte hv = (byte)(j << 4);
                c = original[i + 1];
                j = base24Chars.IndexOf(c);
                j = even ? base24Chars.Length - 1 - j - round : j - round;
                hv = (byte)(hv | j);
                result[count++] = hv;
            }
            return result;
        }
    }
}

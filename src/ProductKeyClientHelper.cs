/*
 * Checks product keys in two stages. ValidateProductKey strips hyphens and whitespace, decodes a
 * 24-character key with Base24Helper, and splits out an 8-byte mask and a 4-byte check value by
 * nibbles. It rebuilds the check value from the mask's bits and, on a match, returns the mask as
 * 16 hex digits. ValidateRawProductKey expects such a 16-digit string, checks its code and version
 * prefixes and a digit-sum rule, and returns the character at position 4. Both return an empty
 * string on any rejection.
 */
using System;
using System.Text;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Cyriza.WinApp.GrowthCurve
{
	public class ProductKeyClientHelper
	{
		public static string ValidateProductKey(string productKey)
		{
			// 清除密钥中的连字符和空格
			productKey = System.Text.RegularExpressions.Regex.Replace(productKey,@"[-\s]","");

			// 若密钥长度不为 24，则直接返回
			if(productKey.Length != 24)
			{
				return string.Empty;
			}

			// 将密钥转换成字节
			byte[] key = Base24Helper.FromBase24String(productKey);

			// 将掩码从密钥中提取出来
			byte[] hashKey = new byte[8];
			for(int i = 0; i < 8; i++)
			{
				if(i < 4)
				{
					// Mask bytes 0-3 take the high nibble of key[0..3] and the low nibble of
					// key[8..11]; bytes 4-7 take the high nibble of key[8..11] and the low nibble
					// of key[4..7].
					hashKey[i] = (byte)((key[i] & 0xF0) | (key[i + 8] & 0x0F));
				}
				else
				{
					hashKey[i] = (byte)((key[i + 4] & 0xF0) | (key[i] & 0x0F));
				}
			}

			// 将散列编码从密钥中提取出来
			byte[] encodingHashKey = new byte[4];
			for(int i = 0; i < 4; i++)
			{
				// The stored check value uses the remaining halves: the high nibble of key[4..7]
				// and the low nibble of key[0..3].
				encodingHashKey[i] = (byte)((key[i + 4] & 0xF0) | (key[i] & 0x0F));
			}

			// 根据掩码生成散列编码
			byte[] calEncodingHashKey = new byte[4];
			calEncodingHashKey[0] = (byte)((hashKey[0] & 0xC0) 
				| ((hashKey[1] >> 2) & 0x30)
				| ((hashKey[2] >> 4) & 0x0C)
				| ((hashKey[3] >> 6) & 0x03));
			calEncodingHashKey[1] = (byte)(((hashKey[4] << 2)  & 0xC0)
				| (hashKey[5] & 0x30)
				| ((hashKey[6] >> 2) & 0x0C)
				| ((hashKey[7] >> 4) & 0x03));
			calEncodingHashKey[2] = (byte)(((hashKey[0] << 4) & 0xC0) 
				| ((hashKey[1] << 2) & 0x30)
				| (hashKey[2] & 0x0C)
				| ((hashKey[3] >> 2) & 0x03));
			calEncodingHashKey[3] = (byte)(((hashKey[4] << 6) & 0xC0)
				| ((hashKey[5] << 4) & 0x30)
				| ((hashKey[6] << 2) & 0x0C)
				| (hashKey[7] & 0x03));

			// 对比散列编码。不正确则直接返回
			for(int i = 0; i < 4; i++)
			{
				if(encodingHashKey[i] != calEncodingHashKey[i])
				{
					return string.Empty;
				}
			}

			// 将掩码分割成两个字节，方便 16 进制转换
			byte[] tmpRawKey = new byte[16];
			for(int i = 0; i < hashKey.Length; i++)
			{
				// High nibbles fill positions 0-7 and low nibbles fill 8-15, so the hex string
				// does not list the mask bytes in order; each value is below 16 and yields exactly
				// one hex digit.
				tmpRawKey[i] = (byte)(hashKey[i] >> 4);
				tmpRawKey[i + 8] = (byte)(hashKey[i] & 0x0F);
			}

			// 将字节数组转换成 16 进制字符串
			StringBuilder hexHashKey = new StringBuilder();
			for(int i = 0; i < tmpRawKey.Length; i++)
			{
				hexHashKey.Append(tmpRawKey[i].ToString("X"));
			}

			return hexHashKey.ToString();
		}

		public static string ValidateRawProductKey(string productCode,string[] productVersions,string rawProductKey)
		{
			string productType = string.Empty;

			try
			{
				// 若掩码长度不为 16，则直接返回
				if(rawProductKey.Length != 16 || productCode.Length != 2)
				{
					return string.Empty;
				}

				// 若软件代号不正确，则直接返回
				if(rawProductKey.Substring(0,2) != productCode)
				{
					return string.Empty;
				}

				// 若产品版本代号不正确，则直接返回
				bool isValidProductVersion = false;
				for(int i = 0; i < productVersions.Length; i++)
				{
					if(productVersions[i] == rawProductKey.Substring(2,2))
					{
						isValidProductVersion = true;
						break;
					}
				}

				if(!isValidProductVersion)
				{
					return string.Empty;
				}

				// 进行 CRC 验证
				int sum = 0;

				// The first 15 hex digits are summed, and the last digit passes if the sum minus
				// it is a multiple of 7; for example, a sum of 40 with a last digit of 5 gives 35.
				for(int i = 0; i < 15; i++)
				{
					sum += int.Parse(rawProductKey[i].ToString(),NumberStyles.HexNumber);
				}

				int crcValue = int.Parse(rawProductKey[15].ToString(),NumberStyles.HexNumber);

				if(((sum - crcValue) % 7) != 0)
				{
					return string.Empty;
				}

				// 获取含意码
				productType = rawProductKey.Substring(4,1);
			}
			catch
			{
				// Non-hex digits make int.Parse throw, and null arguments fail on Length; both
				// cases end here as an empty string.
				return string.Empty;
			}

			return productType;
		}

		public static string GetProductCode()
		{
			return "10";
		}

		public static string[] GetProductVersions()
		{
			return new string[] {"01"};
		}

		public static string GetCurrentProductVersion()
		{
			return "01";
		}
	}
}

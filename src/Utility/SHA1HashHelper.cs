using System.Security.Cryptography;

namespace Cyriza.WinApp.GrowthCurve.Utility
{
    /// <summary>
    /// Represents SHA1 hash computation helpers.
    /// </summary>
    public class SHA1HashHelper
    {
        /// <summary>
        /// Gets the hash value by data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public static byte[] GetHashValue(byte[] data)
        {
            // A new SHA1Managed is made on each call, so the method has no shared state between
            // callers; the result is always 20 bytes.
            SHA1Managed sha1 = new SHA1Managed();
            return sha1.ComputeHash(data);
        }
    }
}

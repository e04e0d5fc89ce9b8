/*
 * Static helpers that hash text encoded as UTF-8 and build random hex strings. The methods share
 * no state and can be called in any order.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Alvario.Crypto
{
    /// <summary>
    /// Class for encrypting.
    /// </summary>
    public static class CryptoHelper
    {
        /// <summary>
        /// Function for creating md5 hash for given text string
        /// </summary>
        /// <param name="txt">Text to encode with md5</param>
        /// <returns>md5 code</returns>
        public static string CreateMD5(string txt)
        {
            MD5CryptoServiceProvider x = new MD5CryptoServiceProvider();
            byte[] bs = Encoding.UTF8.GetBytes(txt);
            bs = x.ComputeHash(bs);
            // Each hash byte becomes two hex digits with the dashes removed, so the 16-byte MD5
            // result becomes a 32-character lowercase string.
            return BitConverter.ToString(bs).Replace("-", string.Empty).ToLower();
        }

        public static byte[] GetSHA256Hash(string hashBase)
        {
            byte[] hashBytes;
            using (HashAlgorithm hash = new SHA256Managed())
            {
                byte[] data = Encoding.UTF8.GetBytes(hashBase);
                hashBytes = hash.ComputeHash(data);
            }
            return hashBytes;
        }

        public static string GetRandomString(int length)
        {
            // Exactly 32 random bytes are drawn whatever the length, giving 64 hex characters, so
            // a length above 64 or below zero makes Substring throw.
            byte[] randomBytes = new byte[32];
            new RNGCryptoServiceProvider().GetBytes(randomBytes);

            string s = string.Empty;
            foreach (byte b in randomBytes)
            {
                s += string.Format("{0:x2}", b);
            }
            return s.Replace("-", string.Empty).ToLower().Substring(0, length);
        }
    }
}

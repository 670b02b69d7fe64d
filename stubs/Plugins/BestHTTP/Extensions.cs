// Stands in for BestHTTP's BestHTTP.Extensions.Extensions helpers: CalculateMD5Hash, the MD5 of a string's
// UTF-8 bytes as 32 lowercase hex digits (as the level CRC table in Automator/Bot.cs expects).
using System.Security.Cryptography;
using System.Text;

namespace BestHTTP.Extensions
{
    public static class Extensions
    {
        /// <summary>A null string has no hash: null.</summary>
        public static string CalculateMD5Hash(this string input)
        {
            if (input == null)
            {
                return null;
            }
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
            var result = new StringBuilder(hash.Length * 2);
            foreach (byte b in hash)
            {
                result.Append(b.ToString("x2"));
            }
            return result.ToString();
        }
    }
}

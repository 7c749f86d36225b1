using System;
using System.Security.Cryptography;
using System.Text;

namespace Scripts.Utils
{
    public static class NetWorkUtil
    {
        // Signs the OAuth-style base string "POST&path&fields": HMAC-SHA1 with the key, in Base64.
        public static string GetSign(string baseString, string key)
        {
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(key)))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(baseString)));
            }
        }
    }
}

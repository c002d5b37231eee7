// Replacement for Jeff Wilcox's Silverlight MD5 helper: lowercase hex MD5 of the UTF-8 bytes, by .NET's MD5.
using System;
using System.Text;

namespace JeffWilcox.Utilities.Silverlight
{
    public static class MD5
    {
        public static string GetMd5String(string source)
        {
            return Convert.ToHexString(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(source))).ToLowerInvariant();
        }
    }
}

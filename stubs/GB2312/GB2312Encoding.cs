// Replacement for the third-party GB2312.GB2312Encoding: hands every member on to .NET's GB2312 code page (CodePagesEncodingProvider).
using System.Text;

namespace GB2312
{
    public class GB2312Encoding : Encoding
    {
        private static readonly Encoding gb2312 = Load();

        private static Encoding Load()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            return Encoding.GetEncoding("gb2312");
        }

        public override int GetByteCount(char[] chars, int index, int count) { return gb2312.GetByteCount(chars, index, count); }
        public override int GetBytes(char[] chars, int charIndex, int charCount, byte[] bytes, int byteIndex) { return gb2312.GetBytes(chars, charIndex, charCount, bytes, byteIndex); }
        public override int GetCharCount(byte[] bytes, int index, int count) { return gb2312.GetCharCount(bytes, index, count); }
        public override int GetChars(byte[] bytes, int byteIndex, int byteCount, char[] chars, int charIndex) { return gb2312.GetChars(bytes, byteIndex, byteCount, chars, charIndex); }
        public override int GetMaxByteCount(int charCount) { return gb2312.GetMaxByteCount(charCount); }
        public override int GetMaxCharCount(int byteCount) { return gb2312.GetMaxCharCount(byteCount); }
    }
}

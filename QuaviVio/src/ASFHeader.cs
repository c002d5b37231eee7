/*
 * Scans an ASF header for the first audio stream properties object and keeps its type-specific
 * bytes as uppercase hex for getCodecPrivateData. Objects are walked by their size fields from
 * offset 30, just past the header object's own fields. A wrong leading GUID, a size under 24, or
 * an object running past the buffer ends the scan with the result left null.
 */
using System;
using System.Text;

namespace QuaviVio
{
    public class ASFHeader
    {
        private static readonly Guid HeaderObject = new Guid("75B22630-668E-11CF-A6D9-00AA0062CE6C");
        private static readonly Guid StreamPropertiesObject = new Guid("B7DC0791-A9B7-11CF-8EE6-00C00C205365");
        private static readonly Guid AudioMedia = new Guid("F8699E40-5B4D-11CF-A8FD-00805F5C442B");

        private string codecPrivateData;

        // cerca lo Stream Properties Object audio e tiene il suo WAVEFORMATEX
        public ASFHeader(byte[] header)
        {
            if (header.Length < 30 || new Guid(new ReadOnlySpan<byte>(header, 0, 16)) != HeaderObject)
                return;
            int offset = 30;
            while (offset + 24 <= header.Length)
            {
                // The size counts the object's own 16-byte GUID and 8-byte size field, so refusing
                // anything under 24 keeps the offset moving forward.
                long size = BitConverter.ToInt64(header, offset + 16);
                if (size < 24 || offset + size > header.Length)
                    break;
                if (new Guid(new ReadOnlySpan<byte>(header, offset, 16)) == StreamPropertiesObject
                    && size >= 78 && new Guid(new ReadOnlySpan<byte>(header, offset + 24, 16)) == AudioMedia)
                {
                    // The type-specific length sits at object offset 64 and its bytes start at 78;
                    // for example, an 18-byte WAVEFORMATEX gives a 36-character hex string.
                    int len = (int)BitConverter.ToUInt32(header, offset + 64);
                    if (78 + len <= size)
                    {
                        StringBuilder sb = new StringBuilder();
                        for (int i = 0; i < len; i++)
                            sb.Append(header[offset + 78 + i].ToString("X2"));
                        codecPrivateData = sb.ToString();
                        return;
                    }
                }
                offset += (int)size;
            }
        }

        public string getCodecPrivateData()
        {
            return codecPrivateData;
        }
    }
}

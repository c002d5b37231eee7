// Stand-in for System.Windows.Media.Imaging.WriteableBitmap and Microsoft.Phone's SaveJpeg extension: the bitmap's bytes, written as they are.
using System.IO;

namespace System.Windows.Media.Imaging
{
    public class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(BitmapSource source)
        {
            Bytes = source.Bytes;
            PixelWidth = source.PixelWidth;
            PixelHeight = source.PixelHeight;
        }
    }

    public static class Extensions
    {
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            if (bitmap.Bytes != null) targetStream.Write(bitmap.Bytes, 0, bitmap.Bytes.Length);
        }
    }
}

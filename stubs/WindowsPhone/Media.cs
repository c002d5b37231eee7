// Stand-in for System.Windows.Media, .Imaging and .Animation (Silverlight): values only, no drawing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }

        public override string ToString()
        {
            return "#" + A.ToString("X2") + R.ToString("X2") + G.ToString("X2") + B.ToString("X2");
        }

        internal static Color Parse(string s)
        {
            s = s.Trim();
            if (s.StartsWith("#"))
            {
                uint v = uint.Parse(s.Substring(1), NumberStyles.HexNumber);
                if (s.Length <= 7) v |= 0xFF000000;
                return FromArgb((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            }
            PropertyInfo p = typeof(Colors).GetProperty(s, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            return p == null ? new Color() : (Color)p.GetValue(null);
        }
    }

    /// <summary>
    /// Holds nine of the named colors. Silverlight's Colors also has Brown, Cyan, DarkGray,
    /// LightGray, Magenta and Purple. Color.Parse finds no property for those names here and turns
    /// them into a Color with every channel zero.
    /// </summary>
    public static class Colors
    {
        public static Color Black { get { return Color.FromArgb(255, 0, 0, 0); } }
        public static Color White { get { return Color.FromArgb(255, 255, 255, 255); } }
        public static Color Red { get { return Color.FromArgb(255, 255, 0, 0); } }
        public static Color Green { get { return Color.FromArgb(255, 0, 128, 0); } }
        public static Color Blue { get { return Color.FromArgb(255, 0, 0, 255); } }
        public static Color Gray { get { return Color.FromArgb(255, 128, 128, 128); } }
        public static Color Yellow { get { return Color.FromArgb(255, 255, 255, 0); } }
        public static Color Orange { get { return Color.FromArgb(255, 255, 165, 0); } }
        public static Color Transparent { get { return Color.FromArgb(0, 255, 255, 255); } }
    }

    public class Brush : DependencyObject
    {
        public double Opacity { get; set; } = 1;
    }

    public class SolidColorBrush : Brush
    {
        public Color Color { get; set; }

        public SolidColorBrush()
        {
        }

        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public override string ToString()
        {
            return Color.ToString();
        }
    }

    public enum Stretch { None, Fill, Uniform, UniformToFill }

    public class FontFamily
    {
        public string Source { get; private set; }

        public FontFamily(string familyName)
        {
            Source = familyName;
        }
    }

    public class ImageSource : DependencyObject
    {
    }

    public class Projection : DependencyObject
    {
    }

    /// <summary>
    /// Silverlight's PlaneProjection also has CenterOfRotationZ, GlobalOffsetX, GlobalOffsetY and
    /// GlobalOffsetZ, which this one lacks. Setting these properties changes no drawing here.
    /// </summary>
    public class PlaneProjection : Projection
    {
        public double LocalOffsetX { get; set; }
        public double LocalOffsetY { get; set; }
        public double LocalOffsetZ { get; set; }
        public double RotationX { get; set; }
        public double RotationY { get; set; }
        public double RotationZ { get; set; }
        public double CenterOfRotationX { get; set; }
        public double CenterOfRotationY { get; set; }
    }

    public static class VisualTreeHelper
    {
        public static int GetChildrenCount(DependencyObject reference)
        {
            var e = reference as UIElement;
            return e == null ? 0 : e.ChildElements.Count();
        }

        public static DependencyObject GetChild(DependencyObject reference, int childIndex)
        {
            return ((UIElement)reference).ChildElements.ElementAt(childIndex);
        }

        public static DependencyObject GetParent(DependencyObject reference)
        {
            var e = reference as UIElement;
            return e == null ? null : e.parent;
        }
    }
}

namespace System.Windows.Media.Imaging
{
    public enum BitmapCreateOptions { None, DelayCreation, IgnoreImageCache, BackgroundCreation }

    public class BitmapSource : ImageSource
    {
        internal byte[] Bytes;
        internal string Name;
        public int PixelWidth { get; protected set; }
        public int PixelHeight { get; protected set; }

        public void SetSource(Stream streamSource)
        {
            var ms = new MemoryStream();
            Application.ResourceNames.TryGetValue(streamSource, out Name);
            streamSource.CopyTo(ms);
            Bytes = ms.ToArray();
            ReadSize();
            // The phone decodes PNG and JPEG only; anything else makes SetSource throw.
            if (PixelWidth == 0) throw new Exception("Unspecified error");
        }

        /// <summary>Reads the size from a PNG or JPEG header, as the decoder would.</summary>
        internal void ReadSize()
        {
            byte[] b = Bytes;
            if (b == null) return;
            if (b.Length > 24 && b[0] == 0x89 && b[1] == 'P')
            {
                PixelWidth = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
                PixelHeight = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
                return;
            }
            for (int i = 2; i + 9 < b.Length && b[0] == 0xFF && b[1] == 0xD8; )
            {
                if (b[i] != 0xFF) break;
                int marker = b[i + 1], len = (b[i + 2] << 8) | b[i + 3];
                if (marker >= 0xC0 && marker <= 0xC2)
                {
                    PixelHeight = (b[i + 5] << 8) | b[i + 6];
                    PixelWidth = (b[i + 7] << 8) | b[i + 8];
                    return;
                }
                i += 2 + len;
            }
        }
    }

    public class BitmapImage : BitmapSource
    {
        public Uri UriSource { get; set; }
        public BitmapCreateOptions CreateOptions { get; set; }

        public BitmapImage()
        {
        }

        public BitmapImage(Uri uriSource)
        {
            UriSource = uriSource;
        }

        public override string ToString()
        {
            return UriSource != null ? UriSource.OriginalString : Name ?? "(stream " + (Bytes == null ? 0 : Bytes.Length) + " bytes)";
        }
    }
}

namespace System.Windows.Media.Animation
{
    /// <summary>
    /// Silverlight's Timeline also has FillBehavior, RepeatBehavior and SpeedRatio, which this one
    /// lacks.
    /// </summary>
    public class Timeline : DependencyObject
    {
        public Duration Duration { get; set; }
        public TimeSpan? BeginTime { get; set; }
        public bool AutoReverse { get; set; }
        public event EventHandler Completed;

        /// <summary>
        /// Completed fires only when this is called, because nothing in this class plays the
        /// timeline. Silverlight raises it when the animation ends.
        /// </summary>
        internal void RaiseCompleted()
        {
            if (Completed != null) Completed(this, EventArgs.Empty);
        }
    }
}

// Stand-in for the product's imaging library (Rendario.Imaging): an image that holds its pixels, and the fill that RIPL does.
// Its enums start at 1, so that a value nobody set is none of their members.
using System;
using System.Drawing;
using Rendario.Common.Metadata;
using Rendario.Common.Types;

namespace Rendario.Imaging
{
    /// <summary>
    /// A pixel buffer of the given size and depth, little-endian, row after row.
    /// </summary>
    public class RawImage
    {
        private readonly byte[] pixels;

        private readonly int bytesPerPixel;

        public RawImage(Size size, Encoding encoding, int bitsPerPixel, Access access)
        {
            Size = size;
            bytesPerPixel = bitsPerPixel / 8;
            pixels = new byte[size.Width * size.Height * bytesPerPixel];
        }

        public enum Encoding
        {
            Monochrome = 1
        }

        public enum Access
        {
            Default = 1,
            ReadWrite
        }

        public Size Size { get; }

        public RawImage Clone(Access access)
        {
            var clone = new RawImage(Size, Encoding.Monochrome, bytesPerPixel * 8, access);
            Array.Copy(pixels, clone.pixels, pixels.Length);
            return clone;
        }

        public long GetPixel(int x, int y)
        {
            long value = 0;
            for (int i = bytesPerPixel - 1; i >= 0; i--)
            {
                value = (value << 8) | pixels[PixelOffset(x, y) + i];
            }

            return value;
        }

        internal void SetPixel(int x, int y, long value)
        {
            for (int i = 0; i < bytesPerPixel; i++)
            {
                pixels[PixelOffset(x, y) + i] = (byte)(value >> (8 * i));
            }
        }

        private int PixelOffset(int x, int y)
        {
            return ((y * Size.Width) + x) * bytesPerPixel;
        }
    }

    /// <summary>
    /// The image processing library; Basic holds its pixel-wise operations.
    /// </summary>
    public class RIPL : IDisposable
    {
        public RIPLBasic Basic { get; } = new RIPLBasic();

        public void Dispose()
        {
        }
    }

    public class RIPLBasic
    {
        public void SetTo(RawImage image, double value)
        {
            for (int y = 0; y < image.Size.Height; y++)
            {
                for (int x = 0; x < image.Size.Width; x++)
                {
                    image.SetPixel(x, y, (long)value);
                }
            }
        }
    }

    public class MicroscopeImage
    {
        public MicroscopeImage(RawImage rawImage)
        {
            RawImage = rawImage;
        }

        public RawImage RawImage { get; }

        public MicroscopeData MicroscopeData { get; set; }

        public SpatialScale SpatialScale { get; set; }
    }
}

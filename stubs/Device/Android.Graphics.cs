// Part of the stand-in device: Android.Graphics (Color, Bitmap, BitmapFactory) and its
// drawables. A bitmap keeps the encoded bytes it was read from and the size their header gives
// (PNG, JPEG, GIF); the stand-in decodes no pixels and re-encodes nothing.
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace Android.Graphics
{
    public struct Color
    {
        readonly int argb;

        public Color(int argb)
        {
            this.argb = argb;
        }

        public static Color White => new Color(unchecked((int)0xFFFFFFFF));

        public static Color Black => new Color(unchecked((int)0xFF000000));

        public int ToArgb()
        {
            return argb;
        }

        /// <summary>
        /// "#RRGGBB" or "#AARRGGBB".
        /// </summary>
        public static Color ParseColor(string colorString)
        {
            // Only the hex forms are accepted. Android's parseColor also takes names such as
            // "red", which throw here. Bad hex digits end in a FormatException from long.Parse
            // rather than an ArgumentException.
            if (colorString == null || !colorString.StartsWith("#") || (colorString.Length != 7 && colorString.Length != 9))
            {
                throw new ArgumentException("Unknown color");
            }
            long value = long.Parse(colorString.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            if (colorString.Length == 7)
            {
                value |= 0xFF000000;
            }
            return new Color(unchecked((int)value));
        }

        public override string ToString()
        {
            return "#" + argb.ToString("X8", CultureInfo.InvariantCulture);
        }
    }

    public class Bitmap
    {
        internal Bitmap(byte[] encoded, int width, int height)
        {
            Encoded = encoded;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// The bytes the bitmap was read from.
        /// </summary>
        public byte[] Encoded { get; }

        public int Width { get; }

        public int Height { get; }

        /// <summary>
        /// Writes the bytes the bitmap was read from (the stand-in does not re-encode).
        /// </summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            stream.Write(Encoded, 0, Encoded.Length);
            return true;
        }

        /// <summary>
        /// Frees the pixels; the stand-in holds none beyond the bytes.
        /// </summary>
        public void Recycle()
        {
        }

        public sealed class CompressFormat
        {
            /// <summary>
            /// Only Jpeg exists here, while Android also offers Png and Webp.
            /// </summary>
            public static readonly CompressFormat Jpeg = new CompressFormat();

            CompressFormat()
            {
            }
        }
    }

    public static class BitmapFactory
    {
        public class Options
        {
            public bool InJustDecodeBounds { get; set; }

            public int InSampleSize { get; set; }

            public int OutWidth { get; set; }

            public int OutHeight { get; set; }
        }

        public static Bitmap DecodeFile(string pathName)
        {
            return DecodeFile(pathName, null);
        }

        public static Bitmap DecodeFile(string pathName, Options opts)
        {
            byte[] bytes;
            try
            {
                bytes = File.ReadAllBytes(pathName);
            }
            catch (IOException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
            return Decode(bytes, opts);
        }

        public static Task<Bitmap> DecodeByteArrayAsync(byte[] data, int offset, int length, Options opts)
        {
            var bytes = new byte[length];
            Array.Copy(data, offset, bytes, 0, length);
            return Task.FromResult(Decode(bytes, opts));
        }

        internal static Bitmap Decode(byte[] bytes, Options opts)
        {
            int width, height;
            // Only PNG, GIF and JPEG headers are read. Any other format Android decodes, such as
            // WebP or BMP, gives null here.
            if (!ImageSize(bytes, out width, out height))
            {
                if (opts != null)
                {
                    opts.OutWidth = -1;
                    opts.OutHeight = -1;
                }
                return null;
            }
            int sample = 1;
            if (opts != null)
            {
                // The decoder rounds the sample size down to a power of two.
                while (sample * 2 <= opts.InSampleSize)
                {
                    sample *= 2;
                }
            }
            if (opts != null && opts.InJustDecodeBounds)
            {
                opts.OutWidth = width;
                opts.OutHeight = height;
                return null;
            }
            width = (width + sample - 1) / sample;
            height = (height + sample - 1) / sample;
            if (opts != null)
            {
                opts.OutWidth = width;
                opts.OutHeight = height;
            }
            return new Bitmap(bytes, width, height);
        }

        static bool ImageSize(byte[] b, out int width, out int height)
        {
            width = height = 0;
            if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
            {
                width = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
                height = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
                return true;
            }
            if (b.Length >= 10 && b[0] == 'G' && b[1] == 'I' && b[2] == 'F')
            {
                width = b[6] | (b[7] << 8);
                height = b[8] | (b[9] << 8);
                return true;
            }
            if (b.Length >= 4 && b[0] == 0xFF && b[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < b.Length)
                {
                    if (b[i] != 0xFF)
                    {
                        return false;
                    }
                    byte marker = b[i + 1];
                    if (marker == 0xFF)
                    {
                        i++;
                        continue;
                    }
                    int length = (b[i + 2] << 8) | b[i + 3];
                    bool startOfFrame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                    if (startOfFrame)
                    {
                        height = (b[i + 5] << 8) | b[i + 6];
                        width = (b[i + 7] << 8) | b[i + 8];
                        return true;
                    }
                    i += 2 + length;
                }
            }
            return false;
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable
    {
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; }
    }

    public class BitmapDrawable : Drawable
    {
        internal BitmapDrawable(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }
    }
}

// Stand-in for Mono.Android: Android.Graphics (colours, drawables, image bounds read by MetadataExtractor).
using System.Linq;
using MetadataExtractor;
using MetadataExtractor.Formats.Jpeg;
using MetadataExtractor.Formats.Png;

namespace Android.Graphics
{
    public struct Color
    {
        /// <summary>
        /// The red, green and blue values are dropped, and this Color holds no value.
        /// </summary>
        public Color(int r, int g, int b)
        {
        }
    }

    public class Bitmap
    {
    }

    public static class BitmapFactory
    {
        public class Options
        {
            public bool InJustDecodeBounds { get; set; }
            public int OutWidth { get; set; }
            public int OutHeight { get; set; }
        }

        /// <summary>reads the image's bounds; with InJustDecodeBounds no bitmap is made</summary>
        public static Bitmap DecodeFile(string pathName, Options opts)
        {
            // Only JPEG and PNG headers are read. Other formats leave both sizes at -1 and give
            // null. Without InJustDecodeBounds, the Bitmap returned holds no pixels.
            opts.OutWidth = -1;
            opts.OutHeight = -1;
            try
            {
                var directories = ImageMetadataReader.ReadMetadata(pathName);
                var jpeg = directories.OfType<JpegDirectory>().FirstOrDefault();
                var png = directories.OfType<PngDirectory>().FirstOrDefault();
                if (jpeg != null)
                {
                    opts.OutWidth = jpeg.GetImageWidth();
                    opts.OutHeight = jpeg.GetImageHeight();
                }
                else if (png != null)
                {
                    opts.OutWidth = png.GetInt32(PngDirectory.TagImageWidth);
                    opts.OutHeight = png.GetInt32(PngDirectory.TagImageHeight);
                }
            }
            catch (System.Exception)
            {
                return null;
            }
            return (opts.InJustDecodeBounds || opts.OutWidth < 0) ? null : new Bitmap();
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable
    {
        public Drawable(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}

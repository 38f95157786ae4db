// Stand-in for Android's android.graphics.Bitmap: holds its pixels as ARGB ints.
namespace Android.Graphics
{
    /// <summary>
    /// A picture of Width × Height ARGB pixels, row by row. Recycle drops the pixels.
    /// </summary>
    public class Bitmap : Java.Lang.Object
    {
        private Bitmap(int width, int height)
        {
            Width = width;
            Height = height;
            Pixels = new int[width * height];
        }

        public int Width { get; }

        public int Height { get; }

        public bool IsRecycled { get; private set; }

        /// <summary>
        /// The ARGB pixels, row by row; null once recycled.
        /// </summary>
        internal int[] Pixels { get; private set; }

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            return new Bitmap(width, height);
        }

        /// <summary>
        /// Copies a width × height block from pixels (starting at offset, stride ints per row)
        /// to x, y.
        /// </summary>
        public void SetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
        {
            for (int row = 0; row < height; row++)
            {
                System.Array.Copy(pixels, offset + row * stride, Pixels, (y + row) * Width + x, width);
            }
        }

        public void Recycle()
        {
            IsRecycled = true;
            Pixels = null;
        }

        /// <summary>
        /// The pixel format.
        /// </summary>
        public sealed class Config : Java.Lang.Object
        {
            private Config()
            {
            }

            public static Config Argb8888 { get; } = new Config();
        }
    }
}

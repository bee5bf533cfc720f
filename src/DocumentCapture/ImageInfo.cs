/*
 * Holds an image's pixel size, horizontal and vertical resolution and pixel format; the two
 * resolutions are fixed once constructed, while size and format can be reassigned only by derived
 * classes.
 */
using System.Drawing;

namespace DocumentCapture
{
    public class ImageInfo
    {
        private readonly float dpiX;
        private readonly float dpiY;

        public float DpiX
        {
            get { return dpiX; }
        }
        public float DpiY
        {
            get { return dpiY; }
        }
        public Size Size { get; protected set; }
        public System.Drawing.Imaging.PixelFormat PixelFormat { get; protected set; }

        /// <summary>
        /// Without a pixel format argument, the format defaults to 24 bits per pixel RGB.
        /// </summary>
        public ImageInfo(Size imageSize, float dpiX, float dpiY)
        {
            this.Size = imageSize;
            this.dpiX = dpiX;
            this.dpiY = dpiY;
            this.PixelFormat = System.Drawing.Imaging.PixelFormat.Format24bppRgb;
        }

        public ImageInfo(Size imageSize, float dpiX, float dpiY, System.Drawing.Imaging.PixelFormat pixelFormat)
        {
            this.Size = imageSize;
            this.dpiX = dpiX;
            this.dpiY = dpiY;
            this.PixelFormat = pixelFormat;
        }
    }
}

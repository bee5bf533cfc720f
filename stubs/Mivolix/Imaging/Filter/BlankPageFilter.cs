// Stand-in for the maker's image filter library (Mivolix.Imaging.Filter): detects a blank page by the share
// of dark pixels on it.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Mivolix.Imaging.Filter
{
	/// <summary>
	/// Detects a blank page; on a blank page property 0 has the text <see cref="string.Empty"/>, on a page
	/// with content there is no property.
	/// </summary>
	public class BlankPageFilter : TextFilter
	{
		// A pixel whose luminance (0-255) is below this is dark.
		private const int DarkLuminance = 128;

		// The largest share of dark pixels on a blank page for the levels of
		// DocumentCapture.BlankPageDetectionLevel: Off (none), Low, Middle, High. A few specks hold about
		// 0.004 % of an A4 page, a single 12-pt word such as "Total" about 0.016 % and a 24-pt word at
		// least 0.026 %, so the shares lie between specks and one small word.
		private static readonly double[] MaxDarkShares = { -1, 0.00006, 0.00009, 0.00012 };

		private readonly double maxDarkShare;

		/// <summary>
		/// Initializes a new instance of the <see cref="BlankPageFilter"/> class.
		/// </summary>
		/// <param name="level">The level, as a value of DocumentCapture.BlankPageDetectionLevel; 0 (Off) detects nothing, a higher level detects more pages as blank.</param>
		public BlankPageFilter(int level)
		{
			if (level < 0) {
				level = 0;
			}
			if (level >= MaxDarkShares.Length) {
				level = MaxDarkShares.Length - 1;
			}
			this.maxDarkShare = MaxDarkShares[level];
		}

		/// <summary>
		/// <see cref="string.Empty"/> when the page is blank, otherwise null.
		/// </summary>
		protected override string FindText(Bitmap image)
		{
			if (this.maxDarkShare < 0 || image.Width == 0 || image.Height == 0) {
				return null;
			}
			long dark = CountDarkPixels(image);
			double share = (double)dark / ((long)image.Width * image.Height);
			if (share <= this.maxDarkShare) {
				return string.Empty;
			}
			return null;
		}

		// The number of dark pixels on the image, read row by row from its locked bits.
		private static long CountDarkPixels(Bitmap image)
		{
			PixelFormat format = image.PixelFormat;
			int bytesPerPixel;
			if (format == PixelFormat.Format24bppRgb) {
				bytesPerPixel = 3;
			} else if (format == PixelFormat.Format32bppRgb || format == PixelFormat.Format32bppArgb || format == PixelFormat.Format32bppPArgb) {
				bytesPerPixel = 4;
			} else {
				// Indexed and other formats are read from a 24bpp copy of the page.
				using (Bitmap copy = FilterArea.Crop(image, RectangleF.Empty)) {
					return CountDarkPixels(copy);
				}
			}
			Rectangle bounds = new Rectangle(Point.Empty, image.Size);
			BitmapData data = image.LockBits(bounds, ImageLockMode.ReadOnly, format);
			try {
				byte[] row = new byte[image.Width * bytesPerPixel];
				long dark = 0;
				for (int y = 0; y < image.Height; y++) {
					Marshal.Copy(new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), row, 0, row.Length);
					for (int i = 0; i < row.Length; i += bytesPerPixel) {
						// Bytes are B, G, R; luminance by the ITU-R BT.601 weights.
						int luminance = (row[i + 2] * 299 + row[i + 1] * 587 + row[i] * 114) / 1000;
						if (luminance < DarkLuminance) {
							dark++;
						}
					}
				}
				return dark;
			} finally {
				image.UnlockBits(data);
			}
		}
	}
}

// Stand-in for the maker's image filter library (Mivolix.Imaging.Filter): turns a target area given in
// fractions of the page into pixels clipped to the page, and copies it out of the page.
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Mivolix.Imaging.Filter
{
	/// <summary>
	/// The target area of a filter, in fractions of the page (x, y, width, height).
	/// </summary>
	internal static class FilterArea
	{
		/// <summary>
		/// The pixels of the area clipped to the page; the whole page for <see cref="RectangleF.Empty"/>;
		/// an empty rectangle when the area lies off the page.
		/// </summary>
		public static Rectangle ToPixels(RectangleF area, Size page)
		{
			Rectangle whole = new Rectangle(Point.Empty, page);
			if (area == RectangleF.Empty) {
				return whole;
			}
			int left = (int)Math.Floor((double)area.Left * page.Width);
			int top = (int)Math.Floor((double)area.Top * page.Height);
			int right = (int)Math.Ceiling((double)area.Right * page.Width);
			int bottom = (int)Math.Ceiling((double)area.Bottom * page.Height);
			Rectangle pixels = Rectangle.FromLTRB(left, top, right, bottom);
			pixels.Intersect(whole);
			if (pixels.Width <= 0 || pixels.Height <= 0) {
				return Rectangle.Empty;
			}
			return pixels;
		}

		/// <summary>
		/// A 24bpp copy of the area of the image, with the image's resolution, or null when the area lies
		/// off the page. The caller disposes it.
		/// </summary>
		public static Bitmap Crop(Bitmap image, RectangleF area)
		{
			Rectangle pixels = ToPixels(area, image.Size);
			if (pixels.IsEmpty) {
				return null;
			}
			Bitmap crop = new Bitmap(pixels.Width, pixels.Height, PixelFormat.Format24bppRgb);
			if (image.HorizontalResolution > 0 && image.VerticalResolution > 0) {
				crop.SetResolution(image.HorizontalResolution, image.VerticalResolution);
			}
			using (Graphics g = Graphics.FromImage(crop)) {
				g.Clear(Color.White);
				g.DrawImage(image, new Rectangle(Point.Empty, pixels.Size), pixels, GraphicsUnit.Pixel);
			}
			return crop;
		}
	}
}

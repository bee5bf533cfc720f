/*
 * Draws white pages for the tests to scan and makes a fresh temporary folder for each test. Text,
 * Barcode and Blank each pass a paint action to Draw, which clears a 24-bit page to white, runs
 * the action and saves the page as name.png, returning its path.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ZXing;
using ZXing.Common;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace DocumentCaptureCore.Tests
{
	/// <summary>
	/// Draws the pages that the scanner stand-in "scans", and makes the folders the tests write to.
	/// </summary>
	static class TestPages
	{
		/// <summary>
		/// PagesAndDpi divides Width by a PDF page's width in inches, so a 612-point page gives
		/// 850*72/612 = 100.
		/// </summary>
		public const int Width = 850;
		public const int Height = 1100;

		public static string NewFolder()
		{
			// The "N" format writes the Guid as 32 hex digits without dashes.
			string folder = Path.Combine(Path.GetTempPath(), "dctest-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		public static string Text(string folder, string name, string text, int top = 60)
		{
			return Draw(folder, name, g => {
				using (Font font = new Font("DejaVu Sans", 48, GraphicsUnit.Pixel)) {
					g.DrawString(text, font, Brushes.Black, 60, top);
				}
			});
		}

		public static string Barcode(string folder, string name, string value, BarcodeFormat format = BarcodeFormat.CODE_128)
		{
			// QR codes are square, so they get a height of 400, and linear codes get 160.
			BarcodeWriter writer = new BarcodeWriter() { Format = format, Options = new EncodingOptions() { Width = 400, Height = format == BarcodeFormat.QR_CODE ? 400 : 160, Margin = 10 } };
			return Draw(folder, name, g => {
				using (Bitmap code = writer.Write(value)) {
					g.DrawImage(code, 60, 60, code.Width, code.Height);
				}
			});
		}

		public static string Blank(string folder, string name)
		{
			return Draw(folder, name, g => { });
		}

		static string Draw(string folder, string name, Action<Graphics> paint)
		{
			string file = Path.Combine(folder, name + ".png");
			using (Bitmap page = new Bitmap(Width, Height, PixelFormat.Format24bppRgb))
			using (Graphics g = Graphics.FromImage(page)) {
				// Blank gets its all-white page from this step alone.
				g.Clear(Color.White);
				paint(g);
				page.Save(file, ImageFormat.Png);
			}
			return file;
		}
	}
}

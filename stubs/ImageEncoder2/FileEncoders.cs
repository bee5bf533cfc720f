// Stand-in for the maker's encoder module (ImageEncoder2): writes the added images to BMP, JPEG, TIFF, multi-page TIFF and PDF files.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using BitMiracle.LibTiff.Classic;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace Mivolix.Imaging.IO
{
	/// <summary>
	/// Collects the images and settings of an encoder and turns each image into a Bitmap.
	/// </summary>
	internal abstract class FileEncoderBase : IFileEncoder2
	{
		private readonly List<IImageReader> images = new List<IImageReader>();
		private FileEncoderSettings settings = new FileEncoderSettings();

		/// <summary>
		/// Reports the share of the images written, in percent, with the name of the file.
		/// </summary>
		public event ProgressChangedEventHandler ProgressChanged;

		/// <summary>
		/// The images added, in order.
		/// </summary>
		protected IList<IImageReader> Images
		{
			get { return this.images; }
		}

		/// <summary>
		/// Adds an image to write.
		/// </summary>
		public void AddImage(IImageReader reader)
		{
			this.images.Add(reader);
		}

		/// <summary>
		/// Writes the added images to the files that nameSource names and reports them to nameStore.
		/// </summary>
		public abstract void Save(IFileNameGenerator nameSource, IFileNameStore nameStore);

		/// <summary>
		/// Takes the settings from "FormatSettings"; other keys are ignored.
		/// </summary>
		public void SetEncoderProperty(string key, object value)
		{
			if (key == "FormatSettings" && value is FileEncoderSettings) {
				this.settings = (FileEncoderSettings)value;
			}
		}

		/// <summary>
		/// The value of the setting as a string, or the default when it is not set.
		/// </summary>
		protected string GetSetting(string key, string defaultValue)
		{
			object value = this.settings.GetValue(key);
			return value != null ? Convert.ToString(value, CultureInfo.InvariantCulture) : defaultValue;
		}

		/// <summary>
		/// Raises ProgressChanged for the number of images written so far.
		/// </summary>
		protected void OnProgressChanged(int written, string fileName)
		{
			if (this.ProgressChanged != null) {
				this.ProgressChanged(this, new ProgressChangedEventArgs(written * 100 / this.images.Count, fileName));
			}
		}

		/// <summary>
		/// Builds a Bitmap from the reader's lines, with its pixel format, palette and resolution.
		/// </summary>
		protected static Bitmap ReadBitmap(IImageReader reader)
		{
			var bitmap = new Bitmap(reader.Width, reader.Height, reader.PixelFormat);
			bitmap.SetResolution(reader.HorizontalResolution, reader.VerticalResolution);

			Color[] colors = reader.Palette;
			if ((reader.PixelFormat & PixelFormat.Indexed) != 0 && colors != null) {
				// Palette returns a copy, so the entries are set on it and it is given back.
				ColorPalette palette = bitmap.Palette;
				for (int i = 0; i < colors.Length && i < palette.Entries.Length; i++) {
					palette.Entries[i] = colors[i];
				}
				bitmap.Palette = palette;
			}

			BitmapData data = bitmap.LockBits(new Rectangle(0, 0, reader.Width, reader.Height), ImageLockMode.WriteOnly, reader.PixelFormat);
			try {
				int stride = Math.Abs(data.Stride);
				var line = new byte[stride];
				reader.SeekToBegin();
				for (int y = 0; y < reader.Height; y++) {
					reader.ReadLine(line);
					Marshal.Copy(line, 0, new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), stride);
				}
			}
			finally {
				bitmap.UnlockBits(data);
			}
			return bitmap;
		}

		/// <summary>
		/// Draws the bitmap onto a new 24bpp RGB bitmap of the same size and resolution.
		/// </summary>
		protected static Bitmap ToRgb24(Bitmap source)
		{
			var bitmap = new Bitmap(source.Width, source.Height, PixelFormat.Format24bppRgb);
			bitmap.SetResolution(source.HorizontalResolution, source.VerticalResolution);
			using (Graphics graphics = Graphics.FromImage(bitmap)) {
				graphics.Clear(Color.White);
				graphics.DrawImage(source, new Rectangle(0, 0, source.Width, source.Height));
			}
			return bitmap;
		}
	}

	/// <summary>
	/// Writes each image to its own BMP or JPEG file through System.Drawing.
	/// </summary>
	internal class BitmapFileEncoder : FileEncoderBase
	{
		/// <summary>
		/// Key of the JPEG quality setting (int, 0 to 100).
		/// </summary>
		public const string QualityKey = "Quality";

		private readonly FileType type;

		/// <summary>
		/// Initializes a new instance of the <see cref="BitmapFileEncoder"/> class for Bmp or Jpeg.
		/// </summary>
		public BitmapFileEncoder(FileType type)
		{
			this.type = type;
		}

		/// <summary>
		/// Writes image i to the file nameSource.CreateFileName(i) names; an empty name skips the image.
		/// </summary>
		public override void Save(IFileNameGenerator nameSource, IFileNameStore nameStore)
		{
			for (int i = 0; i < this.Images.Count; i++) {
				string name = nameSource.CreateFileName(i);
				if (string.IsNullOrEmpty(name)) {
					continue;
				}

				string fileName = name + (this.type == FileType.Jpeg ? ".jpg" : ".bmp");
				using (Bitmap bitmap = ReadBitmap(this.Images[i])) {
					// Written through managed code, so that MONO_IOMAP maps the path; libgdiplus would open it as given.
					File.WriteAllBytes(fileName, this.type == FileType.Jpeg ? this.EncodeJpeg(bitmap) : EncodeBmp(bitmap));
				}
				nameStore.AddFileName(fileName);
				this.OnProgressChanged(i + 1, fileName);
			}
		}

		private static byte[] EncodeBmp(Bitmap bitmap)
		{
			byte[] bytes;
			using (var stream = new MemoryStream()) {
				bitmap.Save(stream, ImageFormat.Bmp);
				bytes = stream.ToArray();
			}

			// libgdiplus writes the screen resolution; biXPelsPerMeter and biYPelsPerMeter follow the
			// 14-byte file header and the first 24 bytes of the info header.
			WriteInt32(bytes, 38, (int)Math.Round(bitmap.HorizontalResolution / 0.0254));
			WriteInt32(bytes, 42, (int)Math.Round(bitmap.VerticalResolution / 0.0254));
			return bytes;
		}

		private byte[] EncodeJpeg(Bitmap bitmap)
		{
			int quality;
			if (!int.TryParse(this.GetSetting(QualityKey, "85"), NumberStyles.Integer, CultureInfo.InvariantCulture, out quality)) {
				quality = 85;
			}

			byte[] bytes;
			ImageCodecInfo codec = Array.Find(ImageCodecInfo.GetImageEncoders(), c => c.FormatID == ImageFormat.Jpeg.Guid);
			using (var parameters = new EncoderParameters(1)) {
				parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)Math.Max(0, Math.Min(100, quality)));
				using (var stream = new MemoryStream()) {
					if ((bitmap.PixelFormat & PixelFormat.Indexed) != 0) {
						using (Bitmap rgb = ToRgb24(bitmap)) {
							rgb.Save(stream, codec, parameters);
						}
					}
					else {
						bitmap.Save(stream, codec, parameters);
					}
					bytes = stream.ToArray();
				}
			}

			// libgdiplus writes a JFIF segment without density: after "JFIF\0" and the version come
			// the unit (1 = dots per inch) and the two densities, big-endian.
			if (bytes.Length > 18 && bytes[3] == 0xE0 && bytes[6] == (byte)'J' && bytes[7] == (byte)'F' && bytes[8] == (byte)'I' && bytes[9] == (byte)'F') {
				int dpiX = (int)Math.Round(bitmap.HorizontalResolution);
				int dpiY = (int)Math.Round(bitmap.VerticalResolution);
				bytes[13] = 1;
				bytes[14] = (byte)(dpiX >> 8);
				bytes[15] = (byte)dpiX;
				bytes[16] = (byte)(dpiY >> 8);
				bytes[17] = (byte)dpiY;
			}
			return bytes;
		}

		private static void WriteInt32(byte[] bytes, int offset, int value)
		{
			byte[] little = BitConverter.GetBytes(value);
			if (!BitConverter.IsLittleEndian) {
				Array.Reverse(little);
			}
			Array.Copy(little, 0, bytes, offset, 4);
		}
	}

	/// <summary>
	/// Writes TIFF files through LibTiff.NET, as 8-bit RGB: one file per image, or all images in one file.
	/// </summary>
	/// <remarks>
	/// libgdiplus writes no resolution into a TIFF, cannot write indexed images to TIFF, and cannot
	/// write multi-frame TIFF, so TIFF does not go through System.Drawing.
	/// </remarks>
	internal class TiffFileEncoder : FileEncoderBase
	{
		private readonly bool multiPage;

		/// <summary>
		/// Initializes a new instance of the <see cref="TiffFileEncoder"/> class, for one file per image or one multi-page file.
		/// </summary>
		public TiffFileEncoder(bool multiPage)
		{
			this.multiPage = multiPage;
		}

		/// <summary>
		/// Writes image i to the file nameSource.CreateFileName(i) names, or all images, one directory
		/// each, to the file nameSource.CreateFileName(0) names; an empty name writes nothing.
		/// </summary>
		public override void Save(IFileNameGenerator nameSource, IFileNameStore nameStore)
		{
			if (this.multiPage) {
				string name = nameSource.CreateFileName(0);
				if (!string.IsNullOrEmpty(name) && this.Images.Count > 0) {
					this.WriteFile(name + ".tif", 0, this.Images.Count);
					nameStore.AddFileName(name + ".tif");
				}
				return;
			}

			for (int i = 0; i < this.Images.Count; i++) {
				string name = nameSource.CreateFileName(i);
				if (!string.IsNullOrEmpty(name)) {
					this.WriteFile(name + ".tif", i, 1);
					nameStore.AddFileName(name + ".tif");
				}
			}
		}

		private void WriteFile(string fileName, int first, int count)
		{
			using (Tiff tiff = Tiff.Open(fileName, "w")) {
				if (tiff == null) {
					throw new IOException("Cannot create " + fileName);
				}
				for (int i = first; i < first + count; i++) {
					using (Bitmap page = ReadBitmap(this.Images[i])) {
						using (Bitmap rgb = ToRgb24(page)) {
							WriteDirectory(tiff, rgb, i - first, count);
						}
					}
					this.OnProgressChanged(i + 1, fileName);
				}
			}
		}

		private static void WriteDirectory(Tiff tiff, Bitmap rgb, int pageIndex, int pageCount)
		{
			tiff.SetField(TiffTag.SUBFILETYPE, BitMiracle.LibTiff.Classic.FileType.PAGE);
			tiff.SetField(TiffTag.PAGENUMBER, pageIndex, pageCount);
			tiff.SetField(TiffTag.IMAGEWIDTH, rgb.Width);
			tiff.SetField(TiffTag.IMAGELENGTH, rgb.Height);
			tiff.SetField(TiffTag.SAMPLESPERPIXEL, 3);
			tiff.SetField(TiffTag.BITSPERSAMPLE, 8);
			tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.RGB);
			tiff.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
			tiff.SetField(TiffTag.COMPRESSION, Compression.LZW);
			tiff.SetField(TiffTag.ROWSPERSTRIP, tiff.DefaultStripSize(0));
			tiff.SetField(TiffTag.XRESOLUTION, rgb.HorizontalResolution);
			tiff.SetField(TiffTag.YRESOLUTION, rgb.VerticalResolution);
			tiff.SetField(TiffTag.RESOLUTIONUNIT, ResUnit.INCH);

			BitmapData data = rgb.LockBits(new Rectangle(0, 0, rgb.Width, rgb.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
			try {
				var line = new byte[rgb.Width * 3];
				for (int y = 0; y < rgb.Height; y++) {
					Marshal.Copy(new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), line, 0, line.Length);
					// Bitmap rows are B, G, R; TIFF wants R, G, B.
					for (int x = 0; x < line.Length; x += 3) {
						byte blue = line[x];
						line[x] = line[x + 2];
						line[x + 2] = blue;
					}
					tiff.WriteScanline(line, y);
				}
			}
			finally {
				rgb.UnlockBits(data);
			}
			tiff.WriteDirectory();
		}
	}

	/// <summary>
	/// Writes all images to one PDF file through PDFsharp, one page each, with optional passwords.
	/// </summary>
	internal class PdfFileEncoder : FileEncoderBase
	{
		/// <summary>
		/// Key of the password needed to open the PDF (string; empty for none).
		/// </summary>
		public const string OpenPasswordKey = "OpenEncryptPassword";

		/// <summary>
		/// Key of the owner password of the PDF (string; empty for none).
		/// </summary>
		public const string PrivilegesPasswordKey = "PrivilegesEncryptPassword";

		/// <summary>
		/// Writes the images, one page each, to the file nameSource.CreateFileName(0) names.
		/// </summary>
		public override void Save(IFileNameGenerator nameSource, IFileNameStore nameStore)
		{
			string name = nameSource.CreateFileName(0);
			if (string.IsNullOrEmpty(name) || this.Images.Count == 0) {
				return;
			}

			string fileName = name + ".pdf";
			using (var document = new PdfDocument()) {
				for (int i = 0; i < this.Images.Count; i++) {
					AddPage(document, this.Images[i]);
					this.OnProgressChanged(i + 1, fileName);
				}

				string openPassword = this.GetSetting(OpenPasswordKey, string.Empty);
				string privilegesPassword = this.GetSetting(PrivilegesPasswordKey, string.Empty);
				if (openPassword.Length > 0) {
					document.SecuritySettings.UserPassword = openPassword;
				}
				if (privilegesPassword.Length > 0) {
					document.SecuritySettings.OwnerPassword = privilegesPassword;
				}

				using (FileStream stream = File.Create(fileName)) {
					document.Save(stream);
				}
			}
			nameStore.AddFileName(fileName);
		}

		private static void AddPage(PdfDocument document, IImageReader reader)
		{
			using (Bitmap bitmap = ReadBitmap(reader)) {
				using (var png = new MemoryStream()) {
					bitmap.Save(png, ImageFormat.Png);
					png.Position = 0;

					// The page has the size of the image at its resolution: 72 points an inch.
					PdfPage page = document.AddPage();
					page.Width = XUnit.FromPoint(reader.Width * 72.0 / reader.HorizontalResolution);
					page.Height = XUnit.FromPoint(reader.Height * 72.0 / reader.VerticalResolution);
					using (XImage image = XImage.FromStream(png)) {
						using (XGraphics graphics = XGraphics.FromPdfPage(page)) {
							graphics.DrawImage(image, 0, 0, page.Width.Point, page.Height.Point);
						}
					}
				}
			}
		}
	}
}

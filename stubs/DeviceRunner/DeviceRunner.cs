// Stand-in for the scanner driver, which is a device and cannot be had here. It is compiled into
// DocumentCaptureCore and "scans" the image files of the folder named by the environment variable
// DOCUMENTCAPTURE_SCAN_FOLDER, in name order, into new temporary files.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using DocumentCapture;
using Mivolix.Imaging.Filter;

namespace DocumentCaptureCore
{
	/// <summary>
	/// Runs a scan with the settings of a job.
	/// </summary>
	public static class DeviceRunner
	{
		/// <summary>
		/// Environment variable that names the folder of the pages to scan.
		/// </summary>
		public const string PageFolderVariable = "DOCUMENTCAPTURE_SCAN_FOLDER";

		private static readonly string[] PageExtensions = { ".png", ".jpg", ".jpeg", ".bmp", ".tif", ".tiff", ".gif" };

		/// <summary>
		/// Scans with the setting file: each page gets the setting's resolution, blank pages are
		/// dropped when BlankPageSkip is set, and a dual image setting delivers each page twice.
		/// Returns the page files, or an empty list and Failure when there is no page.
		/// </summary>
		public static List<string> DoScan(IntPtr parentWindowHandle, string driverName, string scanSettingFile, bool showDriverUI, bool showConfirmation, bool isSilent, out ScanResult result)
		{
			List<string> pages = new List<string>();
			result = ScanResult.Failure;
			string folder = Environment.GetEnvironmentVariable(PageFolderVariable);
			if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder)) {
				return pages;
			}

			ScanSetting setting = new ScanSetting(scanSettingFile);
			int resolution = setting.GetResolutionValue(setting.ResolutionIndex);
			IImageFilter blankFilter = setting.BlankPageSkip ? new BlankPageFilter((int) BlankPageDetectionLevel.Low) : null;
			int copies = setting.IsMultiStream ? 2 : 1;

			List<string> files = new List<string>();
			foreach (string file in Directory.GetFiles(folder)) {
				if (Array.IndexOf(PageExtensions, Path.GetExtension(file).ToLowerInvariant()) >= 0) {
					files.Add(file);
				}
			}
			files.Sort(StringComparer.Ordinal);

			foreach (string file in files) {
				using (Bitmap page = new Bitmap(file)) {
					if (blankFilter != null) {
						blankFilter.ProcessImage(page);
						if (blankFilter.GetProperty(0) != null) {
							continue;
						}
					}
					page.SetResolution(resolution, resolution);
					for (int i = 0; i < copies; i++) {
						string scanned = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".png");
						page.Save(scanned, ImageFormat.Png);
						StampResolution(scanned, resolution);
						pages.Add(scanned);
					}
				}
			}
			if (pages.Count > 0) {
				result = ScanResult.Success;
			}
			return pages;
		}

		/// <summary>
		/// libgdiplus writes PNG files without a pHYs chunk, so the resolution is added here: a pHYs
		/// chunk (pixels per metre, unit 1) right after the IHDR chunk.
		/// </summary>
		private static void StampResolution(string pngFile, int dpi)
		{
			const int headerLength = 8 + 25;
			byte[] png = File.ReadAllBytes(pngFile);
			uint pixelsPerMetre = (uint) Math.Round(dpi / 0.0254);
			byte[] chunk = new byte[21];
			WriteUInt32(chunk, 0, 9);
			Encoding.ASCII.GetBytes("pHYs").CopyTo(chunk, 4);
			WriteUInt32(chunk, 8, pixelsPerMetre);
			WriteUInt32(chunk, 12, pixelsPerMetre);
			chunk[16] = 1;
			WriteUInt32(chunk, 17, Crc32(chunk, 4, 13));
			using (FileStream stream = File.Create(pngFile)) {
				stream.Write(png, 0, headerLength);
				stream.Write(chunk, 0, chunk.Length);
				stream.Write(png, headerLength, png.Length - headerLength);
			}
		}

		private static void WriteUInt32(byte[] buffer, int offset, uint value)
		{
			for (int i = 0; i < 4; i++) {
				buffer[offset + i] = (byte) (value >> (24 - 8 * i));
			}
		}

		private static uint Crc32(byte[] buffer, int offset, int count)
		{
			uint crc = 0xFFFFFFFF;
			for (int i = offset; i < offset + count; i++) {
				crc ^= buffer[i];
				for (int bit = 0; bit < 8; bit++) {
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
				}
			}
			return ~crc;
		}
	}
}

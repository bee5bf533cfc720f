// Stand-in for the maker's image filter library (Mivolix.Imaging.Filter): reads the text in the target
// area of the page with the tesseract command and reports its first line.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace Mivolix.Imaging.Filter
{
	/// <summary>
	/// Reads the text in the target area with tesseract; the first line read is property 0.
	/// </summary>
	public class OcrFilter : TextFilter
	{
		// The bits of DocumentCapture.OcrTargetCharacter, which this assembly cannot reference.
		private const int SmallAlphabet = 0x1;
		private const int CapitalAlphabet = 0x2;
		private const int Numeric = 0x4;
		private const int Symbol = 0x8;

		// Symbols that are safe in file names and need no escaping inside a quoted argument.
		private const string Symbols = "-_.+()&#@!$%=,;~[]{}";

		// How long one tesseract run may take before it is given up.
		private const int TimeoutMilliseconds = 120000;

		private readonly string whitelist;
		private readonly string language;
		private readonly RectangleF targetArea;

		/// <summary>
		/// Initializes a new instance of the <see cref="OcrFilter"/> class.
		/// </summary>
		/// <param name="targetCharacters">The characters to read, as bits of DocumentCapture.OcrTargetCharacter; 0 reads any.</param>
		/// <param name="language">The language, as a value of DocumentCapture.OcrLanguage; an unknown value reads English.</param>
		/// <param name="targetArea">The area to read, in fractions of the page; <see cref="RectangleF.Empty"/> for the whole page.</param>
		public OcrFilter(int targetCharacters, int language, RectangleF targetArea)
		{
			this.whitelist = GetWhitelist(targetCharacters);
			this.language = GetLanguage(language);
			this.targetArea = targetArea;
		}

		/// <summary>
		/// The first non-empty line read in the target area, trimmed, or null.
		/// </summary>
		protected override string FindText(Bitmap image)
		{
			string png = Path.Combine(Path.GetTempPath(), "mivolix-ocr-" + Guid.NewGuid().ToString("N") + ".png");
			try {
				using (Bitmap area = FilterArea.Crop(image, this.targetArea)) {
					if (area == null) {
						return null;
					}
					area.Save(png, ImageFormat.Png);
				}
				string output = this.RunTesseract(png);
				if (output == null) {
					return null;
				}
				foreach (string line in output.Split('\n')) {
					string text = line.Trim();
					if (text.Length > 0) {
						return text;
					}
				}
				return null;
			} finally {
				try {
					File.Delete(png);
				} catch (IOException) {
				} catch (UnauthorizedAccessException) {
				}
			}
		}

		// The standard output of tesseract on the file, or null when it cannot run or fails.
		private string RunTesseract(string png)
		{
			StringBuilder arguments = new StringBuilder();
			arguments.Append("\"").Append(png).Append("\" stdout -l ").Append(this.language).Append(" --psm 6");
			if (this.whitelist != null) {
				arguments.Append(" -c \"tessedit_char_whitelist=").Append(this.whitelist).Append("\"");
			}
			ProcessStartInfo info = new ProcessStartInfo("tesseract", arguments.ToString());
			info.UseShellExecute = false;
			info.CreateNoWindow = true;
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;
			info.StandardOutputEncoding = Encoding.UTF8;
			try {
				using (Process process = Process.Start(info)) {
					// Stderr is drained so a chatty run cannot block on a full pipe.
					process.ErrorDataReceived += delegate { };
					process.BeginErrorReadLine();
					var output = process.StandardOutput.ReadToEndAsync();
					if (!process.WaitForExit(TimeoutMilliseconds)) {
						process.Kill();
						return null;
					}
					process.WaitForExit();
					if (process.ExitCode != 0) {
						return null;
					}
					return output.Result;
				}
			} catch (Win32Exception) {
				// tesseract is not installed.
				return null;
			} catch (InvalidOperationException) {
				return null;
			}
		}

		// The characters tesseract may read, or null for any.
		private static string GetWhitelist(int targetCharacters)
		{
			StringBuilder chars = new StringBuilder();
			if ((targetCharacters & SmallAlphabet) != 0) {
				chars.Append("abcdefghijklmnopqrstuvwxyz");
			}
			if ((targetCharacters & CapitalAlphabet) != 0) {
				chars.Append("ABCDEFGHIJKLMNOPQRSTUVWXYZ");
			}
			if ((targetCharacters & Numeric) != 0) {
				chars.Append("0123456789");
			}
			if ((targetCharacters & Symbol) != 0) {
				chars.Append(Symbols);
			}
			if (chars.Length == 0) {
				return null;
			}
			// The space stays allowed, so that the words read are kept apart.
			return chars.Append(' ').ToString();
		}

		// The tesseract language of a DocumentCapture.OcrLanguage value.
		private static string GetLanguage(int language)
		{
			switch (language) {
				case 0x0010: return "jpn";
				case 0x0020: return "chi_tra";
				case 0x0030: return "chi_sim";
				case 0x0040: return "kor";
				case 0x0100: return "eng";
				case 0x0200: return "fra";
				case 0x0300: return "ita";
				case 0x0400: return "deu";
				case 0x0500: return "spa";
				case 0x0600: return "por";
				case 0x0700: return "nld";
				case 0x0800: return "rus";
				case 0x0900: return "ukr";
				default: return "eng";
			}
		}
	}
}

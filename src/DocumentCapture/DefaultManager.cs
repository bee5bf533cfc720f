/*
 * Reads the text length limits for barcode and OCR naming once, on first use, from Defaults.ini
 * beside the executing assembly, and exposes them as static properties.
 */
using System;
using System.IO;
using System.Reflection;

namespace DocumentCapture
{
	/// <summary>
	/// 既定値ファイル (Defaults.ini) から読み出した既定値を管理します。
	/// </summary>
	internal class DefaultManager
	{
		private static int barcodeMaxLength = 30;
		private static int ocrMaxLength = 30;
		private static DefaultManager instance = null;

		private DefaultManager()
		{
			string fileName = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Defaults.ini");
			IniDocument document = new IniDocument();
			document.Load(fileName);
			// Clamped to 30..1024: a file value of 10 gives 30, 2000 gives 1024, and a missing key
			// gives 30.
			barcodeMaxLength = Math.Min(1024, Math.Max(30, document.GetValueAsInt("NameSettings", "BarcodeMaxLength", 30)));
			ocrMaxLength = Math.Min(1024, Math.Max(30, document.GetValueAsInt("NameSettings", "OcrMaxLength", 30)));
		}

		/// <summary>
		/// バーコードのテキストの長さの最大値を取得します。
		/// </summary>
		public static int BarcodeMaxLength {
			get {
				DefaultManager manager = Instance;
				return barcodeMaxLength;
			}
		}

		/// <summary>
		/// OCRのテキストの長さの最大値を取得します。
		/// </summary>
		public static int OcrMaxLength {
			get {
				DefaultManager manager = Instance;
				return ocrMaxLength;
			}
		}

		/// <summary>
		/// <see cref="DefaultManager"/> のインスタンスを取得します。
		/// </summary>
		public static DefaultManager Instance {
			get {
				// Construction errors are swallowed. The instance stays null, the next access
				// tries again, and the lengths keep whatever was already assigned, initially 30.
				try {
					if (instance == null) {
						instance = new DefaultManager();
					}
				} catch {
				}
				return instance;
			}
		}
	}
}

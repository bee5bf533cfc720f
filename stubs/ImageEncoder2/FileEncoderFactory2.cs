// Stand-in for the maker's encoder module (ImageEncoder2): creates the encoders and the default settings of each file type.
using System;

namespace Mivolix.Imaging.IO
{
	/// <summary>
	/// Creates the encoders of BMP, JPEG, TIFF, multi-page TIFF and PDF files, and their settings.
	/// </summary>
	public class FileEncoderFactory2 : IFileEncoderFactory2
	{
		/// <summary>
		/// Creates an encoder of the type.
		/// </summary>
		public IFileEncoder2 CreateEncoder(FileType type)
		{
			switch (type) {
				case FileType.Bmp:
				case FileType.Jpeg:
					return new BitmapFileEncoder(type);
				case FileType.Tiff:
					return new TiffFileEncoder(false);
				case FileType.MultiTiff:
					return new TiffFileEncoder(true);
				case FileType.Pdf:
					return new PdfFileEncoder();
				default:
					throw new ArgumentOutOfRangeException("type");
			}
		}

		/// <summary>
		/// Creates the settings of the type, with their defaults.
		/// </summary>
		public IFileEncoderUI CreateEncoderUI(FileType type)
		{
			var settings = new FileEncoderSettings();
			if (type == FileType.Jpeg) {
				settings.SetValue(BitmapFileEncoder.QualityKey, 85);
			}
			else if (type == FileType.Pdf) {
				settings.SetValue(PdfFileEncoder.OpenPasswordKey, string.Empty);
				settings.SetValue(PdfFileEncoder.PrivilegesPasswordKey, string.Empty);
			}
			return new FileEncoderUI(settings);
		}

		/// <summary>
		/// Holds the settings of one file type.
		/// </summary>
		private class FileEncoderUI : IFileEncoderUI
		{
			private readonly FileEncoderSettings settings;

			public FileEncoderUI(FileEncoderSettings settings)
			{
				this.settings = settings;
			}

			public FileEncoderSettings Settings
			{
				get { return this.settings; }
			}
		}
	}
}

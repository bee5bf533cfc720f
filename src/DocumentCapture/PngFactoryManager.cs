using System;
using System.Drawing;
using System.Drawing.Imaging;
using Mivolix.Imaging.IO;

namespace DocumentCapture
{
	/// <summary>
	/// Class manager of PngImageFactory.
	/// </summary>
	public class PngFactoryManager
	{
		private static readonly PngFactoryManager instance;
		
		/// <summary>
		/// The static constructor builds the single instance once per application domain, so every
		/// caller shares one Factory.
		/// </summary>
		static PngFactoryManager()
		{
			instance = new PngFactoryManager();
		}
		
		private PngFactoryManager()
		{
			// Until a caller assigns another factory, writers come from the nested default that
			// builds a whole Bitmap in memory.
			this.Factory = new BitmapWriterFactory();
		}
		
		/// <summary>
		/// Gets or Sets a instance of the IImageWriterFactory.
		/// </summary>
		/// <value> Instance of the IImageWriterFactory.</value>
		public IImageWriterFactory Factory { get; set; }
		
		/// <summary>
		/// Gets a instance of the PngFactoryManager.
		/// </summary>
		/// <value> Instance of the PngFactoryManager.</value>
		public static PngFactoryManager Instance {
			get {
				return instance;
			}
		}
		
		/// <summary>
		/// Default factory: each writer keeps the whole image in memory and only writes the PNG
		/// file when it is disposed.
		/// </summary>
		class BitmapWriterFactory : IImageWriterFactory
		{
			#region IImageWriterFactory implementation

			public IImageWriter CreateFileWriter(string file, int width, int height, PixelFormat format, int horizontalDpi, int verticalDpi, Color[] palette)
			{
				return new BitmapWriter(file, width, height, format, horizontalDpi, verticalDpi, palette);
			}

			#endregion
		
			/// <summary>
			/// Writes one row per WriteLine call from the top down, then saves as PNG on Dispose.
			/// </summary>
			class BitmapWriter : IImageWriter
			{
				private Bitmap bmp;

				private readonly ImageFormat format;
				private int lineIndex;
				private readonly string fileName;
				
				public BitmapWriter(string file, int width, int height, PixelFormat pixelFormat, int horizontalDpi, int verticalDpi, Color[] palette)
				{
					this.fileName = file;
					this.bmp = new Bitmap(width, height, pixelFormat);
					this.bmp.SetResolution(horizontalDpi, verticalDpi);					
					// Only indexed formats carry a palette; at most min(palette entries, supplied
					// colours) are copied, so a 2-entry 1bpp palette takes only the first two
					// colours. The palette is read as a copy and must be assigned back for the
					// change to take effect.
					if (this.bmp.PixelFormat == PixelFormat.Format1bppIndexed || this.bmp.PixelFormat == PixelFormat.Format8bppIndexed) {
						ColorPalette colorPalette = this.bmp.Palette;
						for(int i = 0; i < Math.Min(colorPalette.Entries.Length, palette.Length); i++) {
							colorPalette.Entries[i] = palette[i];
						}
						this.bmp.Palette = colorPalette;
					}
					
					this.format = System.Drawing.Imaging.ImageFormat.Png;
					lineIndex = 0;
				}

				#region IImageWriter 実装

				public int Dpi {
					get {
						return (int)this.bmp.HorizontalResolution;
					}
				}
	
				public int Height {
					get {
						return this.bmp.Height;	
					}
				}
	
				public PixelFormat PixelFormat {
					get {
						return this.bmp.PixelFormat;
					}
				}			
	
				/// <summary>
				/// Bitmapではメモリ上にあるので不要
				/// </summary>
				public int Stride { get; set; }

				public int Width {
					get {
						return this.bmp.Width;		
					}
				}
				
				/// <summary>
				/// <see cref="IImageWriter.WriteLine"/>
				/// </summary>
				public bool WriteLine(byte[] buffer)
				{
					// Rows past Height are refused with false, so a caller can tell the image is
					// full.
					if (lineIndex >= 0 && lineIndex < this.Height) {
						BitmapData data = null ;
						bool written = false;
						try {
							// Locking a one-row rectangle gives a Scan0 pointing at that row only,
							// and the whole locked stride is copied, so buffer must hold at least
							// Stride bytes.
							data = this.bmp.LockBits(new Rectangle(0, lineIndex, this.Width, 1), System.Drawing.Imaging.ImageLockMode.ReadWrite, this.bmp.PixelFormat);
							System.Runtime.InteropServices.Marshal.Copy(buffer, 0, data.Scan0, data.Stride);
							written = true;
						} catch {
						}
						
						// Unlock only when the lock succeeded; a failed lock or copy moves on to
						// the next row and returns false.
						if (data != null ) {
							this.bmp.UnlockBits(data);
						}	
						lineIndex++;
						return written;
					}
					
					return false;
				}
				#endregion
				
				
				#region IDisposable 実装
				
				public void Dispose()
				{
					// Saving happens here, so a writer that is never disposed leaves no file; a
					// save error is passed on, and the bitmap is released either way.
					try {
						this.bmp.Save(this.fileName , format);
					} finally {
						this.bmp.Dispose();
						this.bmp = null;
					}
				}
				#endregion
			}
		}
	}
}

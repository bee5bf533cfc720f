using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using DocumentCapture;
using Mivolix.Imaging.IO;

namespace DocumentCaptureCore
{
	/// <summary>
	/// The scanned pages of a job, one image file a page, with the properties that the job attaches
	/// to each page. Disposing it deletes the page files.
	/// </summary>
	public sealed class InnerImageDB : IImageDatabase, IDisposable
	{
		private readonly List<string> files;
		private readonly Dictionary<string, object>[] properties;
		private Bitmap currentBitmap;

		/// <summary>
		/// Initializes the database with the page files in page order.
		/// </summary>
		/// <param name="files">image files of the pages</param>
		public InnerImageDB(List<string> files)
		{
			this.files = files;
			this.properties = new Dictionary<string, object>[files.Count];
			this.ClearAllImageProperties();
		}

		/// <summary>
		/// Gets the number of pages.
		/// </summary>
		public int ItemCount
		{
			get { return this.files.Count; }
		}

		/// <summary>
		/// Sets the property of the page.
		/// </summary>
		public void SetImageProperty(int index, string keyword, object value)
		{
			this.properties[index][keyword] = value;
		}

		/// <summary>
		/// Gets the property of the page, or null.
		/// </summary>
		public object GetImageProperty(int index, string keyword)
		{
			object value;
			return this.properties[index].TryGetValue(keyword, out value) ? value : null;
		}

		/// <summary>
		/// Removes the properties of every page.
		/// </summary>
		public void ClearAllImageProperties()
		{
			for (int i = 0; i < this.properties.Length; i++) {
				this.properties[i] = new Dictionary<string, object>();
			}
		}

		/// <summary>
		/// Gets the page. The database owns the bitmap: it stays valid until the next page is asked
		/// for or the database is disposed.
		/// </summary>
		public Bitmap GetBitmap(int imageIndex)
		{
			if (this.currentBitmap != null) {
				this.currentBitmap.Dispose();
			}
			this.currentBitmap = this.LoadPage(imageIndex);
			return this.currentBitmap;
		}

		/// <summary>
		/// Gets the page, as GetBitmap does.
		/// </summary>
		public Image GetImage(int imageIndex)
		{
			return this.GetBitmap(imageIndex);
		}

		/// <summary>
		/// Creates a reader of the page whose GetProperty gives the page's properties.
		/// </summary>
		public IImageReader GetImageReader(int imageIndex)
		{
			return new PageReader(this, imageIndex);
		}

		/// <summary>
		/// Creates a reader of the page, as GetImageReader does.
		/// </summary>
		public IImageReader CreateImageReader(int imageIndex)
		{
			return this.GetImageReader(imageIndex);
		}

		/// <summary>
		/// Gets the size of the page in pixels.
		/// </summary>
		public Size GetImageSize(int imageIndex)
		{
			using (Bitmap page = this.LoadPage(imageIndex)) {
				return page.Size;
			}
		}

		/// <summary>
		/// Gets the horizontal resolution of the page.
		/// </summary>
		public float GetResolutionX(int imageIndex)
		{
			using (Bitmap page = this.LoadPage(imageIndex)) {
				return page.HorizontalResolution;
			}
		}

		/// <summary>
		/// Gets the vertical resolution of the page.
		/// </summary>
		public float GetResolutionY(int imageIndex)
		{
			using (Bitmap page = this.LoadPage(imageIndex)) {
				return page.VerticalResolution;
			}
		}

		private Bitmap LoadPage(int imageIndex)
		{
			return new Bitmap(this.files[imageIndex]);
		}

		/// <summary>
		/// Releases the current page and deletes the page files.
		/// </summary>
		public void Dispose()
		{
			if (this.currentBitmap != null) {
				this.currentBitmap.Dispose();
				this.currentBitmap = null;
			}
			foreach (string file in this.files) {
				try {
					File.Delete(file);
				} catch (IOException) {
				}
			}
		}

		/// <summary>
		/// Reads the lines of a page; the page is loaded at SeekToBegin and released after its last line.
		/// </summary>
		private sealed class PageReader : IImageReader
		{
			private readonly InnerImageDB database;
			private readonly int index;
			private Bitmap bitmap;
			private BitmapData data;
			private int line;

			public PageReader(InnerImageDB database, int index)
			{
				this.database = database;
				this.index = index;
				using (Bitmap page = database.LoadPage(index)) {
					this.Width = page.Width;
					this.Height = page.Height;
					this.PixelFormat = page.PixelFormat;
					this.HorizontalResolution = (int) Math.Round(page.HorizontalResolution);
					this.VerticalResolution = (int) Math.Round(page.VerticalResolution);
					if ((page.PixelFormat & PixelFormat.Indexed) != 0) {
						this.Palette = page.Palette.Entries;
					}
				}
			}

			public int Width { get; private set; }

			public int Height { get; private set; }

			public PixelFormat PixelFormat { get; private set; }

			public int HorizontalResolution { get; private set; }

			public int VerticalResolution { get; private set; }

			public Color[] Palette { get; private set; }

			public void SeekToBegin()
			{
				this.Release();
				this.bitmap = this.database.LoadPage(this.index);
				this.data = this.bitmap.LockBits(new Rectangle(0, 0, this.Width, this.Height), ImageLockMode.ReadOnly, this.PixelFormat);
				this.line = 0;
			}

			public void ReadLine(byte[] buffer)
			{
				IntPtr row = new IntPtr(this.data.Scan0.ToInt64() + (long) this.line * this.data.Stride);
				Marshal.Copy(row, buffer, 0, Math.Min(buffer.Length, Math.Abs(this.data.Stride)));
				this.line++;
				if (this.line >= this.Height) {
					this.Release();
				}
			}

			public object GetProperty(string key)
			{
				return this.database.GetImageProperty(this.index, key);
			}

			private void Release()
			{
				if (this.bitmap != null) {
					this.bitmap.UnlockBits(this.data);
					this.bitmap.Dispose();
					this.bitmap = null;
					this.data = null;
				}
			}
		}
	}
}

// Stand-in for the maker's image I/O library (Mivolix.Imaging.IO): the interfaces that the core
// and the encoder module share, with only the members that they call.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;

namespace Mivolix.Imaging.IO
{
	/// <summary>
	/// File types the encoder module writes.
	/// </summary>
	public enum FileType
	{
		Bmp,
		Jpeg,
		Tiff,
		MultiTiff,
		Pdf,
	}

	/// <summary>
	/// Reads an image line by line, with the properties attached to it.
	/// </summary>
	public interface IImageReader
	{
		/// <summary>
		/// Width in pixels.
		/// </summary>
		int Width { get; }

		/// <summary>
		/// Height in pixels.
		/// </summary>
		int Height { get; }

		/// <summary>
		/// Layout of the bytes of a line.
		/// </summary>
		PixelFormat PixelFormat { get; }

		/// <summary>
		/// Horizontal resolution in dpi.
		/// </summary>
		int HorizontalResolution { get; }

		/// <summary>
		/// Vertical resolution in dpi.
		/// </summary>
		int VerticalResolution { get; }

		/// <summary>
		/// Colours of an indexed image, or null.
		/// </summary>
		Color[] Palette { get; }

		/// <summary>
		/// Goes back to the first line.
		/// </summary>
		void SeekToBegin();

		/// <summary>
		/// Copies the next line, in the layout of PixelFormat, into the buffer.
		/// </summary>
		void ReadLine(byte[] buffer);

		/// <summary>
		/// Returns the named property of the image, or null.
		/// </summary>
		object GetProperty(string key);
	}

	/// <summary>
	/// Writes an image line by line; the file is complete when the writer is disposed.
	/// </summary>
	public interface IImageWriter : IDisposable
	{
		/// <summary>
		/// Writes the next line; false when the image is full.
		/// </summary>
		bool WriteLine(byte[] buffer);
	}

	/// <summary>
	/// An image file that a reader factory opens.
	/// </summary>
	public interface IImageFile
	{
	}

	/// <summary>
	/// Gives the name, without extension, of the file that holds a page.
	/// </summary>
	public interface IFileNameGenerator
	{
		/// <summary>
		/// Name of the file for the page of the encoder; empty when the page is not to be saved.
		/// </summary>
		string CreateFileName(int pageIndex);
	}

	/// <summary>
	/// Collects the names of the files written.
	/// </summary>
	public interface IFileNameStore
	{
		/// <summary>
		/// Adds the full name of a written file.
		/// </summary>
		void AddFileName(string fileName);
	}

	/// <summary>
	/// Writes the added images to files of one type.
	/// </summary>
	public interface IFileEncoder2
	{
		/// <summary>
		/// Reports the share of the images written, in percent.
		/// </summary>
		event ProgressChangedEventHandler ProgressChanged;

		/// <summary>
		/// Adds an image to write.
		/// </summary>
		void AddImage(IImageReader reader);

		/// <summary>
		/// Writes the added images to the files that nameSource names and reports them to nameStore.
		/// </summary>
		void Save(IFileNameGenerator nameSource, IFileNameStore nameStore);

		/// <summary>
		/// Sets a property of the encoder, such as "FormatSettings".
		/// </summary>
		void SetEncoderProperty(string key, object value);
	}

	/// <summary>
	/// The settings of a file type, in the order the encoder gives them.
	/// </summary>
	public class FileEncoderSettings
	{
		private readonly List<string> keys = new List<string>();
		private readonly Dictionary<string, object> values = new Dictionary<string, object>();

		/// <summary>
		/// Number of settings.
		/// </summary>
		public int Count
		{
			get { return this.keys.Count; }
		}

		/// <summary>
		/// Key of the setting at the index.
		/// </summary>
		public string GetKey(int index)
		{
			return this.keys[index];
		}

		/// <summary>
		/// Value of the setting, or null for an unknown key.
		/// </summary>
		public object GetValue(string key)
		{
			object value;
			return this.values.TryGetValue(key, out value) ? value : null;
		}

		/// <summary>
		/// Sets the value of the setting, adding the key when it is new.
		/// </summary>
		public void SetValue(string key, object value)
		{
			if (!this.values.ContainsKey(key)) {
				this.keys.Add(key);
			}
			this.values[key] = value;
		}
	}

	/// <summary>
	/// The settings of a file type that a user edits.
	/// </summary>
	public interface IFileEncoderUI
	{
		/// <summary>
		/// The settings and their current values.
		/// </summary>
		FileEncoderSettings Settings { get; }
	}

	/// <summary>
	/// Creates encoders; the module ImageEncoder2.dll names its class Mivolix.Imaging.IO.FileEncoderFactory2.
	/// </summary>
	public interface IFileEncoderFactory2
	{
		/// <summary>
		/// Creates an encoder of the type.
		/// </summary>
		IFileEncoder2 CreateEncoder(FileType type);

		/// <summary>
		/// Creates the settings of the type, with their defaults.
		/// </summary>
		IFileEncoderUI CreateEncoderUI(FileType type);
	}
}

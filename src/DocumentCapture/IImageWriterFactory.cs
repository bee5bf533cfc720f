using System.Drawing;
using System.Drawing.Imaging;

using Mivolix.Imaging.IO;

namespace DocumentCapture
{
	/// <summary>

	/// Represents an object that can create an IImageWriter that can write to an image in an external file.

	/// </summary>

	public interface IImageWriterFactory
	{
		/// <summary>

		/// Creates an IImageWriter that can write to an image in the external file specified by the file parameter.

		/// </summary>

		/// <param name="file"> Full path of the file.</param>

		/// <param name="width"> Width of the image.</param>

		/// <param name="height"> Height of the image.</param>

		/// <param name="format"> Select the bits per pixel and pixel format of the image.</param>

		/// <param name="horizontalDpi"> Horizontal resolution in the image.</param>

		/// <param name="verticalDpi"> Vertical resolution in the image.</param>

		/// <param name="palette"> Logical color table associated with the image. This color table is an array of color structures.
		///                the color structures that represent actual Colors. If the image does not have a pallette,you can use null reference.</param>

		/// <returns> An IImageWriter that can write to the external file specified by the file parameter.</returns>
		
		IImageWriter CreateFileWriter(string file, int width, int height, PixelFormat format, int horizontalDpi, int verticalDpi, Color[] palette);
	}
}

using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace DocumentCapture
{
	/// <summary>

	/// Interface to image database.

	/// </summary>

	public interface IDbImage : System.IDisposable
	{
		/// <summary>
		/// Gets the number of frames of the image in the current image database.
		/// </summary>
		int FrameCount { get; }

		/// <summary>

		/// Activates the specified frame.

		/// </summary>

		/// <param name="index"> index of frame</param>

		int SelectActiveFrame(int index);

		/// <summary>
		/// Gets the size of the image.
		/// </summary>
		Size Size { get; }

		/// <summary>
		/// Gets the horizontal resolution of the image.
		/// </summary>
		float HorizontalResolution { get; }

		/// <summary>
		/// Gets the vertical resolution of the image.
		/// </summary>
		float VerticalResolution { get; }

		/// <summary>
		/// Gets pixel format of the image.
		/// </summary>
		
		PixelFormat PixelFormat { get; }

		/// <summary>

		/// Gets the current source image object.

		/// </summary>
		Image Image { get; }

	}
}

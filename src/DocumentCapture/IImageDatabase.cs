using System.Drawing;
using Mivolix.Imaging.IO;

namespace DocumentCapture
{
	/// <summary>

	/// Provides image and related infomation management.

	/// </summary>

	public interface IImageDatabase
	{
		/// <summary>
		/// Sets the property setting of the indicated image.
		/// </summary>
		/// <param name="index">index of image</param>
		/// <param name="keyword">keyword</param>
		/// <param name="value">property value</param>
		void SetImageProperty(int index, string keyword, object value);
		/// <summary>
		/// Gets the property setting of the indicated image.
		/// </summary>
		/// <param name="index">index of image</param>
		/// <param name="keyword">keyword</param>
		/// <returns>value of the property</returns>
		object GetImageProperty(int index, string keyword);
		/// <summary>
		/// Reset the property to the initial state.
		/// </summary>
		void ClearAllImageProperties();

		/// <summary>
		/// Gets the amount of the image in the current image database.
		/// </summary>
		/// <remarks>
		/// When the frame unit becomes the management frame unit,
		/// the frame unit serves as the Page unit.
		/// </remarks>
		int ItemCount { get; }

		/// <summary>
		/// Gets the indicated image . 
		/// </summary>
		/// <param name="imageIndex">index of image</param>
		Image GetImage(int imageIndex);

		/// <summary>
		/// Creates a new Mivolix.Imaging.IO.IImageReader that can read the indicated image.
		/// </summary>
		/// <param name="imageIndex">index of image</param>
		/// <returns>new Mivolix.Imaging.IO.IImageReader instance</returns>
		IImageReader CreateImageReader(int imageIndex);

		/// <summary>
		/// Gets the size of the indicated image in current image database.
		/// </summary>
		/// <param name="imageIndex">index of image </param>
		/// <returns>image size</returns>
		Size GetImageSize(int imageIndex);

		/// <summary>
		/// Gets the horizontal resolution of the indicated image in current image database.
		/// </summary>
		/// <param name="imageIndex">index of image</param>
		/// <returns>horizontal resolution</returns>
		float GetResolutionX(int imageIndex);
		
		/// <summary>
		/// Gets the vertical resolution of the indicated image in current image database.
		/// </summary>
		/// <param name="imageIndex">index of image</param>
		/// <returns>vertical resolution</returns>
		float GetResolutionY(int imageIndex);
	}
}

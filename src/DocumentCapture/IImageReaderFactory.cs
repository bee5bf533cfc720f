using Mivolix.Imaging.IO;

namespace DocumentCapture
{
	/// <summary>
	/// Specifies the interface to a class that is able to create an Mivolix.Imaging.IO.IImageReader
	/// that can read images from a specific file format.
	/// </summary>
	public interface IImageReaderFactory
	{
		/// <summary>
		/// Returns a reader for the supplied image file.
		/// </summary>
		IImageReader Create(IImageFile file);
	}
}

// Stand-in for the maker's image filter library (Mivolix.Imaging.Filter): the interfaces the core
// calls; the filters themselves stand beside this file.
using System.Drawing;

namespace Mivolix.Imaging.Filter
{
	/// <summary>
	/// What a filter found on the last image it processed.
	/// </summary>
	public interface IImageProperty
	{
		/// <summary>
		/// The named datum, such as "Text", or null.
		/// </summary>
		object GetData(string key);
	}

	/// <summary>
	/// Looks at an image and reports what it found.
	/// </summary>
	public interface IImageFilter
	{
		/// <summary>
		/// Processes the image.
		/// </summary>
		void ProcessImage(Bitmap image);

		/// <summary>
		/// The property found at the index on the last image, or null when nothing was found.
		/// </summary>
		IImageProperty GetProperty(int index);
	}
}

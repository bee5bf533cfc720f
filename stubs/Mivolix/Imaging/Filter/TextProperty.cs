// Stand-in for the maker's image filter library (Mivolix.Imaging.Filter): the property a filter reports,
// holding the text it found; the base class of the filters that report one.
using System;
using System.Drawing;

namespace Mivolix.Imaging.Filter
{
	/// <summary>
	/// What a filter found on an image: its text under the key "Text".
	/// </summary>
	public class TextProperty : IImageProperty
	{
		private readonly string text;

		/// <summary>
		/// Initializes a new instance of the <see cref="TextProperty"/> class with the text found.
		/// </summary>
		public TextProperty(string text)
		{
			this.text = text;
		}

		/// <summary>
		/// The text for the key "Text"; null for any other key.
		/// </summary>
		public object GetData(string key)
		{
			if (key == "Text") {
				return this.text;
			}
			return null;
		}
	}

	/// <summary>
	/// A filter that finds at most one text on each image and reports it as property 0.
	/// </summary>
	public abstract class TextFilter : IImageFilter
	{
		private TextProperty found;

		/// <summary>
		/// Processes the image, replacing what was found on the previous one.
		/// </summary>
		public void ProcessImage(Bitmap image)
		{
			if (image == null) {
				throw new ArgumentNullException("image");
			}
			this.found = null;
			string text = this.FindText(image);
			if (text != null) {
				this.found = new TextProperty(text);
			}
		}

		/// <summary>
		/// The property found on the last image at index 0, or null when nothing was found.
		/// </summary>
		public IImageProperty GetProperty(int index)
		{
			if (index != 0) {
				return null;
			}
			return this.found;
		}

		/// <summary>
		/// The text found on the image, or null when nothing was found.
		/// </summary>
		protected abstract string FindText(Bitmap image);
	}
}

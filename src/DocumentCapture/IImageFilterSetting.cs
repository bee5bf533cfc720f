using System;
using Mivolix.Imaging.Filter;

namespace DocumentCapture
{
	/// <summary>

	/// Interface for an image filter setting.

	/// </summary>

	public interface IImageFilterSetting : ICloneable
	{
		/// <summary>
		/// Creates a filter.
		/// </summary>
		/// <returns>Image filter instance.</returns>
		IImageFilter CreateFilter();

		/// <summary>
		/// Get the unique ID for this setting.
		/// </summary>
		Guid TypeId { get; }

		/// <summary>
		/// Save the filter setting.
		/// </summary>
		/// <param name="fileName">the full path of the ini file.</param>
		/// <param name="sectionName">the section name to save.</param>
		void Save(string fileName, string sectionName);
		/// <summary>
		/// Load the filter setting.
		/// </summary>
		/// <param name="fileName">the full path of the ini file.</param>
		/// <param name="sectionName">the section name to load.</param>
		void Load(string fileName, string sectionName);
	}
}

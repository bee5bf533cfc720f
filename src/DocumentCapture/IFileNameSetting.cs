using System;

namespace DocumentCapture
{
	/// <summary>
	/// Specifies the interface to the general information of the file name setting.
	/// </summary>
	public interface IFileNameSetting : ICloneable
	{
		/// <summary>
		/// Save the file name setting.
		/// </summary>
		/// <param name="fileName">the full path of the ini file.</param>
		void Save(string fileName);
		/// <summary>
		/// Save the file name setting.
		/// </summary>
		/// <param name="fileName">the full path of the ini file.</param>
		/// <param name="sectionName">the section name to save.</param>
		void Save(string fileName, string sectionName);
		/// <summary>
		/// Load the file name setting.
		/// </summary>
		/// <param name="fileName">the full path of the ini file.</param>
		/// <param name="sectionName">the section name to load.</param>
		void Load(string fileName, string sectionName);
	}
}

using System;

namespace DocumentCapture
{

	/// <summary>

	/// Models an Item (leaf or folder) in the business rule that computes the file name.

	/// <para>It declares the services required for it to participate in a Command pattern.</para>

	/// </summary>

	public interface INamingSchemeItem : ICloneable
	{
		/// <summary>

		/// Gets a value indicating whether the INamingSchemeItem is a folder.

		/// </summary>

		bool IsDirectory { get; }

		/// <summary>
		/// Gets the unique identifier for this type. 
		/// </summary>
		Guid TypeId { get; }

		/// <summary>
		/// Saves the business rule to the supplied INI document.
		/// </summary>
		/// <param name="document">INI data structure</param>
		/// <param name="sectionName">Section of the INI data structure where the rule is to be saved.</param>
		void Save(IniDocument document, string sectionName);

		/// <summary>
		/// Loads the business rule from the supplied INI document.
		/// </summary>
		/// <param name="document">INI data structure</param>
		/// <param name="sectionName">Section of the INI data structure from where the rule is to be read.</param>
		void Load(IniDocument document, string sectionName);
	}
}

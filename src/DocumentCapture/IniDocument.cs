using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace DocumentCapture
{
	/// <summary>
	/// Holds the text of a Windows INI file: "[Section]" lines, "key=value" lines and ";" comments.
	/// Section and key names are compared without case; their order is kept.
	/// </summary>
	public class IniDocument
	{
		private readonly List<Section> sections = new List<Section>();

		private class Section
		{
			public string Name;
			public readonly List<string> Keys = new List<string>();
			public readonly Dictionary<string, string> Values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Reads the file; a file that does not exist leaves the document empty.
		/// </summary>
		/// <param name="fileName">INI file</param>
		public void Load(string fileName)
		{
			this.sections.Clear();
			if (!File.Exists(fileName)) {
				return;
			}
			using (StreamReader reader = new StreamReader(fileName, Encoding.UTF8, true)) {
				this.Parse(reader);
			}
		}

		/// <summary>
		/// Writes the document to the file, as ToString gives it.
		/// </summary>
		/// <param name="fileName">INI file</param>
		public void Save(string fileName)
		{
			File.WriteAllText(fileName, this.ToString(), Encoding.UTF8);
		}

		/// <summary>
		/// Replaces the document with the INI text.
		/// </summary>
		/// <param name="text">INI text</param>
		public void CreateFromString(string text)
		{
			this.sections.Clear();
			using (StringReader reader = new StringReader(text ?? string.Empty)) {
				this.Parse(reader);
			}
		}

		private void Parse(TextReader reader)
		{
			Section current = null;
			string line;
			while ((line = reader.ReadLine()) != null) {
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith(";", StringComparison.Ordinal)) {
					continue;
				}
				if (line.StartsWith("[", StringComparison.Ordinal) && line.EndsWith("]", StringComparison.Ordinal)) {
					current = this.GetSection(line.Substring(1, line.Length - 2).Trim(), true);
					continue;
				}
				int separator = line.IndexOf('=');
				if (current != null && separator > 0) {
					SetValue(current, line.Substring(0, separator).Trim(), line.Substring(separator + 1).Trim());
				}
			}
		}

		/// <summary>
		/// Returns the INI text of the document.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			foreach (Section section in this.sections) {
				sb.Append('[').Append(section.Name).Append(']').Append("\r\n");
				foreach (string key in section.Keys) {
					sb.Append(key).Append('=').Append(section.Values[key]).Append("\r\n");
				}
				sb.Append("\r\n");
			}
			return sb.ToString();
		}

		private Section GetSection(string sectionName, bool create)
		{
			foreach (Section section in this.sections) {
				if (string.Equals(section.Name, sectionName, StringComparison.OrdinalIgnoreCase)) {
					return section;
				}
			}
			if (!create) {
				return null;
			}
			Section newSection = new Section() { Name = sectionName };
			this.sections.Add(newSection);
			return newSection;
		}

		private static void SetValue(Section section, string key, string value)
		{
			if (!section.Values.ContainsKey(key)) {
				section.Keys.Add(key);
			}
			section.Values[key] = value;
		}

		/// <summary>
		/// Gets whether the document has the section.
		/// </summary>
		public bool HasSection(string sectionName)
		{
			return this.GetSection(sectionName, false) != null;
		}

		/// <summary>
		/// Removes the section and its keys.
		/// </summary>
		public void DeleteSection(string sectionName)
		{
			Section section = this.GetSection(sectionName, false);
			if (section != null) {
				this.sections.Remove(section);
			}
		}

		/// <summary>
		/// Gets the keys of the section in their order; none when the section is missing.
		/// </summary>
		public string[] GetSectionKeys(string sectionName)
		{
			Section section = this.GetSection(sectionName, false);
			return section == null ? new string[0] : section.Keys.ToArray();
		}

		/// <summary>
		/// Gets the value, or defaultValue when the key is missing.
		/// </summary>
		public string GetValueAsString(string sectionName, string key, string defaultValue)
		{
			Section section = this.GetSection(sectionName, false);
			string value;
			if (section != null && section.Values.TryGetValue(key, out value)) {
				return value;
			}
			return defaultValue;
		}

		/// <summary>
		/// Gets the value as an integer, or defaultValue when it is missing or not a number.
		/// </summary>
		public int GetValueAsInt(string sectionName, string key, int defaultValue)
		{
			int value;
			return int.TryParse(this.GetValueAsString(sectionName, key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
		}

		/// <summary>
		/// Gets the value as an unsigned integer, or defaultValue when it is missing or not a number.
		/// </summary>
		public uint GetValueAsUint(string sectionName, string key, uint defaultValue)
		{
			uint value;
			return uint.TryParse(this.GetValueAsString(sectionName, key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
		}

		/// <summary>
		/// Gets the value as a number, or defaultValue when it is missing or not a number.
		/// </summary>
		public double GetValueAsDouble(string sectionName, string key, double defaultValue)
		{
			double value;
			return double.TryParse(this.GetValueAsString(sectionName, key, null), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
		}

		/// <summary>
		/// Sets the value, adding the section and the key when they are new.
		/// </summary>
		public void SetValueAsString(string sectionName, string key, string value)
		{
			SetValue(this.GetSection(sectionName, true), key, value ?? string.Empty);
		}

		/// <summary>
		/// Sets the integer value.
		/// </summary>
		public void SetValueAsInt(string sectionName, string key, int value)
		{
			this.SetValueAsString(sectionName, key, value.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Sets the number value.
		/// </summary>
		public void SetValueAsDouble(string sectionName, string key, double value)
		{
			this.SetValueAsString(sectionName, key, value.ToString("R", CultureInfo.InvariantCulture));
		}
	}
}

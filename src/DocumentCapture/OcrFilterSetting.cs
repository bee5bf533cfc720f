using System;
using System.Drawing;
using Mivolix.Imaging.Filter;

namespace DocumentCapture
{
	/// <summary>
	/// Reads text on a page by OCR, as a job separator or as text for a file name.
	/// </summary>
	public class OcrFilterSetting : IImageFilterSetting
	{
		private readonly Guid typeId = new Guid("022BF5DA-08E9-48C5-AD4C-FEA89856C65E");

		/// <summary>
		/// Initializes a new instance of the <see cref="OcrFilterSetting"/> class.
		/// </summary>
		public OcrFilterSetting()
		{
			this.OcrSettings = new OcrSetting();
		}

		/// <summary>
		/// Gets or sets the OCR settings.
		/// </summary>
		public OcrSetting OcrSettings { get; set; }

		/// <summary>
		/// Gets the unique identifier of this type.
		/// </summary>
		public Guid TypeId {
			get {
				return typeId;
			}
		}

		/// <summary>
		/// Creates a filter that reads the target characters in the language of the setting, in its
		/// target area or on the whole page when DetectAllArea is set.
		/// </summary>
		public IImageFilter CreateFilter()
		{
			RectangleF area = this.OcrSettings.DetectAllArea ? RectangleF.Empty : this.OcrSettings.TargetArea;
			return new OcrFilter((int) this.OcrSettings.TargetCharacter, (int) this.OcrSettings.Language, area);
		}

		/// <summary>
		/// Saves the OCR settings to the section.
		/// </summary>
		public void Save(string fileName, string sectionName)
		{
			IniDocument document = new IniDocument();
			document.Load(fileName);
			this.OcrSettings.Save(document, sectionName);
			document.Save(fileName);
		}

		/// <summary>
		/// Loads the OCR settings from the section.
		/// </summary>
		public void Load(string fileName, string sectionName)
		{
			IniDocument document = new IniDocument();
			document.Load(fileName);
			this.OcrSettings.Load(document, sectionName);
		}

		/// <summary>
		/// Creates a copy of this setting.
		/// </summary>
		public object Clone()
		{
			return new OcrFilterSetting() { OcrSettings = (OcrSetting) this.OcrSettings.Clone() };
		}
	}
}

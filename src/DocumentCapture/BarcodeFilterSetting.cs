using System;
using System.Drawing;
using Mivolix.Imaging.Filter;

namespace DocumentCapture
{
	/// <summary>
	/// Finds a barcode on a page, as a job separator or as text for a file name.
	/// </summary>
	public class BarcodeFilterSetting : IImageFilterSetting
	{
		private readonly Guid typeId = new Guid("E35CD59E-4924-4174-99E6-14293884F389");

		/// <summary>
		/// Initializes a new instance of the <see cref="BarcodeFilterSetting"/> class.
		/// </summary>
		public BarcodeFilterSetting()
		{
			this.BarcodeSettings = new BarcodeSetting();
		}

		/// <summary>
		/// Gets or sets the barcode settings.
		/// </summary>
		public BarcodeSetting BarcodeSettings { get; set; }

		/// <summary>
		/// Gets the unique identifier of this type.
		/// </summary>
		public Guid TypeId {
			get {
				return typeId;
			}
		}

		/// <summary>
		/// Creates a filter that reads the barcode types of the setting in its target area, or on
		/// the whole page when DetectAllArea is set.
		/// </summary>
		public IImageFilter CreateFilter()
		{
			RectangleF area = this.BarcodeSettings.DetectAllArea ? RectangleF.Empty : this.BarcodeSettings.TargetArea;
			return new BarcodeFilter((int) this.BarcodeSettings.TargetType, area);
		}

		/// <summary>
		/// Saves the barcode settings to the section.
		/// </summary>
		public void Save(string fileName, string sectionName)
		{
			IniDocument document = new IniDocument();
			document.Load(fileName);
			this.BarcodeSettings.Save(document, sectionName);
			document.Save(fileName);
		}

		/// <summary>
		/// Loads the barcode settings from the section.
		/// </summary>
		public void Load(string fileName, string sectionName)
		{
			IniDocument document = new IniDocument();
			document.Load(fileName);
			this.BarcodeSettings.Load(document, sectionName);
		}

		/// <summary>
		/// Creates a copy of this setting.
		/// </summary>
		public object Clone()
		{
			return new BarcodeFilterSetting() { BarcodeSettings = (BarcodeSetting) this.BarcodeSettings.Clone() };
		}
	}
}

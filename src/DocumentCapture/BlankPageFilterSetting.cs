using System;
using Mivolix.Imaging.Filter;

namespace DocumentCapture
{
	/// <summary>
	/// Finds blank pages, as job separators or as pages to drop.
	/// </summary>
	public class BlankPageFilterSetting : IImageFilterSetting
	{
		private readonly Guid typeId = new Guid("3284E293-D5AF-4ABD-93E4-F211AA6D4029");

		/// <summary>
		/// Initializes a new instance of the <see cref="BlankPageFilterSetting"/> class.
		/// </summary>
		public BlankPageFilterSetting()
		{
			this.DetectionLevel = BlankPageDetectionLevel.Low;
		}

		/// <summary>
		/// How much a page may hold and still count as blank.
		/// </summary>
		public BlankPageDetectionLevel DetectionLevel { get; set; }

		/// <summary>
		/// Gets the unique identifier of this type.
		/// </summary>
		public Guid TypeId {
			get {
				return typeId;
			}
		}

		/// <summary>
		/// Creates a filter that finds blank pages at the detection level.
		/// </summary>
		public IImageFilter CreateFilter()
		{
			return new BlankPageFilter((int) this.DetectionLevel);
		}

		/// <summary>
		/// Saves the detection level to the section.
		/// </summary>
		public void Save(string fileName, string sectionName)
		{
			IniDocument document = new IniDocument();
			document.Load(fileName);
			document.SetValueAsInt(sectionName, "DetectionLevel", (int) this.DetectionLevel);
			document.Save(fileName);
		}

		/// <summary>
		/// Loads the detection level from the section; a missing key gives Low.
		/// </summary>
		public void Load(string fileName, string sectionName)
		{
			IniDocument document = new IniDocument();
			document.Load(fileName);
			this.DetectionLevel = (BlankPageDetectionLevel) document.GetValueAsInt(sectionName, "DetectionLevel", (int) BlankPageDetectionLevel.Low);
		}

		/// <summary>
		/// Creates a copy of this setting.
		/// </summary>
		public object Clone()
		{
			return new BlankPageFilterSetting() { DetectionLevel = this.DetectionLevel };
		}
	}
}

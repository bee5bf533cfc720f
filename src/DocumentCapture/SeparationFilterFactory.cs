using System;

namespace DocumentCapture
{
	/// <summary>
	/// Creates the job separation filter settings by their TypeId.
	/// </summary>
	public static class SeparationFilterFactory
	{
		/// <summary>
		/// Creates a new filter setting of the type, or null for an unknown type.
		/// </summary>
		/// <param name="typeId">TypeId of the filter setting</param>
		public static IImageFilterSetting Create(Guid typeId)
		{
			IImageFilterSetting[] settings = { new BarcodeFilterSetting(), new OcrFilterSetting(), new BlankPageFilterSetting() };
			foreach (IImageFilterSetting setting in settings) {
				if (setting.TypeId == typeId) {
					return setting;
				}
			}
			return null;
		}
	}
}

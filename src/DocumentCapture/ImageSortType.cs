namespace DocumentCapture
{
	/// <summary>
	/// Specifies sorting type of image.
	/// </summary>
	public enum ImageSortType
	{
		/// <summary>
		/// The image is sorted in a string sort.
		/// </summary>
		String = 0,
		/// <summary>
		/// The image is sorted in BW, Gray and color order.
		/// </summary>
		ImageType = 1,
		/// <summary>
		/// The image is sorted in large order.
		/// </summary>
		ImageSize = 2
	}
}

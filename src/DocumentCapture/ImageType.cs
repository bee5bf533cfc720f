namespace DocumentCapture
{
	/// <summary>

	/// Specifies the paper image type.

	/// </summary>

	public enum ImageType
	{
		/// <summary>

		/// Auto. Scanner judges the image type.

		/// </summary>

		Auto = 3,

		/// <summary>
		/// Values differ from the driver's MivolixScanImageType numbering, so conversion must use
		/// the mapping methods, not casts.
		/// </summary>
		Color = 2,

		/// <summary>

		/// Gray Scale. Scan the image as a gray scale level.

		/// </summary>

		Gray = 1,

		/// <summary>

		/// Monochrome. Scan the image as binary value.

		/// </summary>

		BW = 0,
	}
}

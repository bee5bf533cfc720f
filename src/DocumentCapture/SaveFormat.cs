namespace DocumentCapture
{
	/// <summary>
	/// Explicit values are not in declaration order; BMP is 1 and JPEG 0, and 5 is not assigned.
	/// </summary>
	public enum SaveFormat
	{
		/// <summary>

		/// Joint Photographic Experts Group

		/// </summary>
		JPEG,
		/// <summary>

		/// Adobe Portable Document Format

		/// </summary>
		PDF = 0x02,
		/// <summary>

		/// Window and OS/2 standard bitmap format

		/// </summary>
		BMP = 0x01,
		/// <summary>

		/// Tagged Image File Format.

		/// </summary>
		TIFF = 0x03,
		/// <summary>

		/// Multiple Tagged Image File Format.

		/// </summary>
		MultiTiff = 0x04,
		/// <summary>
		/// Png
		/// </summary>
		PNG = 0x06,
   }
}

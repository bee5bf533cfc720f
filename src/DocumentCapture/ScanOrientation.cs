namespace DocumentCapture
{
	/// <summary>
	/// Represents the scanning orientation
	/// of the paper document to scan.
	/// </summary>
	public enum ScanOrientation
	{
		/// <summary>
		/// Represents the "portrait" scanning orientation.
		/// </summary>
		Portrait = Orientation_0,
		/// <summary>
		/// Represents the "landscape" scanning orientation.
		/// </summary>
		Landscape = Orientation_270,
		/// <summary>
		/// Represents the "portrait" scanning orientation.
		/// </summary>
		Orientation_0 = 0,
		/// <summary>
		/// Represents the "+90-degree, portrait" scanning orientation.
		/// </summary>
		Orientation_90 = 3,
		/// <summary>
		/// Represents the "180-degree, landscaped" scanning orientation.
		/// </summary>
		Orientation_180 = 2,
		/// <summary>
		/// Represents the "+270-degree, landscaped" scanning orientation.
		/// </summary>
		Orientation_270 = 1,
		/// <summary>
		/// Portrait and Landscape are aliases of Orientation_0 and Orientation_270, so switches can
		/// use only one name of each pair. Auto is 4 and matches no rotation angle.
		/// </summary>
		Auto = 4
	}
}

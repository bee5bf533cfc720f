namespace DocumentCapture
{
	/// <summary>
	/// Indicates the page size of the paper to be scanned.
	/// </summary>
	public enum PaperSize
	{
		/// <summary>
		/// Implicit values start at 0 and are used as-is, so reordering changes stored values;
		/// MaxSize is set to -1 apart from them.
		/// </summary>
		A4,
		Letter,
		Legal,
		A5,
		B5,
		Tabloid,
		B4,
		A3,
		A6,
		UserDefined,
		AutoDetect,
		MaxSize = -1
	}
}

namespace DocumentCapture
{
	/// <summary>

	/// Set the way to recognize the specific font type.

	/// </summary>

	public enum OcrMode
	{
		/// <summary>

		/// Specify the mode which can recognize OCR-A/B fonts.

		/// </summary>

		OcrAb = 0x0000,

		/// <summary>

		/// In this mode the multilingual automatic language discrimination processing is executed.

		/// </summary>

		MultiLang = 0x0001,
	}
}

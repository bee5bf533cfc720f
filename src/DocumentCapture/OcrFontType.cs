namespace DocumentCapture
{
	/// <summary>

	/// Specifies the Ocr specific font type.

	/// </summary>

	public enum OcrFontType
	{
		/// <summary>

		/// The font specialized for OCR-A or OCR-A extended.

		/// </summary>

		OCRA,

		/// <summary>

		/// The font specialized for OCR-B.

		/// </summary>

		OCRB,
	}
}

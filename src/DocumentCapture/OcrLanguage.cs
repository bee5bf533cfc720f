namespace DocumentCapture
{
	/// <summary>

	/// Specifies the recognition language kind for All Language Mode.

	/// </summary>

	public enum OcrLanguage
	{
		/// <summary>
		/// The high byte marks single-byte languages and the low byte double-byte ones.
		/// </summary>
		LNG_2BYTE_JP = 0x0010,
		LNG_2BYTE_ZHT = 0x0020,
		LNG_2BYTE_ZHS = 0x0030,
		LNG_2BYTE_KO = 0x0040,
		LNG_1BYTE_EN = 0x0100,
		LNG_1BYTE_FR = 0x0200,
		LNG_1BYTE_IT = 0x0300,
		LNG_1BYTE_DE = 0x0400,
		LNG_1BYTE_ES = 0x0500,
		LNG_1BYTE_PT = 0x0600,
		LNG_1BYTE_NL = 0x0700,
		LNG_1BYTE_RU = 0x0800,
		LNG_1BYTE_UK = 0x0900,
	}
}

namespace DocumentCapture {
	/// <summary>
	/// Specifies the types of barcodes that DocumentCapture is able to recognize.
	/// </summary>
	[System.Flags]
	public enum BarcodeType
	{
		/// <summary>
		/// Flag values, so several barcode types can be combined with bitwise OR.
		/// </summary>
		None     = 0x00000000,
		CODABAR  = 0x00000001,
		CODE128  = 0x00000002,
		CODE39   = 0x00000004,
		UPC      = 0x00000008,
		ITF      = 0x00000010,
		QR       = 0x00000020,
		PDF417   = 0x00000040,
	}
}

namespace DocumentCapture
{
	/// <summary>
	/// Indicates the source of document to be scanned.
	/// </summary>
	public enum DocumentSource
	{
		/// <summary>
		/// Auto: The source of the document is determined automatically.
		/// </summary>
		Auto,
		/// <summary>
		/// Flatbed: Scan the paper document placed on the flatbed.
		/// </summary>
		Flatbed,
		/// <summary>
		/// ADF: Scan the paper document from the ADF by the simplex mode.
		/// </summary>
		ADF,
		/// <summary>
		/// DuplexADF: Scan the paper document from the ADF by the duplex mode.
		/// </summary>
		DuplexADF,
		/// <summary>
		/// ADF_Single_Carrier_Sheet.
		/// </summary>
		ADF_Single_Carrier_Sheet,
		/// <summary>
		/// ADF_Stiching.
		/// </summary>
		ADF_Stiching,
		/// <summary>
		/// Declared last, so its value follows ADF_Stiching; the driver enum orders these
		/// differently and is mapped explicitly.
		/// </summary>
		ADF_Duplex_Carrier_Sheet
	}
}

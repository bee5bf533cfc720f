namespace DocumentCapture
{
	/// <summary>

	/// Enumeration to specify the type of event originated from within the scanner.

	/// </summary>

	public enum ScannerEventType
	{
		/// <summary>

		/// Hardware fixed events like Start key, Stop key.

		/// </summary>

		HW_FixedButton,

		/// <summary>

		/// Job Registration events.

		/// </summary>

		Job_Registration,

		/// <summary>

		/// MFP Fixed Events like FAX, Store Data, Photo Print.

		/// </summary>

		MFP_FixedEvent,

		/// <summary>

		/// Folder Monitoring Events.

		/// </summary>

		FolderMonitor,
    }
}

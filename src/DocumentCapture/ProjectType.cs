namespace DocumentCapture
{
	/// <summary>
	/// Indicates the kind of main processing that Document Capture Pro executes.
	/// </summary>
	public enum ProjectType
	{
		/// <summary>
		/// ScanAndAction equals ScanOnly | ActionOnly.
		/// </summary>
		ScanOnly = 1,

		ActionOnly = 2,

		ScanAndAction = 3,
    }
}

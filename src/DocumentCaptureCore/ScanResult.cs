namespace DocumentCaptureCore
{
	/// <summary>
	/// Specifies the result of the scanning which the ScanForegroundSetting.Scan()
	/// method performs.
	/// </summary>
	public enum ScanResult
	{
		/// <summary>
		/// Indicates that everything went fine.
		/// </summary>
		Success = 0,

		/// <summary>
		/// Indicates that the user pressed cancel.
		/// </summary>
		Cancelled = 1,

		/// <summary>
		/// Indicates that there was a problem. For example, no document was present for ADF mode or
		/// the user forgot to close the flag of FB.
		/// </summary>
		Failure = -1,

		/// <summary>
		/// Indicates that the scanner is busy and cannot accept any command.
		/// </summary>
		Busy = -2,

		/// <summary>
		/// Indicates that scanner is disconnected from where the job settings were created.
		/// </summary>
		disconnected = -3
	}
}

namespace DocumentCaptureCore
{
	/// <summary>
	/// ProjectResultCode.
	/// </summary>
	public enum ProjectResultCode
	{
		/// <summary>
		/// No Error
		/// </summary>
		Success = 0x0001,
		/// <summary>
		/// Scanner is busy.
		/// </summary>
		ErrorScannerBusy = -0x0001,
		/// <summary>
		/// No Document.
		/// </summary>
		ErrorNoDocument = 0x0000,
		/// <summary>
        /// IgnoreConfirmation.
		/// </summary>
		ErrorIgnoreConfirmation = -0x0002,
	}	
}

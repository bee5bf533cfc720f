namespace DocumentCapture
{
	/// <summary>
	/// BlankPageDetectionLevel
	/// </summary>
	public enum BlankPageDetectionLevel
	{
		/// <summary>
		/// Off (Not Skip).
		/// </summary>
		Off = 0,

		/// <summary>
		/// Level 1.
		/// </summary>
		Low = 1,

		/// <summary>
		/// Level 2.
		/// </summary>
		Middle = 2,

		/// <summary>
		/// Level 3.
		/// </summary>
		High = 3,
	}
}

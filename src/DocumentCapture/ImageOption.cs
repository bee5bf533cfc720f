namespace DocumentCapture
{
	/// <summary>
	/// Option process for each color of the original image.
	/// </summary>
	public enum ImageOption
	{
		/// <summary>
		/// Off.
		/// </summary>
		Off = 0,
		/// <summary>
		/// EnhanceRed: In this process, red color is weak-enhanced.
		/// </summary>
		EnhanceRed = 1,
		/// <summary>
		/// EnhanceGreen: In this process, green color is weak-enhanced.
		/// </summary>
		EnhanceGreen = 2,
		/// <summary>
		/// EnhanceBlue: In this process, blue color is weak-enhanced.
		/// </summary>
		EnhanceBlue = 3,
		/// <summary>
		/// DropoutRed: In this process, red color is weak-dropout.
		/// </summary>
		DropoutRed = 4,
		/// <summary>
		/// DropoutGreen: In this process, green color is weak-dropout.
		/// </summary>
		DropoutGreen = 5,
		/// <summary>
		/// DropoutBlue: In this process, blue color is weak-dropout.
		/// </summary>
		DropoutBlue = 6,
	}
}

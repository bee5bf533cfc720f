namespace DocumentCapture
{
	/// <summary>

	/// Flag for the character type to recognize.(Set the target character type data to be recognized.)

	/// </summary>

	[
	System.Flags(),
	]
	public enum OcrTargetCharacter
	{
		/// <summary>
		/// Flag values that can be combined; None means no character type is selected.
		/// </summary>
		None = 0,

		/// <summary>

		/// Lower-case characters a to z

		/// </summary>

		SmallAlphabet = 0x0001,

		/// <summary>
		/// Upper-case characters A to Z
		/// </summary>
		CapitalAlphabet = 0x0002,

		/// <summary>

		/// Numbers 0 to 9

		/// </summary>

		Numeric = 0x0004,

		/// <summary>

		/// Symbols

		/// </summary>

		Symbol = 0x0008,

	}
}

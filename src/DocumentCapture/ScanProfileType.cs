namespace DocumentCapture
{
	/// <summary>
	/// Specifies the well-known scanner profiles.
	/// </summary>
	public enum ScanProfileType
	{
		/// <summary>

		/// The profile specialized for text data. The color mode is monochrome, the resolution is Low, document source is ADF.

		/// </summary>

		Text			= 0x00000000,

		/// <summary>

		/// The profile specialized for magazine. The color mode is color, the resolution is middle, document source is duplex ADF.

		/// </summary>

		Magazine		= 0x00000001,

		/// <summary>

		/// The profile specialized for newspaper. The color mode is color, the resolution is Low,lightness is light, 

		/// document source is ADF. unsharpmask is on.

		/// </summary>

		Newspaper		= 0x00000002,

		/// <summary>

		/// The custom profile.

		/// </summary>

		Custom			= 0x00000003,

		/// <summary>

		/// Mivolix Scan profile.

		/// </summary>

		MivolixScanProfile = 0x00000004,

		/// <summary>

		/// Auto. The color mode is Auto, the resolution is Middle, document source is ADF.

		/// </summary>

		Auto			= 0x00000005,

		/// <summary>

		/// Auto. The color mode is Auto, document source is ADF. This profile is setting Speed first.

		/// </summary>

		Speed			= 0x00000006,

		/// <summary>

		/// The custom profile with Mivolix Scanner driver specific setting.

		/// </summary>

		MivolixScanCustomData = 0x00000007,
	}
}

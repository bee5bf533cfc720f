/*
 * Names time-of-day layouts: none, or three hours-minutes-seconds variants.
 */
namespace DocumentCapture
{
	public enum TimeFormat
	{
		None,
		HHMMSS,
		HHdotMMdotSS,
		HH_MM_SS
	}
}

/*
 * Lists W3C date-time precisions, from year only to fractional seconds.
 */
namespace DocumentCapture
{
	public enum W3cDtfTimeFormat
	{
		YearOnly,
		YYYYMM,
		YYYYMMDD,
		YYYYMMDDhhmm,
		YYYYMMDDhhmmss,
		YYYYMMDDhhmmss_s,
	}
}

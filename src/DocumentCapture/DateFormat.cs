/*
 * Names six orders of the year, month and day fields.
 */
namespace DocumentCapture
{
	public enum DateFormat
	{
		YYYYMMDD,
		MMDDYYYY,
		DDMMYYYY,
		YYYY_MM_DD,
		MM_DD_YYYY,
		DD_MM_YYYY,
	}
}

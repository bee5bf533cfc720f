/*
 * Driver size preset codes stored in a profile's SizePresetIndex; Auto is 0 and A4 is 3.
 */
namespace DocumentCapture.Scanner
{
	public enum MivolixScanPaperSize
	{
		UserDefined = -1,
		Auto,
		A3,
		B4,
		A4,
		B5,
		A5,
		A6,
		A8 = 8,
		Ledger = 11,
		Legal,
		Letter,
		Japanese_Post_Card = 31,
		Card = 33,
		Plastic_Card,
		MaxSize = -2,
		HWAuto = 100
	}
}

/*
 * Driver image-type codes 0 to 3; ImageType numbers them differently, so conversion goes through
 * the mapping methods.
 */
namespace DocumentCapture.Scanner
{
	public enum MivolixScanImageType
	{
		Auto,
		Color,
		Gray,
		BW
	}
}

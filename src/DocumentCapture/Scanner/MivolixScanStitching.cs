/*
 * Names three stitching choices: none, front on top, front on left.
 */
namespace DocumentCapture.Scanner
{
	public enum MivolixScanStitching
	{
		None = 0,
		FrontOnTop = 1,
		FrontOnLeft = 2
	}
}

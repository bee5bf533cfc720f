/*
 * Driver rotation codes 0 to 4, read from the Rotation or PageLayout profile keys.
 */
namespace DocumentCapture.Scanner
{
	public enum MivolixScanRotate
	{
		Rot_0,
		Rot_90,
		Rot_180,
		Rot_270,
		Rot_Auto
	}
}

/*
 * GetResolutionIndex maps 200, 300 and 600 to Low, Middle and High; other values give Custom.
 */
namespace DocumentCapture
{
	public enum ResolutionIndex
	{
		Low,
		Middle,
		High,
		Custom
	}
}

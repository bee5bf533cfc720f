/*
 * Chooses the target folder: Documents, Pictures, or a custom one.
 */
namespace DocumentCapture
{
	public enum TargetFolderIndex
	{
		Documents,
		Pictures,
		Custom,
	}
}

namespace DocumentCapture
{
	/// <summary>
	/// Specifies the method where to store a document,
	/// that is, either directly to the target folder or
	/// to a subfolder under the target folder.
	/// </summary>
	public enum SubFolderSetting
	{
		/// <summary>
		/// No subfolder creation.
		/// </summary>
		NoCreate,
		/// <summary>
		/// Date folder creation.
		/// </summary>
		CreateDateNameFolder,
		/// <summary>
		/// Job separator folder creation.
		/// </summary>
		CreateJobSeparatorNameFolder,
	}
}

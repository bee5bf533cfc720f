namespace DocumentCaptureCore
{
    /// <summary>
    /// Supported File Name Creation Modes
    /// </summary>
    public enum FileNameCreationMode
    {
        /// <summary>
        /// Indicates no specific setting.
        /// </summary>
        None = 0,

        /// <summary>
        /// Counter mode. If there is the file with same name,
        /// the file is saved with the number on suffix.
        /// </summary>
        Counter = 1,

        /// <summary>
        /// Overwrite mode. If there is the file with same name,
        /// the file is OverWritten.
        /// </summary>
        Overwrite = 2,

        /// <summary>
        /// Don't Save mode. If there is the file with same name,
        /// the file is not saved. A message is showed and re-do request.
        /// </summary>
        DontSave = 3,
    }
}

namespace DocumentCapture
{
	/// <summary>
	/// <para>A delegate which fires when document file name is required.</para>
	/// </summary>
	public delegate DocumentCaptureCore.FileNameCreationMode FileNameRequiredDelegate();
}

using System.Windows.Forms;

namespace DocumentCapture
{
	/// <summary>
	/// Specifies the interface to the Recognition Result Confirmation Dialog.
	/// </summary>
	public interface IRecognitionResultWindow
	{
        /// <summary>
        /// Shows the recognition result for confirmation and returns the user's choice.
        /// </summary>
        DialogResult ShowConfirmation(IImageFilterSetting setting, IImageDatabase database, bool isSeparator);
	}
}

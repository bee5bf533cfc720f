using System.ComponentModel;
using System.Windows.Forms;
using DocumentCapture;
using Mivolix.Imaging.Filter;

namespace DocumentCaptureCore
{
	/// <summary>
	/// Runs the job separation filter and the file name recognition filter over the scanned pages
	/// and records what they find as page properties, which FileEncodeManager reads.
	/// </summary>
	public class JobSeparationFilterManager
	{
		private readonly InnerImageDB imageDb;

		/// <summary>
		/// Reports the share of the pages processed, in percent.
		/// </summary>
		public event ProgressChangedEventHandler ProgressChanged;

		/// <summary>
		/// Initializes the manager for the pages of the database.
		/// </summary>
		public JobSeparationFilterManager(InnerImageDB imageDb)
		{
			this.imageDb = imageDb;
		}

		/// <summary>
		/// Marks the separator pages ("IsSeparator", with the separator text as "Folder.Barcode.Text"
		/// or "Folder.OCR.Text") and records the text for file names ("File.Barcode.Text" or
		/// "File.OCR.Text"). Either setting may be null. Where a reading misses and its setting asks
		/// for confirmation, the confirmation window decides; anything but OK stops here.
		/// </summary>
		public DialogResult ProcessFilter(IImageFilterSetting separatorSetting, IImageFilterSetting recognitionSetting, IRecognitionResultWindow confirmationWindow)
		{
			DialogResult result = DialogResult.OK;
			if (separatorSetting != null) {
				result = this.ApplyFilter(separatorSetting, true, confirmationWindow);
			}
			if (result == DialogResult.OK && recognitionSetting != null) {
				result = this.ApplyFilter(recognitionSetting, false, confirmationWindow);
			}
			return result;
		}

		private DialogResult ApplyFilter(IImageFilterSetting setting, bool isSeparator, IRecognitionResultWindow confirmationWindow)
		{
			IImageFilter filter = setting.CreateFilter();
			string textKey = GetTextKey(setting, isSeparator);
			int found = 0;
			for (int i = 0; i < this.imageDb.ItemCount; i++) {
				filter.ProcessImage(this.imageDb.GetBitmap(i));
				IImageProperty prop = filter.GetProperty(0);
				object text = prop != null ? prop.GetData("Text") : null;
				if (text != null) {
					found++;
					if (isSeparator) {
						this.imageDb.SetImageProperty(i, "IsSeparator", true);
					}
					if (textKey != null) {
						this.imageDb.SetImageProperty(i, textKey, text);
					}
				}
				if (this.ProgressChanged != null) {
					this.ProgressChanged(this, new ProgressChangedEventArgs((i + 1) * 100 / this.imageDb.ItemCount, null));
				}
			}

			// A separator misses when no page is one; a file name reading misses on any page without text.
			bool missed = isSeparator ? found == 0 : found < this.imageDb.ItemCount;
			if (missed && confirmationWindow != null && ShouldConfirm(setting)) {
				return confirmationWindow.ShowConfirmation(setting, this.imageDb, isSeparator);
			}
			return DialogResult.OK;
		}

		private static string GetTextKey(IImageFilterSetting setting, bool isSeparator)
		{
			string prefix = isSeparator ? "Folder." : "File.";
			if (setting is BarcodeFilterSetting) {
				return prefix + "Barcode.Text";
			}
			if (setting is OcrFilterSetting) {
				return prefix + "OCR.Text";
			}
			return null;
		}

		private static bool ShouldConfirm(IImageFilterSetting setting)
		{
			if (setting is BarcodeFilterSetting) {
				return ((BarcodeFilterSetting) setting).BarcodeSettings.ShowConfirmationDialog;
			}
			if (setting is OcrFilterSetting) {
				return ((OcrFilterSetting) setting).OcrSettings.ShowConfirmationDialog;
			}
			return false;
		}
	}
}

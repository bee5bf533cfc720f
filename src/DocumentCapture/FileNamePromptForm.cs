using System.Windows.Forms;
using DocumentCaptureCore;

namespace DocumentCapture
{
	/// <summary>
	/// Asks what to do when a file of the same name already exists.
	/// </summary>
	public class FileNamePromptForm : Form
	{
		private readonly RadioButton counterButton = new RadioButton() { Text = "Add a number to the name", Checked = true };
		private readonly RadioButton overwriteButton = new RadioButton() { Text = "Overwrite" };
		private readonly RadioButton dontSaveButton = new RadioButton() { Text = "Do not save" };

		/// <summary>
		/// Initializes a new instance of the <see cref="FileNamePromptForm"/> class.
		/// </summary>
		public FileNamePromptForm()
		{
			Button okButton = new Button() { Text = "OK", DialogResult = DialogResult.OK };
			FlowLayoutPanel panel = new FlowLayoutPanel() { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, AutoSize = true };
			panel.Controls.Add(new Label() { Text = "A file with this name already exists.", AutoSize = true });
			panel.Controls.AddRange(new Control[] { this.counterButton, this.overwriteButton, this.dontSaveButton, okButton });
			foreach (Control control in panel.Controls) {
				control.AutoSize = true;
			}

			this.Text = "Save";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.AutoSize = true;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			this.AcceptButton = okButton;
			this.Controls.Add(panel);
		}

		/// <summary>
		/// Gets the mode chosen: Counter, Overwrite or DontSave.
		/// </summary>
		public FileNameCreationMode Mode
		{
			get
			{
				if (this.overwriteButton.Checked) {
					return FileNameCreationMode.Overwrite;
				}
				if (this.dontSaveButton.Checked) {
					return FileNameCreationMode.DontSave;
				}
				return FileNameCreationMode.Counter;
			}
		}
	}
}

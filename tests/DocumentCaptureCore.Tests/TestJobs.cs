using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BitMiracle.LibTiff.Classic;
using DocumentCapture;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace DocumentCaptureCore.Tests
{
	/// <summary>
	/// Builds jobs and runs them as a caller of the library does, and reads back what they saved.
	/// </summary>
	static class TestJobs
	{
		public static readonly Guid PluginTypeId = new Guid("5B0C3E4A-9D1F-4C27-8A6E-2F7B1D3C9E40");

		public static ProjectInfo NewJob(string saveFolder, SaveFormat format)
		{
			ProjectInfo job = new ProjectInfo();
			job.ScanProfile.ResolutionIndex = ResolutionIndex.Low;
			SaveSetting save = job.ScanProfile.SaveSettings;
			save.Format = format;
			save.TargetFolderIndex = TargetFolderIndex.Custom;
			save.TargetFolder = saveFolder;
			return job;
		}

		public static ProjectResultCode Run(ProjectInfo job, string pageFolder, IProjectProgressCallback callback = null, bool isSilent = false)
		{
			Environment.SetEnvironmentVariable(DeviceRunner.PageFolderVariable, pageFolder);
			DeviceInfo device = new DeviceInfo() { DriverInfo = new DriverProperty("Scanner", 1, 0) };
			return JobRunnerImpl.RunProject(IntPtr.Zero, device, job, callback, () => FileNameCreationMode.Counter, isSilent);
		}

		/// <summary>
		/// The files under the folder, as sorted paths relative to it with '/' between folders.
		/// </summary>
		public static string[] Files(string folder)
		{
			return Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
				.Select(file => file.Substring(folder.Length + 1).Replace('\\', '/'))
				.OrderBy(file => file, StringComparer.Ordinal).ToArray();
		}

		public static int PdfPageCount(string file)
		{
			using (PdfDocument document = PdfReader.Open(file, PdfDocumentOpenMode.Import)) {
				return document.PageCount;
			}
		}

		/// <summary>
		/// The number of pages of a saved file, and the horizontal resolution of its first page.
		/// </summary>
		public static Tuple<int, int> PagesAndDpi(string file)
		{
			switch (Path.GetExtension(file)) {
				case ".pdf":
					using (PdfDocument document = PdfReader.Open(file, PdfDocumentOpenMode.Import)) {
						return Tuple.Create(document.PageCount, (int) Math.Round(TestPages.Width * 72 / document.Pages[0].Width.Point));
					}
				case ".tif":
					using (Tiff tiff = Tiff.Open(file, "r")) {
						return Tuple.Create((int) tiff.NumberOfDirectories(), (int) Math.Round(tiff.GetField(TiffTag.XRESOLUTION)[0].ToDouble()));
					}
				case ".bmp":
					// libgdiplus reads no resolution from a BMP: biXPelsPerMeter is at offset 38.
					return Tuple.Create(1, (int) Math.Round(BitConverter.ToInt32(File.ReadAllBytes(file), 38) * 0.0254));
				default:
					using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(file)) {
						return Tuple.Create(1, (int) Math.Round(bitmap.HorizontalResolution));
					}
			}
		}

		/// <summary>
		/// Puts the .adi of the test plug-in module (TestActionPlugin.dll, beside the core) into the
		/// action extensions folder; the returned object takes it away again.
		/// </summary>
		public static IDisposable InstallPlugin()
		{
			string adi = Path.Combine(SpecialPath.ActionExtensionsDir, "TestAction.adi");
			File.WriteAllText(adi, "[Launch]\r\nTypeId=" + PluginTypeId + "\r\nAcceptableFileTypes=*\r\n"
				+ "[Launch_Win]\r\nExtActionModule=TestActionPlugin.dll\r\nExtUIModule=TestActionPlugin.dll\r\n");
			return new Removal(adi);
		}

		sealed class Removal : IDisposable
		{
			readonly string file;

			public Removal(string file)
			{
				this.file = file;
			}

			public void Dispose()
			{
				File.Delete(this.file);
			}
		}
	}

	/// <summary>
	/// A caller's progress callback whose confirmation window answers with a set result.
	/// </summary>
	sealed class TestCallback : IProjectProgressCallback, IRecognitionResultWindow
	{
		public DialogResult Answer = DialogResult.OK;
		public int Confirmations;
		public IImageFilterSetting ConfirmedSetting;
		public int SaveProgress;

		public ProgressChangedEventHandler SaveProgressChangedEvent
		{
			get { return (sender, e) => this.SaveProgress = e.ProgressPercentage; }
		}

		public ProgressChangedEventHandler ActionProgressChangedEvent
		{
			get { return null; }
		}

		public ProgressChangedEventHandler PrefilterProgressChangedEvent
		{
			get { return null; }
		}

		public IRecognitionResultWindow ConfirmationUI
		{
			get { return this; }
		}

		public DialogResult ShowConfirmation(IImageFilterSetting setting, IImageDatabase database, bool isSeparator)
		{
			this.Confirmations++;
			this.ConfirmedSetting = setting;
			return this.Answer;
		}
	}
}

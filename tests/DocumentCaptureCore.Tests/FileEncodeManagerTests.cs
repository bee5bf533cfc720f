/*
 * Exercises the save stage on its own. Pages drawn by the test helpers go into an in-memory image
 * database, a reader for each page is handed to a FileEncodeManager, and the files that appear in
 * a fresh folder are checked by name, page count and resolution. Pages builds the database,
 * Setting builds a SaveSetting that writes to a given folder with a chosen naming scheme, and Save
 * joins them and can record each reported progress percentage. One test runs whole jobs through
 * TestJobs instead, so that every save format is covered end to end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DocumentCapture;
using PdfSharp.Pdf.IO;
using Xunit;

namespace DocumentCaptureCore.Tests
{
	public class FileEncodeManagerTests
	{
		/// <summary>
		/// Draws count text pages, labelled "Page 0" upward, into a new folder and opens a database
		/// over them in that order; the tests dispose it with using.
		/// </summary>
		static InnerImageDB Pages(int count)
		{
			string folder = TestPages.NewFolder();
			List<string> files = new List<string>();
			for (int i = 0; i < count; i++) {
				files.Add(TestPages.Text(folder, "page" + i, "Page " + i));
			}
			return new InnerImageDB(files);
		}

		/// <summary>
		/// TargetFolderIndex.Custom makes TargetFolder the save folder, and the scheme starts
		/// empty, so only the given items, in the given order, make up each name.
		/// </summary>
		static SaveSetting Setting(string folder, SaveFormat format, params INamingSchemeItem[] items)
		{
			SaveSetting setting = new SaveSetting() { Format = format, TargetFolderIndex = TargetFolderIndex.Custom, TargetFolder = folder };
			setting.FileNamingScheme = new FileNamingScheme();
			foreach (INamingSchemeItem item in items) {
				setting.FileNamingScheme.Add(item);
			}
			return setting;
		}

		// As JobRunnerImpl.DoSave joins them: a reader of each page of the database.
		static FileEncodeManager Save(InnerImageDB db, SaveSetting setting, FileNameRequiredDelegate fileNameRequired, List<int> progress = null)
		{
			FileEncodeManager manager = new FileEncodeManager();
			for (int i = 0; i < db.ItemCount; i++) {
				manager.AddSourceFile(db.GetImageReader(i));
			}
			// The handler is attached before Save runs, so every percentage that Save reports
			// lands in the list; the returned manager lets a test read ResultFiles afterwards.
			if (progress != null) {
				manager.ProgressChanged += (sender, e) => progress.Add(e.ProgressPercentage);
			}
			manager.Save(setting, fileNameRequired);
			return manager;
		}

		/// <summary>
		/// Single-page formats give one file per page, so three files of one page each; PDF and
		/// MultiTiff put all three pages in one file. Every file must carry the format's extension
		/// and, except for PNG, a resolution of 200.
		/// </summary>
		[Theory]
		[InlineData(SaveFormat.JPEG, 3, 1)]
		[InlineData(SaveFormat.BMP, 3, 1)]
		[InlineData(SaveFormat.TIFF, 3, 1)]
		[InlineData(SaveFormat.PNG, 3, 1)]
		[InlineData(SaveFormat.PDF, 1, 3)]
		[InlineData(SaveFormat.MultiTiff, 1, 3)]
		public void EachFormatWritesReadableFiles(SaveFormat format, int fileCount, int pagesPerFile)
		{
			string pages = TestPages.NewFolder();
			for (int i = 1; i <= 3; i++) {
				TestPages.Text(pages, "page" + i, "Page " + i);
			}
			string saved = TestPages.NewFolder();

			Assert.Equal(ProjectResultCode.Success, TestJobs.Run(TestJobs.NewJob(saved, format), pages));

			string[] files = TestJobs.Files(saved);
			Assert.Equal(fileCount, files.Length);
			foreach (string file in files) {
				Assert.EndsWith(SaveSetting.GetFileExtension(format), file);
				Tuple<int, int> pagesAndDpi = TestJobs.PagesAndDpi(Path.Combine(saved, file));
				Assert.Equal(pagesPerFile, pagesAndDpi.Item1);
				// libgdiplus writes no resolution into a PNG file.
				if (format != SaveFormat.PNG) {
					Assert.Equal(200, pagesAndDpi.Item2);
				}
			}
		}

		/// <summary>
		/// The folder item is the text "Box" followed by a two-digit counter from 1, so each job
		/// gets its own folder: Box01, then Box02. The file name joins "scan", today's date as
		/// yyyyMMdd and a three-digit counter.
		/// </summary>
		[Fact]
		public void NamesJoinTextDateAndCounterInFoldersOfTheirOwn()
		{
			string saved = TestPages.NewFolder();
			FixedStringCharacterNamingItem folder = new FixedStringCharacterNamingItem("Box", true);
			folder.Add(new CounterCharacterNamingItem(2, 1));
			SaveSetting setting = Setting(saved, SaveFormat.JPEG, folder, new FixedStringCharacterNamingItem("scan", false),
				new DateTimeCharacterNamingItem(DateTime.Now, false, DateFormat.YYYYMMDD, TimeFormat.None), new CounterCharacterNamingItem(3, 1));
			// Page 2 is marked as a separator, so pages 0 and 1 form the first job and pages 2 and
			// 3 the second; the separator is kept and saved as a page. In Box01 the planted 001
			// file is left in place and the new pages take 002 and 003, while Box02 starts again
			// at 001.
			setting.JobSeparationSettings.UseJobSeparation = true;
			string stem = "scan" + DateTime.Now.ToString("yyyyMMdd") + "_";
			Directory.CreateDirectory(Path.Combine(saved, "Box01"));
			File.WriteAllText(Path.Combine(saved, "Box01", stem + "001.jpg"), "earlier");

			List<int> progress = new List<int>();
			using (InnerImageDB db = Pages(4)) {
				db.SetImageProperty(2, "IsSeparator", true);
				Save(db, setting, null, progress);
			}

			Assert.Equal(new[] { "Box01/" + stem + "001.jpg", "Box01/" + stem + "002.jpg", "Box01/" + stem + "003.jpg",
				"Box02/" + stem + "001.jpg", "Box02/" + stem + "002.jpg" }, TestJobs.Files(saved));
			// The first file ends at 2 of 4 pages (50); the second file's pages count on from there.
			Assert.Equal(new[] { 37, 75, 50, 75, 100, 100 }, progress);
		}

		/// <summary>
		/// A file with the name the first page would get is planted first, and the delegate is
		/// asked only once for the two pages. Counter keeps the earlier file and numbers the new
		/// ones report_0001 and report_0002. Overwrite leaves only report.jpg, which no longer
		/// holds the earlier text. DontSave writes nothing and leaves ResultFiles empty, for JPEG
		/// and PNG alike.
		/// </summary>
		[Theory]
		[InlineData(FileNameCreationMode.Counter, SaveFormat.JPEG, new[] { "report.jpg", "report_0001.jpg", "report_0002.jpg" }, true)]
		[InlineData(FileNameCreationMode.Overwrite, SaveFormat.JPEG, new[] { "report.jpg" }, false)]
		[InlineData(FileNameCreationMode.DontSave, SaveFormat.JPEG, new[] { "report.jpg" }, true)]
		[InlineData(FileNameCreationMode.DontSave, SaveFormat.PNG, new[] { "report.png" }, true)]
		public void NameClashFollowsTheModeChosen(FileNameCreationMode mode, SaveFormat format, string[] expected, bool earlierFileKept)
		{
			string saved = TestPages.NewFolder();
			string earlier = Path.Combine(saved, expected[0]);
			File.WriteAllText(earlier, "earlier");
			int asked = 0;
			// The working folder is switched to an empty one and must still be empty after the
			// save, so no file of the save may land in the current directory; it is set back
			// before the remaining asserts.
			string workingFolder = Environment.CurrentDirectory;
			Environment.CurrentDirectory = TestPages.NewFolder();

			FileEncodeManager manager;
			using (InnerImageDB db = Pages(2)) {
				manager = Save(db, Setting(saved, format, new FixedStringCharacterNamingItem("report", false)), () => { asked++; return mode; });
			}

			Assert.Empty(Directory.GetFiles(Environment.CurrentDirectory));
			Environment.CurrentDirectory = workingFolder;
			Assert.Equal(1, asked);
			Assert.Equal(expected, TestJobs.Files(saved));
			Assert.Equal(earlierFileKept, File.ReadAllText(earlier) == "earlier");
			Assert.Equal(mode == FileNameCreationMode.DontSave, !manager.ResultFiles.Any());
		}

		/// <summary>
		/// With no delegate, the save waits on a FileNamePromptForm. A WinForms Timer ticks on the
		/// message loop while the dialog is open, polls every 50 ms for the dialog, stops itself,
		/// picks Overwrite and clicks the accept button, so the earlier file is replaced.
		/// </summary>
		[Fact]
		public void NameClashWithoutADelegateAsksTheDialog()
		{
			string saved = TestPages.NewFolder();
			string earlier = Path.Combine(saved, "report.jpg");
			File.WriteAllText(earlier, "earlier");
			Timer timer = new Timer() { Interval = 50 };
			timer.Tick += (sender, e) => {
				FileNamePromptForm dialog = Application.OpenForms.OfType<FileNamePromptForm>().FirstOrDefault();
				if (dialog != null) {
					timer.Stop();
					Controls(dialog).OfType<RadioButton>().Single(button => button.Text == "Overwrite").Checked = true;
					((Button) dialog.AcceptButton).PerformClick();
				}
			};
			timer.Start();

			using (InnerImageDB db = Pages(1)) {
				Save(db, Setting(saved, SaveFormat.JPEG, new FixedStringCharacterNamingItem("report", false)), null);
			}
			timer.Dispose();

			Assert.Equal(new[] { "report.jpg" }, TestJobs.Files(saved));
			Assert.NotEqual("earlier", File.ReadAllText(earlier));
		}

		/// <summary>
		/// Walks the control tree depth first, each parent before its children, so radio buttons
		/// nested inside panels or group boxes are found too.
		/// </summary>
		static IEnumerable<Control> Controls(Control parent)
		{
			foreach (Control control in parent.Controls) {
				yield return control;
				foreach (Control child in Controls(control)) {
					yield return child;
				}
			}
		}

		/// <summary>
		/// The open password set in the PDF format settings must reach the file. Opening the file
		/// without the password throws, and opening it with the password shows both pages.
		/// </summary>
		[Fact]
		public void PdfWithAPasswordDoesNotOpenWithoutIt()
		{
			string saved = TestPages.NewFolder();
			SaveSetting setting = Setting(saved, SaveFormat.PDF, new FixedStringCharacterNamingItem("locked", false));
			setting.FileFormatSettings.SetData(SaveFormat.PDF, "OpenEncryptPassword", "open-sesame");

			using (InnerImageDB db = Pages(2)) {
				Save(db, setting, null);
			}

			string file = Path.Combine(saved, "locked.pdf");
			Assert.ThrowsAny<Exception>(() => PdfReader.Open(file, PdfDocumentOpenMode.Import).Dispose());
			using (var document = PdfReader.Open(file, "open-sesame", PdfDocumentOpenMode.Import)) {
				Assert.Equal(2, document.PageCount);
			}
		}

		/// <summary>
		/// Pages 0 to 6 carry the texts A to G, except page 1. Page 1 is blank and has no text, so
		/// it is dropped. Page 2 is the separator and is deleted, and page 3, marked as its back
		/// side, goes with it. Page 5 is blank but carries F, so it is kept. Each kept page becomes
		/// one JPEG named by its text: A, E, F and G.
		/// </summary>
		[Fact]
		public void SkippedPagesAreNotSavedAndTheOthersKeepTheirText()
		{
			string saved = TestPages.NewFolder();
			SaveSetting setting = Setting(saved, SaveFormat.JPEG, new BarcodeCharacterNamingItem());
			setting.JobSeparationSettings.UseJobSeparation = true;
			setting.JobSeparationSettings.DeleteSeparatorPage = true;
			setting.JobSeparationSettings.DeleteBacksideOfSeparator = true;

			using (InnerImageDB db = Pages(7)) {
				string[] texts = { "A", null, "C", "D", "E", "F", "G" };
				for (int i = 0; i < texts.Length; i++) {
					if (texts[i] != null) {
						db.SetImageProperty(i, "File.Barcode.Text", texts[i]);
					}
				}
				db.SetImageProperty(1, "IsBlank", true);
				db.SetImageProperty(2, "IsSeparator", true);
				db.SetImageProperty(3, "Duplex.Backside", true);
				// A blank page that carries text is kept, as its text may name the file.
				db.SetImageProperty(5, "IsBlank", true);
				Save(db, setting, null);
			}

			Assert.Equal(new[] { "A.jpg", "E.jpg", "F.jpg", "G.jpg" }, TestJobs.Files(saved));
		}

		/// <summary>
		/// A thousand copies of one 20×20 PNG page go to a multi-page format with a one-digit
		/// counter. The first file stops at 999 pages, and the last page opens a second file.
		/// </summary>
		[Theory]
		[InlineData(SaveFormat.PDF)]
		[InlineData(SaveFormat.MultiTiff)]
		public void AMultiPageFileHoldsAtMost999Pages(SaveFormat format)
		{
			string page = Path.Combine(TestPages.NewFolder(), "page.png");
			using (System.Drawing.Bitmap small = new System.Drawing.Bitmap(20, 20)) {
				small.Save(page, System.Drawing.Imaging.ImageFormat.Png);
			}
			string saved = TestPages.NewFolder();

			using (InnerImageDB db = new InnerImageDB(Enumerable.Repeat(page, 1000).ToList())) {
				Save(db, Setting(saved, format, new FixedStringCharacterNamingItem("big", false), new CounterCharacterNamingItem(1, 1)), null);
			}

			string[] files = TestJobs.Files(saved);
			Assert.Equal(new[] { 999, 1 }, files.Select(file => TestJobs.PagesAndDpi(Path.Combine(saved, file)).Item1));
		}
	}
}

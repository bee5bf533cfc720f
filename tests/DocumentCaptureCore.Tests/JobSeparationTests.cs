/*
 * Runs PDF and JPEG jobs through TestJobs to check how separator sheets split a stack into files,
 * and how barcode and OCR text name files and folders. SeparatedJob turns job separation on with a
 * single separator filter. QrSeparator gives a filter that takes only QR codes. PdfPages lists the
 * page count of each saved PDF in the order that TestJobs.Files returns the files.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DocumentCapture;
using Xunit;
using ZXing;

namespace DocumentCaptureCore.Tests
{
	public class JobSeparationTests
	{
		static ProjectInfo SeparatedJob(string saved, IImageFilterSetting separator, bool deleteSeparatorPage)
		{
			ProjectInfo job = TestJobs.NewJob(saved, SaveFormat.PDF);
			JobSeparationSetting separation = job.ScanProfile.SaveSettings.JobSeparationSettings;
			separation.UseJobSeparation = true;
			separation.DeleteSeparatorPage = deleteSeparatorPage;
			separation.AddFilter(separator);
			return job;
		}

		static BarcodeFilterSetting QrSeparator()
		{
			BarcodeFilterSetting separator = new BarcodeFilterSetting();
			separator.BarcodeSettings.TargetType = BarcodeType.QR;
			return separator;
		}

		static int[] PdfPages(string saved)
		{
			return TestJobs.Files(saved).Select(file => TestJobs.PdfPageCount(Path.Combine(saved, file))).ToArray();
		}

		/// <summary>
		/// The pages are First, a QR sheet, Second, a QR sheet and Third. Each QR sheet starts a
		/// new file. When kept, the sheet becomes the first page of its file, giving 1, 2 and 2
		/// pages; when deleted, each file has one page.
		/// </summary>
		[Theory]
		[InlineData(false, new[] { 1, 2, 2 })]
		[InlineData(true, new[] { 1, 1, 1 })]
		public void BarcodeSeparatorSheetsSplitTheJob(bool deleteSeparatorPage, int[] pagesPerFile)
		{
			string pages = TestPages.NewFolder();
			TestPages.Text(pages, "page1", "First");
			TestPages.Barcode(pages, "page2", "SEP", BarcodeFormat.QR_CODE);
			TestPages.Text(pages, "page3", "Second");
			TestPages.Barcode(pages, "page4", "SEP", BarcodeFormat.QR_CODE);
			TestPages.Text(pages, "page5", "Third");
			string saved = TestPages.NewFolder();

			Assert.Equal(ProjectResultCode.Success, TestJobs.Run(SeparatedJob(saved, QrSeparator(), deleteSeparatorPage), pages));
			Assert.Equal(pagesPerFile, PdfPages(saved));
		}

		/// <summary>
		/// In duplex order each sheet's back follows its front: the QR sheet, its blank back, a
		/// two-sided document, a second QR sheet with a printed back, then another two-sided
		/// document. Deleting the separators and their back sides leaves two files of two pages
		/// each, whether the back is blank or printed.
		/// </summary>
		[Fact]
		public void DuplexBackSideOfASeparatorIsDropped()
		{
			string pages = TestPages.NewFolder();
			TestPages.Barcode(pages, "page1", "SEP", BarcodeFormat.QR_CODE);
			TestPages.Blank(pages, "page2");
			TestPages.Text(pages, "page3", "First front");
			TestPages.Text(pages, "page4", "First back");
			TestPages.Barcode(pages, "page5", "SEP", BarcodeFormat.QR_CODE);
			TestPages.Text(pages, "page6", "Sheet back");
			TestPages.Text(pages, "page7", "Second front");
			TestPages.Text(pages, "page8", "Second back");
			string saved = TestPages.NewFolder();
			ProjectInfo job = SeparatedJob(saved, QrSeparator(), true);
			job.ScanProfile.DocumentSource = DocumentSource.DuplexADF;
			job.ScanProfile.SaveSettings.JobSeparationSettings.DeleteBacksideOfSeparator = true;

			Assert.Equal(ProjectResultCode.Success, TestJobs.Run(job, pages));
			Assert.Equal(new[] { 2, 2 }, PdfPages(saved));

			// Removing the last page leaves seven pages. The run saves into a new folder so that
			// its files stay apart from the first run's, and the asserted split is three pages and
			// two.
			File.Delete(Path.Combine(pages, "page8.png"));
			string odd = TestPages.NewFolder();
			job.ScanProfile.SaveSettings.TargetFolder = odd;
			Assert.Equal(ProjectResultCode.Success, TestJobs.Run(job, pages));
			Assert.Equal(new[] { 3, 2 }, PdfPages(odd));
		}

		/// <summary>
		/// Blank sheets act as separators and are deleted, so each of the three text pages becomes
		/// a one-page file.
		/// </summary>
		[Fact]
		public void BlankSeparatorSheetsSplitTheJob()
		{
			string pages = TestPages.NewFolder();
			TestPages.Text(pages, "page1", "First");
			TestPages.Blank(pages, "page2");
			TestPages.Text(pages, "page3", "Second");
			TestPages.Blank(pages, "page4");
			TestPages.Text(pages, "page5", "Third");
			string saved = TestPages.NewFolder();

			Assert.Equal(ProjectResultCode.Success, TestJobs.Run(SeparatedJob(saved, new BlankPageFilterSetting(), true), pages));
			Assert.Equal(new[] { 1, 1, 1 }, PdfPages(saved));
		}

		/// <summary>
		/// The QR sheets both split the job and name its folder. The folder item reads only QR
		/// codes and the file item reads only CODE128, so each invoice barcode names the PDF inside
		/// its box folder, even though the QR sheet itself is deleted. The OCR job below reads the
		/// whole page for capitals and digits and keeps the space, which gives "INVOICE 42".
		/// </summary>
		[Fact]
		public void BarcodeAndOcrTextNameFilesAndFolders()
		{
			string pages = TestPages.NewFolder();
			TestPages.Barcode(pages, "page1", "BOX1", BarcodeFormat.QR_CODE);
			TestPages.Barcode(pages, "page2", "INV-1");
			TestPages.Barcode(pages, "page3", "BOX2", BarcodeFormat.QR_CODE);
			TestPages.Barcode(pages, "page4", "INV-2");
			string saved = TestPages.NewFolder();
			ProjectInfo job = SeparatedJob(saved, QrSeparator(), true);
			FileNamingScheme scheme = new FileNamingScheme();
			BarcodeCharacterNamingItem folder = new BarcodeCharacterNamingItem(true);
			folder.BarcodeSettings.TargetType = BarcodeType.QR;
			BarcodeCharacterNamingItem file = new BarcodeCharacterNamingItem();
			file.BarcodeSettings.TargetType = BarcodeType.CODE128;
			scheme.Add(folder);
			scheme.Add(file);
			job.ScanProfile.SaveSettings.FileNamingScheme = scheme;

			Assert.Equal(ProjectResultCode.Success, TestJobs.Run(job, pages));
			Assert.Equal(new[] { "BOX1/INV-1.pdf", "BOX2/INV-2.pdf" }, TestJobs.Files(saved));

			string ocrPages = TestPages.NewFolder();
			TestPages.Text(ocrPages, "page1", "INVOICE 42");
			string ocrSaved = TestPages.NewFolder();
			ProjectInfo ocrJob = TestJobs.NewJob(ocrSaved, SaveFormat.JPEG);
			OcrCharacterNamingItem ocr = new OcrCharacterNamingItem();
			ocr.OcrSettings.DetectAllArea = true;
			ocr.OcrSettings.TargetCharacter = OcrTargetCharacter.CapitalAlphabet | OcrTargetCharacter.Numeric;
			ocrJob.ScanProfile.SaveSettings.FileNamingScheme = new FileNamingScheme();
			ocrJob.ScanProfile.SaveSettings.FileNamingScheme.Add(ocr);

			Assert.Equal(ProjectResultCode.Success, TestJobs.Run(ocrJob, ocrPages));
			Assert.Equal(new[] { "INVOICE 42.jpg" }, TestJobs.Files(ocrSaved));
		}

		/// <summary>
		/// Without DetectAllArea the OCR item reads only its default area. Text drawn with the
		/// helper's extra argument of 800 is still found there and names the file.
		/// </summary>
		[Fact]
		public void TextInTheDefaultAreaNamesTheFile()
		{
			string pages = TestPages.NewFolder();
			TestPages.Text(pages, "page1", "LOWER 7", 800);
			string saved = TestPages.NewFolder();
			ProjectInfo job = TestJobs.NewJob(saved, SaveFormat.JPEG);
			OcrCharacterNamingItem ocr = new OcrCharacterNamingItem();
			ocr.OcrSettings.TargetCharacter = OcrTargetCharacter.CapitalAlphabet | OcrTargetCharacter.Numeric;
			job.ScanProfile.SaveSettings.FileNamingScheme = new FileNamingScheme();
			job.ScanProfile.SaveSettings.FileNamingScheme.Add(ocr);

			Assert.Equal(ProjectResultCode.Success, TestJobs.Run(job, pages));
			Assert.Equal(new[] { "LOWER 7.jpg" }, TestJobs.Files(saved));
		}

		/// <summary>
		/// The second page has no barcode, so the window is asked once, with a
		/// BarcodeFilterSetting. Answering Cancel ends the run with OperationCanceledException, and
		/// nothing is saved, not even the first page.
		/// </summary>
		[Fact]
		public void MissingBarcodeAsksTheConfirmationWindow()
		{
			string pages = TestPages.NewFolder();
			TestPages.Barcode(pages, "page1", "INV-1");
			TestPages.Text(pages, "page2", "No barcode");
			string saved = TestPages.NewFolder();
			ProjectInfo job = TestJobs.NewJob(saved, SaveFormat.JPEG);
			BarcodeCharacterNamingItem barcode = new BarcodeCharacterNamingItem();
			barcode.BarcodeSettings.ShowConfirmationDialog = true;
			job.ScanProfile.SaveSettings.FileNamingScheme.Add(barcode);
			TestCallback callback = new TestCallback() { Answer = DialogResult.Cancel };

			Assert.Throws<OperationCanceledException>(() => TestJobs.Run(job, pages, callback));
			Assert.Equal(1, callback.Confirmations);
			Assert.IsType<BarcodeFilterSetting>(callback.ConfirmedSetting);
			Assert.Empty(TestJobs.Files(saved));
		}
	}
}

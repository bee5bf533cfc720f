/*
 * Checks how settings are written to and read back from ini-style files: a whole job with its scan
 * and save settings, passwords in an earlier stored form, separation filters, the ini reader
 * itself, loader defaults, scanner capability files, driver profiles, device entries and the
 * action table. Most tests build settings in code, save them to a fresh folder and compare a
 * reloaded copy field by field. Others write a small ini text by hand and check what the loaders
 * make of it.
 */
using System;
using System.IO;
using System.Linq;
using DocumentCapture;
using DocumentCapture.Scanner;
using Xunit;

namespace DocumentCaptureCore.Tests
{
	public class SettingsTests
	{
		/// <summary>
		/// Sets nearly every part of a job to a value other than its default, so any field that
		/// Save or Load loses shows up as a failed compare.
		/// </summary>
		[Fact]
		public void ProjectInfoSavedAndLoadedKeepsTheJob()
		{
			string dir = TestPages.NewFolder();
			string file = Path.Combine(dir, "job.ini");
			ProjectInfo job = new ProjectInfo() { Name = "Invoices", Description = "Monthly", Id = 7, DeleteFileAfterSent = true, OrderHint = 3 };
			job.Action = new ActionProject() { Uid = Guid.NewGuid(), TypeId = Guid.NewGuid() };
			ScanSetting scan = job.ScanProfile;
			scan.DocumentSource = DocumentSource.DuplexADF;
			scan.ResolutionIndex = ResolutionIndex.Custom;
			scan.Resolution = 400;
			scan.ShowConfirmation = true;
			scan.CustomDSData = "[ScanSettings]\r\nDualImage=1\r\n";

			SaveSetting save = scan.SaveSettings;
			save.Format = SaveFormat.PDF;
			save.TargetFolderIndex = TargetFolderIndex.Custom;
			save.TargetFolder = dir;
			save.FileNamingScheme = new FileNamingScheme();
			// A folder item made of the text "Batch" and a two-digit counter that starts at 5,
			// which renders as Batch05 after reload.
			FixedStringCharacterNamingItem folder = new FixedStringCharacterNamingItem("Batch", true);
			folder.Add(new CounterCharacterNamingItem(2, 5));
			save.FileNamingScheme.Add(folder);
			save.FileNamingScheme.Add(new DateTimeCharacterNamingItem(DateTime.Now, false, DateFormat.YYYY_MM_DD, TimeFormat.HHMMSS));
			save.FileNamingScheme.Add(new FixedStringCharacterNamingItem("scan", false));
			// Four digits starting at 12 render as 0012.
			save.FileNamingScheme.Add(new CounterCharacterNamingItem(4, 12));
			BarcodeCharacterNamingItem barcode = new BarcodeCharacterNamingItem();
			barcode.BarcodeSettings.TargetType = BarcodeType.QR;
			barcode.BarcodeSettings.MaxTextLength = 40;
			save.FileNamingScheme.Add(barcode);
			save.JobSeparationSettings.UseJobSeparation = true;
			save.JobSeparationSettings.DeleteSeparatorPage = true;
			OcrFilterSetting ocr = new OcrFilterSetting();
			ocr.OcrSettings.Language = OcrLanguage.LNG_1BYTE_FR;
			save.JobSeparationSettings.AddFilter(ocr);
			save.FileFormatSettings.SetData(SaveFormat.PDF, "OpenEncryptPassword", "secret");
			scan.SaveSettings2 = new SaveSetting() { Format = SaveFormat.TIFF, TargetFolderIndex = TargetFolderIndex.Custom, TargetFolder = dir };
			// The second save setting gets only a blank-page filter, which must come back as a
			// BlankPageFilterSetting at index 0.
			scan.SaveSettings2.JobSeparationSettings.AddFilter(new BlankPageFilterSetting());

			// Save writes the job file and, beside it, a file named by the job's Uid with the .scp
			// extension. The PDF password must not appear in that file as plain text.
			job.Save(file);
			string scanFile = Path.Combine(dir, job.Uid + ".scp");
			Assert.True(File.Exists(scanFile));
			Assert.DoesNotContain("secret", File.ReadAllText(scanFile));

			ProjectInfo loaded = new ProjectInfo(file, false);
			Assert.Equal(7, loaded.Id);
			Assert.Equal(job.Uid, loaded.Uid);
			Assert.Equal("Invoices", loaded.Name);
			Assert.Equal("Monthly", loaded.Description);
			Assert.Equal(job.Action.Uid, loaded.Action.Uid);
			Assert.Equal(job.Action.TypeId, loaded.Action.TypeId);
			Assert.True(loaded.DeleteFileAfterSent);
			Assert.Equal(3, loaded.OrderHint);
			// The test never sets ProjectTypeMask; the loaded job reports 3.
			Assert.Equal(3, loaded.ProjectTypeMask);

			ScanSetting loadedScan = loaded.ScanProfile;
			Assert.Equal(DocumentSource.DuplexADF, loadedScan.DocumentSource);
			// The resolution was custom, so the value is read through GetResolutionValue with the
			// loaded index and must still be 400.
			Assert.Equal(400, loadedScan.GetResolutionValue(loadedScan.ResolutionIndex));
			Assert.True(loadedScan.ShowConfirmation);
			Assert.True(loadedScan.IsMultiStream);
			Assert.Equal(SaveFormat.PDF, loadedScan.SaveSettings.Format);
			Assert.Equal(dir, loadedScan.SaveSettings.GetSaveFolder());
			Assert.Equal(SaveFormat.TIFF, loadedScan.SaveSettings2.Format);
			Assert.IsType<BlankPageFilterSetting>(loadedScan.SaveSettings2.JobSeparationSettings.GetItem(0));

			FileNamingScheme scheme = loadedScan.SaveSettings.FileNamingScheme;
			Assert.Equal(5, scheme.Count);
			Assert.True(scheme.GetItem(0).IsDirectory);
			Assert.Equal("Batch05", scheme.GetItem(0).ToString());
			DateTimeCharacterNamingItem date = (DateTimeCharacterNamingItem) scheme.GetItem(1);
			Assert.Equal(DateFormat.YYYY_MM_DD, date.DateFormat);
			Assert.Equal(TimeFormat.HHMMSS, date.TimeFormat);
			Assert.Equal("scan", ((FixedStringCharacterNamingItem) scheme.GetItem(2)).NameString);
			Assert.Equal("0012", scheme.GetItem(3).ToString());
			BarcodeSetting loadedBarcode = ((BarcodeCharacterNamingItem) scheme.GetItem(4)).BarcodeSettings;
			Assert.Equal(BarcodeType.QR, loadedBarcode.TargetType);
			Assert.Equal(40, loadedBarcode.MaxTextLength);

			JobSeparationSetting separation = loadedScan.SaveSettings.JobSeparationSettings;
			Assert.True(separation.UseJobSeparation);
			Assert.True(separation.DeleteSeparatorPage);
			Assert.Equal(OcrLanguage.LNG_1BYTE_FR, ((OcrFilterSetting) separation.GetItem(0)).OcrSettings.Language);
			// The password reads back as plain text from the .scp, even though the file holds no
			// plain copy of it.
			Assert.Equal("secret", loadedScan.SaveSettings.FileFormatSettings.GetData(SaveFormat.PDF, "OpenEncryptPassword", string.Empty));

			// Driver data cleared and saved again stays cleared.
			loadedScan.CustomDSData = null;
			loaded.Save(file);
			Assert.Null(new ProjectInfo(file, false).ScanProfile.CustomDSData);

			// DeleteProjectFile removes the job file, its .scp and everything else that the saves
			// created, leaving the folder empty.
			loaded.DeleteProjectFile();
			Assert.Empty(Directory.GetFileSystemEntries(dir));
		}

		/// <summary>
		/// A job given by a bare file name is read and written relative to the current directory,
		/// which is switched to the test folder and restored in finally.
		/// </summary>
		[Fact]
		public void ProjectSavedByABareFileNameKeepsItsFilesBesideIt()
		{
			string dir = TestPages.NewFolder();
			File.WriteAllText(Path.Combine(dir, "app.ini"), "[Launch]\r\nActionID=900\r\n[Event_Launch_Win]\r\nReg=\r\nPath=app.exe\r\n");
			string workingFolder = Environment.CurrentDirectory;
			Environment.CurrentDirectory = dir;
			try {
				// The hand-written job has a launch section with an ActionID of 900 and a Windows
				// launch path. Neither the loaded job nor its copy reports a valid action.
				ProjectInfo app = new ProjectInfo("app.ini", false);
				Assert.False(app.IsActionValid);

				ProjectInfo copy = new ProjectInfo(app) { Name = "Copy" };
				Assert.False(copy.IsActionValid);
				// Saving the copy creates, in the current directory, a folder named by its Uid
				// that holds String.def, plus a Uid.scp file. The copy keeps the launcher's exe
				// name.
				copy.Save("copy.ini");
				Assert.True(File.Exists(Path.Combine(dir, copy.Uid.ToString(), "String.def")));
				Assert.True(File.Exists(Path.Combine(dir, copy.Uid + ".scp")));
				ProjectInfo loaded = new ProjectInfo("copy.ini", false);
				Assert.Equal("Copy", loaded.Name);
				Assert.Equal("app.exe", loaded.AppExeName);
			} finally {
				Environment.CurrentDirectory = workingFolder;
			}
		}

		/// <summary>
		/// The .scp is written in an earlier form, with SecureKeyMethod=0, and GetData must still
		/// return its passwords as the plain values asserted. Saving again rewrites the section in
		/// the current form. The changed password reads back as set, and the untouched one keeps
		/// its value but not its earlier stored text. The SecureKeyMethod=0 line is gone.
		/// </summary>
		[Fact]
		public void PasswordsOfAnEarlierDesFileStayReadable()
		{
			string file = Path.Combine(TestPages.NewFolder(), "earlier.scp");
			File.WriteAllText(file, "[Save.FileFormatSettings.PDF]\r\nOpenEncryptPassword=FHvH1SYC6KQ=\r\nSecureKeyMethod=0\r\nPrivilegesEncryptPassword=PnMmXr8g5d0=\r\n");
			FileFormatSetting setting = new FileFormatSetting(file, "Save");
			Assert.Equal("opener", setting.GetData(SaveFormat.PDF, "OpenEncryptPassword", null));

			setting.SetData(SaveFormat.PDF, "OpenEncryptPassword", "new");
			setting.Save(file, "Save");
			FileFormatSetting reloaded = new FileFormatSetting(file, "Save");
			Assert.Equal("new", reloaded.GetData(SaveFormat.PDF, "OpenEncryptPassword", null));
			Assert.Equal("owner", reloaded.GetData(SaveFormat.PDF, "PrivilegesEncryptPassword", null));
			Assert.DoesNotContain("PnMmXr8g5d0=", File.ReadAllText(file));
			Assert.DoesNotContain("SecureKeyMethod=0", File.ReadAllText(file));
		}

		/// <summary>
		/// Three filters of different types are saved and loaded back in order, each as its own
		/// type with its settings: combined barcode type flags, area and confirmation flags, OCR
		/// characters and length, and the blank-page level. The factory returns null for an unknown
		/// type id and builds the matching class for a known one.
		/// </summary>
		[Fact]
		public void JobSeparationSettingKeepsEachFilterType()
		{
			string file = Path.Combine(TestPages.NewFolder(), "separation.ini");
			JobSeparationSetting setting = new JobSeparationSetting() { UseJobSeparation = true, DeleteBacksideOfSeparator = true };
			BarcodeFilterSetting barcode = new BarcodeFilterSetting();
			barcode.BarcodeSettings.TargetType = BarcodeType.CODE39 | BarcodeType.ITF;
			barcode.BarcodeSettings.DetectAllArea = false;
			barcode.BarcodeSettings.ShowConfirmationDialog = true;
			OcrFilterSetting ocr = new OcrFilterSetting();
			ocr.OcrSettings.TargetCharacter = OcrTargetCharacter.Numeric;
			ocr.OcrSettings.MaxTextLength = 50;
			setting.AddFilter(barcode);
			setting.AddFilter(ocr);
			setting.AddFilter(new BlankPageFilterSetting() { DetectionLevel = BlankPageDetectionLevel.High });

			setting.Save(file);
			JobSeparationSetting loaded = new JobSeparationSetting(file);

			Assert.True(loaded.UseJobSeparation);
			Assert.True(loaded.DeleteBacksideOfSeparator);
			Assert.Equal(3, loaded.FilterCount);
			BarcodeSetting loadedBarcode = ((BarcodeFilterSetting) loaded.GetItem(0)).BarcodeSettings;
			Assert.Equal(BarcodeType.CODE39 | BarcodeType.ITF, loadedBarcode.TargetType);
			Assert.False(loadedBarcode.DetectAllArea);
			Assert.True(loadedBarcode.ShowConfirmationDialog);
			OcrSetting loadedOcr = ((OcrFilterSetting) loaded.GetItem(1)).OcrSettings;
			Assert.Equal(OcrTargetCharacter.Numeric, loadedOcr.TargetCharacter);
			Assert.Equal(50, loadedOcr.MaxTextLength);
			Assert.Equal(BlankPageDetectionLevel.High, ((BlankPageFilterSetting) loaded.GetItem(2)).DetectionLevel);

			Assert.Null(SeparationFilterFactory.Create(Guid.NewGuid()));
			Assert.IsType<BlankPageFilterSetting>(SeparationFilterFactory.Create(new BlankPageFilterSetting().TypeId));
		}

		/// <summary>
		/// Sections and keys match without regard to case, and the spaces around '=' don't stop
		/// "Width = 8.5" from reading as 8.5. A value that doesn't parse, such as "x1", gives the
		/// default. Only the first '=' splits a line, so "key=a=b" gives "a=b". Keys come back in
		/// file order. A missing section gives the default value or no keys.
		/// </summary>
		[Fact]
		public void IniDocumentReadsWindowsIniText()
		{
			IniDocument doc = new IniDocument();
			doc.CreateFromString("; comment\r\n[General]\r\nWidth = 8.5\r\nCount=12\r\nBad=x1\r\nkey=a=b\r\n[Other]\r\nZ=1\r\nA=2\r\n");

			Assert.Equal(8.5, doc.GetValueAsDouble("general", "WIDTH", 0));
			Assert.Equal(12, doc.GetValueAsInt("General", "Count", 0));
			Assert.Equal(-1, doc.GetValueAsInt("General", "Bad", -1));
			Assert.Equal(7u, doc.GetValueAsUint("General", "Missing", 7));
			Assert.Equal("a=b", doc.GetValueAsString("General", "key", null));
			Assert.Equal("none", doc.GetValueAsString("NoSection", "key", "none"));
			Assert.Equal(new[] { "Z", "A" }, doc.GetSectionKeys("Other"));
			Assert.Empty(doc.GetSectionKeys("NoSection"));

			doc.SetValueAsDouble("General", "Width", 0.25);
			doc.DeleteSection("Other");
			Assert.False(doc.HasSection("Other"));

			// Save and Load round-trip to the same text. Loading a file that doesn't exist leaves
			// an empty document and drops the earlier content.
			string file = Path.Combine(TestPages.NewFolder(), "doc.ini");
			doc.Save(file);
			IniDocument reloaded = new IniDocument();
			reloaded.Load(file);
			Assert.Equal(doc.ToString(), reloaded.ToString());
			Assert.Equal(0.25, reloaded.GetValueAsDouble("General", "Width", 0));

			reloaded.Load(Path.Combine(Path.GetDirectoryName(file), "missing.ini"));
			Assert.Equal(string.Empty, reloaded.ToString());
		}

		[Fact]
		public void MissingKeysGiveTheLoadersDefaults()
		{
			string file = Path.Combine(TestPages.NewFolder(), "empty.scp");
			// The file holds only a naming scheme that claims two items, and its one item entry
			// has a random TypeId.
			File.WriteAllText(file, "[File Naming Scheme]\r\nItemCount=2\r\n[FileName.Item0]\r\nTypeId=" + Guid.NewGuid() + "\r\n");

			// Every loader falls back to its defaults: 200 dpi, a paper width of 8.26, no second
			// save setting, the Documents folder, and no naming items, because an item of an
			// unknown type is dropped.
			ScanSetting scan = new ScanSetting(file);
			Assert.Equal(200, scan.Resolution);
			Assert.Equal(8.26f, scan.PaperWidth);
			Assert.Null(scan.SaveSettings2);
			Assert.Equal(TargetFolderIndex.Documents, scan.SaveSettings.TargetFolderIndex);
			Assert.Equal(0, scan.SaveSettings.FileNamingScheme.Count);

			// Reading a root key that the file lacks gives the barcode defaults of the whole area,
			// no target type and 30 characters. OCR defaults to a limited area and English.
			BarcodeSetting barcode = new BarcodeSetting(file, "Missing");
			Assert.True(barcode.DetectAllArea);
			Assert.Equal(BarcodeType.None, barcode.TargetType);
			Assert.Equal(30, barcode.MaxTextLength);
			OcrSetting ocr = new OcrSetting(file, "Missing");
			Assert.False(ocr.DetectAllArea);
			Assert.Equal(OcrLanguage.LNG_1BYTE_EN, ocr.Language);

			// An empty root key saves and loads the bare section.
			new BarcodeSetting() { TargetType = BarcodeType.QR }.Save(file);
			new OcrSetting() { Language = OcrLanguage.LNG_1BYTE_FR }.Save(file);
			Assert.Equal(BarcodeType.QR, new BarcodeSetting(file, string.Empty).TargetType);
			Assert.Equal(OcrLanguage.LNG_1BYTE_FR, new OcrSetting(file, string.Empty).Language);

			// A three-digit counter set to 1000 shows as 001, and a counter set to 0 reads back as
			// 1.
			CounterCharacterNamingItem counter = new CounterCharacterNamingItem(3, 1);
			counter.Counter = 1000;
			Assert.Equal("001", counter.ToString());
			counter.Counter = 0;
			Assert.Equal(1, counter.Counter);
		}

		[Fact]
		public void ScannerCapabilityFollowsItsFile()
		{
			string file = Path.Combine(TestPages.NewFolder(), "cap.ini");
			File.WriteAllText(file, "[DS-1]\r\nDocTable=1\r\nDuplexAuailable=2\r\nSimplexAdfAreaWidth=8.5\r\nSimplexAdfAreaHeight=14\r\n"
				+ "DocumentTableAreaWidth=8.5\r\nDocumentTableAreaHeight=11.7\r\nCapAutoColor=1\r\nADF.CapAutoDocumentSizeDetection=1\r\n"
				+ "CapOrientation=3\r\nCapAutoRotate=1\r\n");
			// The DS-1 keys yield the asserted lists of sources, areas, paper sizes, image types,
			// options and orientations. Only ADF offers AutoDetect among paper sizes, stitching
			// offers the three large sizes, and only Gray offers the three Enhance options.
			ScannerCapability capability = new ScannerCapability(file, "DS-1");

			Assert.Equal(new[] { DocumentSource.Auto, DocumentSource.Flatbed, DocumentSource.ADF, DocumentSource.DuplexADF }, capability.GetAvailableDocumentSources());
			Assert.Equal(new System.Drawing.SizeF(8.5f, 14f), capability.GetAvailableScanArea(DocumentSource.ADF));
			Assert.Equal(new[] { PaperSize.A4, PaperSize.Letter, PaperSize.Legal, PaperSize.A5, PaperSize.B5, PaperSize.A6, PaperSize.UserDefined, PaperSize.AutoDetect },
				capability.GetAvailablePaperSize(DocumentSource.ADF));
			Assert.DoesNotContain(PaperSize.AutoDetect, capability.GetAvailablePaperSize(DocumentSource.Flatbed));
			Assert.Equal(new[] { PaperSize.Tabloid, PaperSize.B4, PaperSize.A3 }, capability.GetAvailablePaperSize(DocumentSource.ADF_Stiching));
			Assert.Equal(new[] { ImageType.BW, ImageType.Gray, ImageType.Color, ImageType.Auto }, capability.GetAvailableImageTypes());
			Assert.Equal(new[] { ImageOption.Off, ImageOption.EnhanceRed, ImageOption.EnhanceGreen, ImageOption.EnhanceBlue }, capability.GetAvailableImageOptions(ImageType.Gray));
			Assert.Equal(new[] { ImageOption.Off }, capability.GetAvailableImageOptions(ImageType.Color));
			Assert.Equal(new[] { ScanOrientation.Portrait, ScanOrientation.Orientation_90, ScanOrientation.Auto }, capability.GetAvailableOrientation(null));

			// A model with no section gets no document sources, no Auto image type and the four
			// fixed orientations.
			ScannerCapability unknown = new ScannerCapability(file, "Other");
			Assert.Empty(unknown.GetAvailableDocumentSources());
			Assert.Equal(new[] { ImageType.BW, ImageType.Gray, ImageType.Color }, unknown.GetAvailableImageTypes());
			Assert.Equal(new[] { ScanOrientation.Portrait, ScanOrientation.Orientation_90, ScanOrientation.Orientation_180, ScanOrientation.Landscape }, unknown.GetAvailableOrientation(null));
		}

		/// <summary>
		/// A version 200 driver profile maps to a scan setting: Rotation=3 to Orientation_90, 300
		/// dpi to ResolutionIndex.Middle, source 3 to DuplexADF, preset 12 to Legal and image type
		/// 2 to Gray. SkewCorrection and MoireRemoval map to skew correction and descreening, and
		/// the absent TextEnhancement key maps to false.
		/// </summary>
		[Fact]
		public void DriverProfileBecomesAScanSetting()
		{
			string file = Path.Combine(TestPages.NewFolder(), "profile.ini");
			File.WriteAllText(file, "[Header]\r\nVersion=200\r\n[ScanSettings]\r\nRotation=3\r\nPageLayout=1\r\nResolution=300\r\nDocumentSource=3\r\n"
				+ "SizePresetIndex=12\r\nImageType=2\r\nBlankPageSkip=1\r\nSkewCorrection=1\r\nMoireRemoval=1\r\n");

			ScanSetting setting = MivolixScanProfile.LoadMivolixScanSetting(file);

			Assert.Equal(ScanOrientation.Orientation_90, setting.InputOrientation);
			Assert.Equal(ResolutionIndex.Middle, setting.ResolutionIndex);
			Assert.Equal(DocumentSource.DuplexADF, setting.DocumentSource);
			Assert.Equal(PaperSize.Legal, setting.PaperSize);
			Assert.Equal(ImageType.Gray, setting.ImageType);
			Assert.True(setting.BlankPageSkip);
			Assert.True(setting.CorrectDocumentSkew);
			Assert.True(setting.Descreening);
			Assert.False(setting.TextEnhancement);
		}

		/// <summary>
		/// The same updates are applied to a version 100 and a version 200 profile, which write
		/// different keys. Orientation goes to PageLayout or Rotation, and blank page skip is 2 or
		/// 1. Text enhancement is written as a TextEnhancement key only in version 100 and as an
		/// ImageOption of 1 only in version 200. Only version 200 drops the Marquee0 section.
		/// </summary>
		[Theory]
		[InlineData(100, "PageLayout", 2, 0)]
		[InlineData(200, "Rotation", 1, 1)]
		public void ProfileUpdatesWriteTheKeysOfTheirVersion(int version, string orientationKey, int blankPageSkip, int imageOption)
		{
			IniDocument doc = new IniDocument();
			doc.CreateFromString("[Header]\r\nVersion=" + version + "\r\n[ScanSettings]\r\nDocumentSource=1\r\nSizePresetIndex=3\r\nSizeScanAreaWidth=500\r\n[Marquee0]\r\nX=1\r\n");

			MivolixScanProfile.UpdateCustomData(doc, DocumentSource.ADF);
			// Letter replaces the custom scan area with preset 13, unit 1 and a page of 850 by
			// 1100, which is 8.5 by 11 inches in hundredths; SizeScanAreaWidth is reset to 0.
			MivolixScanProfile.UpdateCustomData(doc, PaperSize.Letter, null);
			MivolixScanProfile.UpdateCustomData(doc, ImageType.BW);
			MivolixScanProfile.UpdateCustomOrientation(doc, ScanOrientation.Orientation_90);
			MivolixScanProfile.UpdateCustomDataResolution(doc, 600);
			MivolixScanProfile.UpdateCustomDataSkewCorrection(doc, true);
			MivolixScanProfile.UpdateCustomDataBlankPageSkip(doc, true);
			MivolixScanProfile.UpdateTextEnhancement(doc, true);

			Assert.Equal(2, doc.GetValueAsInt("ScanSettings", "DocumentSource", -1));
			Assert.Equal(0, doc.GetValueAsInt("ScanSettings", "SizeScanAreaWidth", -1));
			Assert.Equal(version == 200, !doc.HasSection("Marquee0"));
			Assert.Equal(13, doc.GetValueAsInt("ScanSettings", "SizePresetIndex", -1));
			Assert.Equal(1, doc.GetValueAsInt("ScanSettings", "SizeUnit", -1));
			Assert.Equal(850, doc.GetValueAsInt("ScanSettings", "SizePageWidth", -1));
			Assert.Equal(1100, doc.GetValueAsInt("ScanSettings", "SizePageHeight", -1));
			Assert.Equal(3, doc.GetValueAsInt("ScanSettings", "ImageType", -1));
			Assert.Equal(3, doc.GetValueAsInt("ScanSettings", orientationKey, -1));
			Assert.Equal(600, doc.GetValueAsInt("ScanSettings", "Resolution", -1));
			Assert.Equal(1, doc.GetValueAsInt("ScanSettings", "SkewCorrection", -1));
			Assert.Equal(blankPageSkip, doc.GetValueAsInt("ScanSettings", "BlankPageSkip", -1));
			Assert.Equal(BlankPageDetectionLevel.Low, MivolixScanProfile.GetBlankPageSkipLevel(doc));
			Assert.Equal(version == 100 ? 1 : -1, doc.GetValueAsInt("ScanSettings", "TextEnhancement", -1));
			Assert.Equal(imageOption, doc.GetValueAsInt("ScanSettings", "ImageOption", 0));
			Assert.True(MivolixScanProfile.CreateFromIniDocument(doc).TextEnhancement);

			// With both turned off, the skip level reads back as Off, ImageOption is cleared to 0,
			// and the setting built from the document no longer has text enhancement.
			MivolixScanProfile.UpdateCustomDataBlankPageSkip(doc, false);
			MivolixScanProfile.UpdateTextEnhancement(doc, false);
			Assert.Equal(BlankPageDetectionLevel.Off, MivolixScanProfile.GetBlankPageSkipLevel(doc));
			Assert.Equal(0, doc.GetValueAsInt("ScanSettings", "ImageOption", 0));
			Assert.False(MivolixScanProfile.CreateFromIniDocument(doc).TextEnhancement);
		}

		/// <summary>
		/// The device entry is read from the section named by the model. ModifiedEvent 4294967295
		/// is uint.MaxValue, and model id 26, which is 1A in hex, gives a device folder ending in
		/// Model001A. A model with no section gets a model id of 0.
		/// </summary>
		[Fact]
		public void DeviceInfoIsCreatedFromItsSection()
		{
			IniDocument doc = new IniDocument();
			doc.CreateFromString("[DS-1]\r\nModelID=26\r\nButtonNum=3\r\nScannerType=2\r\nModelDependency=1\r\nModifiedEvent=4294967295\r\n"
				+ "ShortTranslation=DS\r\nEPSSetting=1\r\nDCUSupport=1\r\nDevInfAlias=DS-X\r\n");

			DeviceInfo device = DeviceInfo.Create("DS-1", doc);

			Assert.Equal(26, device.ModelId);
			Assert.Equal(3, device.EventCount);
			Assert.Equal(ScannerEventType.MFP_FixedEvent, device.EventType);
			Assert.True(device.ModelDependency);
			Assert.Equal(uint.MaxValue, device.ModifiedEventBit);
			Assert.Equal("DS", device.ShortTranslation);
			Assert.True(device.SupportMivolixScanSetting);
			Assert.True(device.DCUSupport);
			Assert.Equal("DS-X", device.DevInfAlias);
			Assert.EndsWith("Model001A", SpecialPath.GetDeviceDirectory(device));
			Assert.Equal(0, DeviceInfo.Create("DS-2", doc).ModelId);
		}

		/// <summary>
		/// The .adi gives the type id and the accepted types, and the caption comes from String.def
		/// in a folder beside the .adi that has the same name as the .adi. "pdf , Jpeg,Unknown"
		/// parses without regard to case or spaces and drops the unknown name, leaving PDF and
		/// JPEG.
		/// </summary>
		[Fact]
		public void ActionTableKeepsEachManagersActions()
		{
			string dir = TestPages.NewFolder();
			Guid typeId = Guid.NewGuid();
			string adi = Path.Combine(dir, "Mail.adi");
			File.WriteAllText(adi, "[Launch]\r\nTypeId=" + typeId + "\r\nAcceptableFileTypes=pdf , Jpeg,Unknown\r\nCanDeleteFile=1\r\n[Launch_Win]\r\nExtActionModule=Mail.dll\r\n");
			Directory.CreateDirectory(Path.Combine(dir, "Mail"));
			File.WriteAllText(Path.Combine(dir, "Mail", "String.def"), "[String]\r\nCaption=Send by mail\r\n");

			ActionStore store = new ActionStore(new[] { adi });
			ActionManager mail = store.GetAcionManager(typeId);
			Assert.Equal("Send by mail", mail.Name);
			Assert.Equal(new[] { SaveFormat.PDF, SaveFormat.JPEG }, mail.GetSupportedFileFormat());
			Assert.False(mail.IsSupported(SaveFormat.BMP));
			Assert.True(mail.CanDeleteFile);
			Assert.Equal(3, store.Item.Count());

			ActionProject first = new ActionProject() { Uid = Guid.NewGuid(), TypeId = typeId, Name = "To office" };
			ActionProject second = new ActionProject() { Uid = Guid.NewGuid(), TypeId = typeId, Name = "To home" };
			mail.SetActions(new[] { first, second });
			// Save writes each manager's actions to the table file. A new store over the same .adi
			// reads them back in order with their names. Asking for Guid.Empty gives a manager
			// with no actions.
			string table = Path.Combine(dir, "actionTable.ini");
			store.Save(table);

			ActionStore reloaded = new ActionStore(new[] { adi });
			reloaded.Load(table);
			ActionProject[] actions = reloaded.GetAcionManager(typeId).Actions.ToArray();
			Assert.Equal(new[] { first.Uid, second.Uid }, actions.Select(a => a.Uid));
			Assert.Equal(new[] { "To office", "To home" }, actions.Select(a => a.Name));
			Assert.Empty(reloaded.GetAcionManager(Guid.Empty).Actions);
		}

		/// <summary>
		/// A lone "*" gives every format, but next to a name it doesn't mean all, so "PDF,*" gives
		/// only PDF. An empty filter gives no formats. Names match without regard to case, and
		/// duplicates stay.
		/// </summary>
		[Fact]
		public void AcceptableFileTypesRules()
		{
			SaveFormat[] all = (SaveFormat[]) Enum.GetValues(typeof(SaveFormat));
			Assert.Equal(all, ActionManager.ParseAdiFileFormatFilter("*"));
			Assert.Equal(new[] { SaveFormat.PDF }, ActionManager.ParseAdiFileFormatFilter("PDF,*"));
			Assert.Empty(ActionManager.ParseAdiFileFormatFilter(string.Empty));
			Assert.Equal(new[] { SaveFormat.MultiTiff, SaveFormat.MultiTiff }, ActionManager.ParseAdiFileFormatFilter("multitiff,MultiTiff"));

			// A manager built from an empty path has Guid.Empty as its type id and supports every
			// format.
			ActionManager none = new ActionManager(string.Empty);
			Assert.Equal(Guid.Empty, none.TypeId);
			Assert.Equal(all, none.GetSupportedFileFormat());
		}
	}
}

/*
 * Runs a scan project end to end: scan pages, mark blank and duplex-back pages, split them into
 * jobs, encode the result files and hand them to a configured action. RunProject drives the flow
 * and picks ProcessFileStream or, for multi-stream profiles, ProcessDualFileStream. Each of these
 * runs DoJobSeparation, DoSave, CreateTargetFileInfo and DoAction in that order. Image properties
 * such as "IsBlank" and "Duplex.Backside" are written onto the image database before separation
 * runs. RunAction reuses the action step for files produced elsewhere, and PngEncoder writes each
 * queued image as a PNG.
 */
using DocumentCapture;
using Mivolix.Action;
using Mivolix.Imaging.Filter;
using Mivolix.Imaging.IO;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DocumentCaptureCore.Properties;
using System.Security.Permissions;

namespace DocumentCaptureCore
{
	public class JobRunnerImpl {
		/// <summary>
		/// Wraps each encoded file. When a save setting is given and the file's directory contains
		/// the save folder, it also stores the subfolder under DirectoryKey. Example: save folder
		/// C:\Scan and file C:\Scan\A\B\x.pdf give directory C:\Scan\A\B and store "A\B"; a file
		/// directly in C:\Scan stores nothing.
		/// </summary>
		public static List<TargetFileInfo> CreateTargetFileInfo(FileEncodeManager encodeManager, SaveSetting setting) {
			List<TargetFileInfo> targets = new List<TargetFileInfo>();
			foreach( string file in encodeManager.ResultFiles ) {
				TargetFileInfo info=new TargetFileInfo(file);
				if(setting != null) {
					string saveFolder = setting.GetSaveFolder();
					string savedDir = Path.GetDirectoryName(file);
					if(savedDir.Contains(saveFolder)) {
						string local = string.Empty;
						if(savedDir.Length > saveFolder.Length) {
							// The extra one skips the path separator that follows the save folder.
							local = savedDir.Substring(saveFolder.Length + 1, savedDir.Length - saveFolder.Length - 1);
						}
						if(!string.IsNullOrEmpty(local)) {
							info.SetProperty(DirectoryKey, local);
						}
					}
				}
				targets.Add(info);
			}
			return targets;
		}

		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public static ProjectResultCode RunProject(IntPtr parentWindowHandle, DeviceInfo device, ProjectInfo projectInfo, IProjectProgressCallback progressCallback, FileNameRequiredDelegate fileNameRequiredDelegate, bool isSilent) {
            List<string> scannedImages = null;
			// Must run before the profile is saved below, because it can switch the scanner's own
			// blank-page skip off in the profile.
			BlankPageDetectionLevel blankPageDetectionLevel = UpdateScannerBlankPageSkip(projectInfo);
			string saveProjectFile = Path.GetTempFileName();
			projectInfo.Save(saveProjectFile);
			// The project file is deleted whether scanning succeeds, reports busy or throws.
			try {
				ScanResult scanResult;
				scannedImages = DeviceRunner.DoScan(parentWindowHandle, device.DriverInfo.Name, projectInfo.ScanSettingFile, false, projectInfo.ScanProfile.ShowConfirmation, isSilent,out scanResult);
				if(scanResult == ScanResult.Busy) {
					return ProjectResultCode.ErrorScannerBusy;
				}
			} finally {
				projectInfo.DeleteProjectFile();
			}
			// A missing or empty image list ends the run before any device lookup or processing.
			if(scannedImages == null || scannedImages.Count == 0) {
				return ProjectResultCode.ErrorNoDocument;
            }

            if (device.ModelId == 0)
            {   // サーバーで実行するとデバイス情報が空になってしまったので、空なら再取得する
                IniDocument doc=new IniDocument();
                doc.Load(SpecialPath.DeviceInfoFile);
                DriverProperty driver=device.DriverInfo;
                // First fallback re-reads the device from the device-info INI file by driver name.
                // If the model is still 0, the registry is tried and the original driver info is
                // put back on the result. A registry failure is ignored and leaves the INI result.
                device = DeviceInfo.Create(device.DriverInfo.Name, doc);
                if(device.ModelId == 0)
                {
                    try
                    {
                        device = DeviceInfo.CreateFromRegistry(driver.Name);
                        device.DriverInfo = driver;
                    }
                    catch { }
                }
            }

			ProjectResultCode resultCode = ProjectResultCode.Success;
			if(projectInfo.ScanProfile.IsMultiStream) {
                List<string> scannedImages1 = new List<string>();
                List<string> scannedImages2 = new List<string>();
				// The two streams arrive interleaved, so even positions go to the first list and
				// odd ones to the second. Six images 0..5 become 0,2,4 and 1,3,5.
				for(int i = 0; i < scannedImages.Count; i++) {
					if(i % 2 == 0) {
						scannedImages1.Add(scannedImages[i]);
					} else {
						scannedImages2.Add(scannedImages[i]);
					}
				}

                // Both databases are disposed when processing ends, including when a canceled job
                // separation throws.
                using (InnerImageDB imageDb1 = new InnerImageDB(scannedImages1),
				                    imageDb2 = new InnerImageDB(scannedImages2)) {
					// Duplex marking and blank detection run per stream, so backside positions
					// count within each stream's own list.
					if( IsDuplex(projectInfo.ScanProfile) ) {
							SetDuplexBackside(imageDb1);
							SetDuplexBackside(imageDb2);
					}
					if(blankPageDetectionLevel != BlankPageDetectionLevel.Off) {
						SetBlankPage(imageDb1, blankPageDetectionLevel);
						SetBlankPage(imageDb2, blankPageDetectionLevel);
					}
					resultCode = GetResultCode(ProcessDualFileStream(device,
                                                                     projectInfo,
                                                                     progressCallback,
                                                                     fileNameRequiredDelegate,
                                                                     imageDb1,
                                                                     imageDb2));
				}
			} else {
				using (InnerImageDB imageDb=new InnerImageDB(scannedImages)) {
					if( IsDuplex(projectInfo.ScanProfile) ) {
							SetDuplexBackside(imageDb);
					}
					if(blankPageDetectionLevel != BlankPageDetectionLevel.Off) {
						SetBlankPage(imageDb, blankPageDetectionLevel);
					}
					resultCode = GetResultCode(ProcessFileStream(device,
                                                                 projectInfo,
                                                                 progressCallback,
                                                                 fileNameRequiredDelegate,
                                                                 imageDb));
				}
			}
			// In silent mode, a profile that asks for confirmation is reported as
			// ErrorIgnoreConfirmation even though processing succeeded.
			if(isSilent && projectInfo.ScanProfile.ShowConfirmation && resultCode == ProjectResultCode.Success) {
				return ProjectResultCode.ErrorIgnoreConfirmation;
			}
			return resultCode;
		}

		/// <summary>
		/// Applies only when the profile asks for blank-page skip and a save setting relies on
		/// barcode, OCR or blank-page separation. In that case the scanner-side skip is switched
		/// off in the profile and a software level is returned instead: Low, or the level read from
		/// CustomDSData, which is rewritten with its skip flag cleared. Otherwise the profile is
		/// untouched and Off is returned.
		/// </summary>
		static BlankPageDetectionLevel UpdateScannerBlankPageSkip(ProjectInfo projectInfo) {
			BlankPageDetectionLevel level = BlankPageDetectionLevel.Off;
			if(projectInfo.ScanProfile.BlankPageSkip && ShouldDisableBlankPageSkip(projectInfo.ScanProfile)) {
				level = BlankPageDetectionLevel.Low;
				if(projectInfo.ScanProfile.CustomDSData != null) {
					IniDocument doc = new IniDocument();
					doc.CreateFromString(projectInfo.ScanProfile.CustomDSData);
					level = DocumentCapture.Scanner.MivolixScanProfile.GetBlankPageSkipLevel(doc);
					DocumentCapture.Scanner.MivolixScanProfile.UpdateCustomDataBlankPageSkip(doc, false);
					projectInfo.ScanProfile.CustomDSData = doc.ToString();
				}
				projectInfo.ScanProfile.BlankPageSkip = false;
			}
			return level;
		}

		/// <summary>
		/// Checks both save settings, skipping any that are null; either one needing it is enough.
		/// </summary>
		static bool ShouldDisableBlankPageSkip(ScanSetting scanSetting) {
			bool ret=false;
			if(scanSetting.SaveSettings != null)
				ret |= ShouldDisableBlankPageSkip(scanSetting.SaveSettings);
			if(scanSetting.SaveSettings2 != null)
				ret |= ShouldDisableBlankPageSkip(scanSetting.SaveSettings2);
			return ret;
		}

		/// <summary>
		/// Returns true at the first barcode or OCR naming item, the first barcode or OCR
		/// separation filter, or when a separation filter of the blank-page type exists.
		/// </summary>
		static bool ShouldDisableBlankPageSkip(SaveSetting saveSetting) {
			for(int i = 0; i < saveSetting.FileNamingScheme.Count; i++) {
				if(saveSetting.FileNamingScheme.GetItem(i) is BarcodeCharacterNamingItem) {
					return true;
				}
				if(saveSetting.FileNamingScheme.GetItem(i) is OcrCharacterNamingItem) {
					return true;
				}
			}
			for(int i = 0; i < saveSetting.JobSeparationSettings.FilterCount; i++) {
				if(saveSetting.JobSeparationSettings.GetItem(i) is BarcodeFilterSetting) {
					return true;
				}
				if(saveSetting.JobSeparationSettings.GetItem(i) is OcrFilterSetting) {
					return true;
				}
			}
			// This instance only supplies the blank-page filter's TypeId for the lookup.
			BlankPageFilterSetting setting = new BlankPageFilterSetting();
			if( saveSetting.JobSeparationSettings.GetItem(setting.TypeId) != null) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Runs one blank-page filter over every image and sets "IsBlank" where the filter's first
		/// property carries "Text" data. A missing filter leaves all images unmarked. An error on
		/// one image is swallowed so the rest are still checked.
		/// </summary>
		static void SetBlankPage(InnerImageDB imageDb, BlankPageDetectionLevel detectionLevel) {
			BlankPageFilterSetting blankPageFilterSetting = new BlankPageFilterSetting() { DetectionLevel = detectionLevel };
			IImageFilter filter = blankPageFilterSetting.CreateFilter();
			if(filter == null) {
				return;
			}
			for(int i = 0; i < imageDb.ItemCount; i++) {
				try {
					Bitmap bitmap = imageDb.GetBitmap(i);
					if(bitmap != null) {
						filter.ProcessImage(bitmap);
						IImageProperty prop = filter.GetProperty(0);
						if(prop != null && prop.GetData("Text") != null) {
							imageDb.SetImageProperty( i, "IsBlank", true);
						}
					}
				} catch { }
			}
		}

		/// <summary>
		/// Marks every second image as a duplex back side, so four images flag positions 1 and 3.
		/// An odd count, such as five, leaves every image unmarked.
		/// </summary>
		static void SetDuplexBackside(IImageDatabase imageDb) {
			if(imageDb.ItemCount % 2 != 0) {
				return;
			}
			for(int i = 0; i < imageDb.ItemCount; ++i) {
				if(i % 2 == 1) {
					imageDb.SetImageProperty(i, "Duplex.Backside", true);
				}
			}
		}

		static bool IsDuplex(ScanSetting scanSetting) {
			return scanSetting.DocumentSource == DocumentSource.DuplexADF;
		}
		/// <summary>
		/// Maps the number of produced files to a result: zero means no document, any other count
		/// is success.
		/// </summary>
		static ProjectResultCode GetResultCode(int code) {
			if(code == 0) {
				return ProjectResultCode.ErrorNoDocument;
			}
			return ProjectResultCode.Success;
		}
		/// <summary>
		/// Separates and saves each stream with its own save settings, then sends the files of both
		/// streams to a single action run. A separation result other than OK on either stream
		/// throws OperationCanceledException before anything is saved. The second stream is
		/// separated only after the first is accepted. Returns the file count taken before any
		/// deletion.
		/// </summary>
		static int ProcessDualFileStream(DeviceInfo device, ProjectInfo pi, IProjectProgressCallback progressCallback, FileNameRequiredDelegate fileNameRequiredDelegate, InnerImageDB imageDb1, InnerImageDB imageDb2) {
			ProgressChangedEventHandler preProcessHandler = null;
			if(progressCallback != null) {
				preProcessHandler = progressCallback.PrefilterProgressChangedEvent;
			}
			IRecognitionResultWindow confirmationWindow = null;
			if(progressCallback != null) {
				confirmationWindow = progressCallback.ConfirmationUI;
			}

			if(DoJobSeparation(pi.ScanProfile.SaveSettings, preProcessHandler, imageDb1, confirmationWindow) != DialogResult.OK) {
				throw new OperationCanceledException();
			}
			if(DoJobSeparation(pi.ScanProfile.SaveSettings2, preProcessHandler, imageDb2, confirmationWindow) != DialogResult.OK) {
				throw new OperationCanceledException();
			}

			ProgressChangedEventHandler saveProgressHandler =null;
			if(progressCallback != null) {
				saveProgressHandler = progressCallback.SaveProgressChangedEvent;
			}
			FileEncodeManager resultManager = DoSave(device.ModelId, pi.Id, pi.ScanProfile.SaveSettings, saveProgressHandler, imageDb1, fileNameRequiredDelegate, 0);
			// Stream number 1 goes into the save registry name, distinguishing this stream from
			// the first stream's 0.
			FileEncodeManager resultManager2 = DoSave(device.ModelId, pi.Id, pi.ScanProfile.SaveSettings2, saveProgressHandler, imageDb2, fileNameRequiredDelegate, 1);

			List < TargetFileInfo > targets = CreateTargetFileInfo(resultManager, pi.ScanProfile.SaveSettings);
			targets.AddRange(CreateTargetFileInfo(resultManager2, pi.ScanProfile.SaveSettings2));
			ProgressChangedEventHandler actionProgressHandler=null;
			if(progressCallback != null) {
				actionProgressHandler = progressCallback.ActionProgressChangedEvent;
			}
			DoAction(device, pi, actionProgressHandler, targets);
			// Files are deleted after the action only when the project asks for it; a file that
			// cannot be deleted is left in place silently.
			if(pi.DeleteFileAfterSent) {
				foreach(IFileInfo file in targets) {
					try {
						File.Delete(file.FileName);
					} catch(Exception ) {
					}
				}
			}
			return targets.Count;
		}

		/// <summary>
		/// Single-stream counterpart of ProcessDualFileStream: separate, save, run the action,
		/// optionally delete the files, and return the file count.
		/// </summary>
		static int ProcessFileStream(DeviceInfo device, ProjectInfo pi, IProjectProgressCallback progressCallback, FileNameRequiredDelegate fileNameRequiredDelegate, InnerImageDB imageDb) {
			ProgressChangedEventHandler preProcessHandler = null;
			if(progressCallback != null) {
				preProcessHandler = progressCallback.PrefilterProgressChangedEvent;
			}
			IRecognitionResultWindow confirmationWindow = null;
			if(progressCallback != null) {
				confirmationWindow = progressCallback.ConfirmationUI;
			}

			if(DoJobSeparation(pi.ScanProfile.SaveSettings, preProcessHandler, imageDb, confirmationWindow) != DialogResult.OK) {
				throw new OperationCanceledException();
			}

			ProgressChangedEventHandler saveProgressHandler =null;
			if(progressCallback != null) {
				saveProgressHandler = progressCallback.SaveProgressChangedEvent;
			}

			FileEncodeManager resultManager = DoSave(device.ModelId, pi.Id, pi.ScanProfile.SaveSettings, saveProgressHandler, imageDb, fileNameRequiredDelegate, 0);
			List<TargetFileInfo> targets = CreateTargetFileInfo(resultManager, pi.ScanProfile.SaveSettings);
			// If no files are produced while separation removes separator pages, this is reported
			// as an image-processing error instead of a zero count.
			if(targets.Count == 0 && pi.ScanProfile.SaveSettings.JobSeparationSettings.UseJobSeparation && pi.ScanProfile.SaveSettings.JobSeparationSettings.DeleteSeparatorPage) {
				throw new ActionException(Resources.Message_Error_ImageProcess);
			}

			ProgressChangedEventHandler actionProgressHandler=null;
			if(progressCallback != null) {
				actionProgressHandler = progressCallback.ActionProgressChangedEvent;
			}
			DoAction(device, pi, actionProgressHandler, targets);
			if(pi.DeleteFileAfterSent) {
				foreach(IFileInfo file in targets) {
					try {
						File.Delete(file.FileName);
					} catch(Exception ) {
					}
				}
			}
			return targets.Count;
		}

		/// <summary>
		/// Builds the filter pair for one stream and returns the dialog result of running it. Only
		/// the first separation filter is used, and only when separation is on. Directory naming
		/// items are skipped. When several barcode or OCR items exist, the last one decides the
		/// recognition setting, and either setting can stay null.
		/// </summary>
		static DialogResult DoJobSeparation(SaveSetting saveSettings, ProgressChangedEventHandler preProcessHandler, InnerImageDB imageDb, IRecognitionResultWindow confirmationWindow) {
			JobSeparationFilterManager filterManager = new JobSeparationFilterManager(imageDb);
			IImageFilterSetting separatorFilterSetting = null;
			IImageFilterSetting recognitionSetting=null;
			JobSeparationSetting js=saveSettings.JobSeparationSettings;
			if(js.UseJobSeparation && js.FilterCount > 0) {
				separatorFilterSetting = js.GetItem(0);
			}
			for(int i = 0; i < saveSettings.FileNamingScheme.Count; i++) {
				INamingSchemeItem item = saveSettings.FileNamingScheme.GetItem(i);
				if(item.IsDirectory)
					continue;
				if(item is BarcodeCharacterNamingItem) {
					BarcodeFilterSetting bfs=new BarcodeFilterSetting(){ BarcodeSettings=((BarcodeCharacterNamingItem)item).BarcodeSettings }; 
					recognitionSetting = bfs;
				}
				if(item is OcrCharacterNamingItem) {
					OcrFilterSetting ofs=new OcrFilterSetting(){ OcrSettings=((OcrCharacterNamingItem)item).OcrSettings };
					recognitionSetting = ofs;
				}
			}
			if(preProcessHandler != null) {
				filterManager.ProgressChanged += preProcessHandler;
			}
			return filterManager.ProcessFilter(separatorFilterSetting, recognitionSetting, confirmationWindow);
		}

		/// <summary>
		/// Property key under which CreateTargetFileInfo stores a file's subfolder relative to the
		/// save folder.
		/// </summary>
		const string DirectoryKey="RelativeDir";

		/// <summary>
		/// Queues a reader for every image, then encodes them with the save setting. Disk-full and
		/// format IOExceptions, recognized by their Source text, get a message box. All exceptions
		/// are otherwise swallowed, so the manager is returned even after a failed save.
		/// </summary>
		static FileEncodeManager DoSave(int modelId, int projectId, SaveSetting saveSetting, ProgressChangedEventHandler saveProgressHandler, InnerImageDB innerDb, FileNameRequiredDelegate fileNameRequiredDelegate, int streamNumber) {
			FileEncodeManager manager = new FileEncodeManager();
			for(int i = 0; i < innerDb.ItemCount; i++) {
				manager.AddSourceFile(innerDb.GetImageReader(i));
			}
			if(saveProgressHandler != null) {
				manager.ProgressChanged += saveProgressHandler;
			}
			manager.SaveRegistryRoot = ProjectUtility.MakeSaveRegistryName(modelId, projectId, streamNumber);
			try {
				manager.Save(saveSetting, fileNameRequiredDelegate);
			} catch( IOException ioexcep ) {
				if(ioexcep.Source == "Disk Full") {			// ローカリゼーションしない（DocumentCaptureCoreからIOExceptionが來ることはない）
					MessageBox.Show(Resources.Message_DiskSpaceNoEnough, Resources.String_AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				if(ioexcep.Source == "Format Error") {
					MessageBox.Show(Resources.Message_FileFormatLimitation, Resources.String_AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			} catch( Exception ) {
			}
			return manager;
		}
		
		/// <summary>
		/// Loads action definitions from the *.adi files and points the store at the device's
		/// "actions" folder. With no action in the project nothing runs. An action that cannot be
		/// created throws ActionException after progress was reset to 0. Otherwise parameters and
		/// every target are added before DoAction is called.
		/// </summary>
		static void DoAction(DeviceInfo device, ProjectInfo pi, ProgressChangedEventHandler actionProgressHandler,List<TargetFileInfo> targets) {
			ActionStore actionStore=new ActionStore(Directory.GetFiles(SpecialPath.ActionExtensionsDir, "*.adi"));
			string deviceDir = Path.Combine(SpecialPath.GetDeviceDirectory(device), "actions");
			actionStore.Location = deviceDir;
			ActionProject ap=pi.Action;
			if(ap != null) {
				IAction a = actionStore.CreateAction(ap.TypeId, ap.Uid);
				if(actionProgressHandler != null)
					actionProgressHandler(a, new ProgressChangedEventArgs(0, null));		// ActionのProcessImageを開始する前に表示を0%にしないと最初のActionの20%が表示されない
				if(a == null) {
					throw new ActionException(Resources.Message_UnknownError);
				}

				if(a != null) {
					SetupActionParameter(pi, a);
					foreach(IFileInfo target in targets) {
						a.AddFile(target);
					}
					if(actionProgressHandler != null) {
						a.ProgressChanged += actionProgressHandler;
					}
					a.DoAction();
				}
			}
		}

		/// <summary>
		/// Copies every attached action property, skipping any key the action rejects. BaseFolder
		/// is set last, so it overrides an attached property with the same key.
		/// </summary>
		static void SetupActionParameter(ProjectInfo pi, IAction action) {
			string folderPath = GetSaveFolderPath(pi);
			foreach(string key in pi.AttachedActionPropertyKeys) {
				try {
					action.SetParameter(key, pi.GetAttachedActionProperty(key));
				} catch( Exception ) {
				}
			}
			try {
				action.SetParameter("BaseFolder", folderPath);
			} catch( Exception ) {
			}
		}

		/// <summary>
		/// Resolves the first save setting's target folder: the custom path, the user's Documents
		/// folder, or Pictures for any other index.
		/// </summary>
		static string GetSaveFolderPath(ProjectInfo pi) {
			string folderPath=string.Empty;
			if(pi.ScanProfile.SaveSettings.TargetFolderIndex == TargetFolderIndex.Custom) {
				folderPath = pi.ScanProfile.SaveSettings.TargetFolder;
			} else {
				if(pi.ScanProfile.SaveSettings.TargetFolderIndex == TargetFolderIndex.Documents) {
					folderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				} else {
					folderPath = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
				}
			}
			return folderPath;
		}

		/// <summary>
		/// Runs a stored action on caller-supplied files, with the store pointed at actionDir.
		/// Unlike DoAction, it sets no project parameters and resets progress with a null sender. A
		/// null actionProject does nothing.
		/// </summary>
		public static void RunAction(string actionDir, ActionProject actionProject, IFileInfo[] targets, ProgressChangedEventHandler actionProgressChanged) {
			ActionStore actionStore=new ActionStore(Directory.GetFiles(SpecialPath.ActionExtensionsDir, "*.adi"));
			actionStore.Location = actionDir;

			if(actionProject != null) {
				if(actionProgressChanged != null)
					actionProgressChanged(null, new ProgressChangedEventArgs(0, null));		// ActionのProcessImageを開始する前に表示を0%にしないと最初のActionの20%が表示されない
				IAction a = actionStore.CreateAction(actionProject.TypeId, actionProject.Uid);
				if(a == null) {
					throw new ActionException(Resources.Message_UnknownError);
				}

				if(a != null) {
					foreach(IFileInfo target in targets) {
						a.AddFile(target);
					}
					if(actionProgressChanged != null) {
						a.ProgressChanged += actionProgressChanged;
					}
					a.DoAction();
				}
			}
		}
	}

	/// <summary>
	/// Collects image readers through AddImage and writes one PNG per reader on Save.
	/// </summary>
	class PngEncoder : IFileEncoder2{
		bool cancelRequested=false;
		readonly List<IImageReader> files=new List<IImageReader>();
		readonly IImageWriterFactory writerFactory;

		public PngEncoder(IImageWriterFactory factory) {
			writerFactory = factory;
		}
		public void Cancel() {
			cancelRequested = true;
		}
		public event ProgressChangedEventHandler ProgressChanged;
		/// <summary>
		/// File names come from nameSource by position, and an empty name skips that image. Cancel
		/// takes effect at the next image. Progress is reported after each file as i*100/count, so
		/// four files give 0, 25, 50 and 75. An image that fails is neither reported nor added to
		/// nameStore.
		/// </summary>
		public void Save(IFileNameGenerator nameSource, IFileNameStore nameStore) {
			for(int i = 0; i < files.Count; i++) {
				string name = nameSource.CreateFileName(i);
				if(string.IsNullOrEmpty(name)) {
					continue;
				}
				try {
					if(cancelRequested)
						break;
					IImageReader reader = files[i];
					name += ".png";
					using(IImageWriter writer=writerFactory.CreateFileWriter(name, reader.Width, reader.Height, reader.PixelFormat,
						reader.HorizontalResolution, reader.VerticalResolution, reader.Palette)) {
						reader.SeekToBegin();
						byte[] line=new byte[reader.Width * 4];		// RGBA
						for(int j = 0, n = reader.Height; j < n; j++) {
							reader.ReadLine(line);
							writer.WriteLine(line);
						}
					}
					if(ProgressChanged != null) {
						ProgressChanged(null, new ProgressChangedEventArgs(i * 100 / files.Count, name));
					}
					nameStore.AddFileName(name);
				} catch( Exception ) {
					// ignore
				}
			}	
		}
		/// <summary>
		/// Encoder properties are accepted and ignored.
		/// </summary>
		public void SetEncoderProperty(string key, object value) {
		}
		public void AddImage(IImageReader reader) {
			files.Add(reader);
		}
	}
}

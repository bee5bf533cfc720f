/*
 * Saves a batch of scanned page images to files and records the paths written. Callers queue page
 * readers with AddSourceFile, then call Save, which walks the pages in order and feeds them to a
 * format encoder. When a job separator page is met, or a PDF or multi-page TIFF reaches
 * MultiPageMax pages, the current encoder is saved and a fresh one is created. The nested
 * FileNameGenerator turns a naming scheme, plus per-page barcode and OCR text, into unique output
 * paths and remembers which source page went to which file. Encoder progress is rescaled into
 * overall batch progress through the shared totalProgress and prevProgress fields.
 */
namespace DocumentCapture
{
	using DocumentCaptureCore;
	using Mivolix.Imaging.IO;
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Reflection;
	using System.Text;
	using System.Windows.Forms;
	using System.ComponentModel;

	public class FileEncodeManager : IFileNameStore
	{
		/// <summary>
		/// Created once by the constructors through CreateFactory; it stays null if the encoder
		/// assembly cannot be loaded.
		/// </summary>
		private IFileEncoderFactory2 factory;
		/// <summary>
		/// Page readers in the order they were added; a reader's index here is the "file index"
		/// used throughout Save.
		/// </summary>
		private List<IImageReader> sources = new List<IImageReader>();
		/// <summary>
		/// Pages actually handed to the current encoder; SavePages resets it to 0, and DoSave only
		/// advances directory counters when it is above 0.
		/// </summary>
		private int pageCount;
		/// <summary>
		/// Used as an ordered set of written paths; values are always empty strings.
		/// </summary>
		private Dictionary<string, string> fileNames = new Dictionary<string, string>();
		/// <summary>
		/// Fraction of the batch reached once the page being processed is done, e.g. 0.5 at page 2
		/// of 4.
		/// </summary>
		private double totalProgress;
		/// <summary>
		/// Fraction of the batch already written when the previous file was saved; encoder progress
		/// is mapped between this and totalProgress.
		/// </summary>
		private double prevProgress;
		/// <summary>
		/// Page limit for one PDF or multi-page TIFF file; IsMultiPageMax starts a new file once
		/// this many pages are queued.
		/// </summary>
		public const int MultiPageMax = 999;
		/// <summary>
		/// When set, it replaces the scheme from SaveSetting in SetupNamingEngine.
		/// </summary>
		private readonly FileNamingScheme customNameScheme;

		public event ProgressChangedEventHandler ProgressChanged;

		/// <summary>
		/// Yields every path reported through AddFileName, without duplicates.
		/// </summary>
		public IEnumerable<string> ResultFiles
		{
			get
			{
				foreach (string file in this.fileNames.Keys)
				{
					yield return file;
				}
			}
		}

		/// <summary>
		/// Passed to each non-PNG encoder as its "RegistryBase" property.
		/// </summary>
		public string SaveRegistryRoot { get; set; }

		public FileEncodeManager(FileNamingScheme customNameScheme)
		{
			this.InitializeEncoderFactory();
			this.SaveRegistryRoot = string.Format(CultureInfo.InvariantCulture, @"Software\Mivolix\Easy Photo Scan\CustomProject{0}", 0.ToString("D4", CultureInfo.InvariantCulture));
			this.customNameScheme = customNameScheme;
		}

		public FileEncodeManager()
		{
			this.InitializeEncoderFactory();
			this.SaveRegistryRoot = string.Format(CultureInfo.InvariantCulture, @"Software\Mivolix\Easy Photo Scan\CustomProject{0}", 0.ToString("D4", CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Returns the cached factory when one exists; otherwise it loads the encoder assembly from
		/// the directory of the running assembly and creates the factory by type name. IO,
		/// bad-image and type-load failures give null instead of throwing.
		/// </summary>
		protected virtual IFileEncoderFactory2 CreateFactory()
		{
			try
			{
				if (this.factory != null)
				{
					return this.factory;
				}

				var baseDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				var encoderLocation = Path.Combine(baseDir, "ImageEncoder2.dll");
				var assembly = Assembly.LoadFile(encoderLocation);
				return (IFileEncoderFactory2)assembly.CreateInstance("Mivolix.Imaging.IO.FileEncoderFactory2");
			}
			catch (IOException)
			{
				// you got some trouble with the encoders...
			}
			catch (BadImageFormatException)
			{
			}
			catch (TypeLoadException)
			{
			}

			return null;
		}

		private void InitializeEncoderFactory()
		{
			this.factory = this.CreateFactory();
		}

		/// <summary>
		/// Copies every encoder UI setting, converted to a string, into the stored settings for the
		/// current format.
		/// </summary>
		public static void SyncFromUI(SaveSetting setting, IFileEncoderUI encoderUI)
		{
			for (int i = 0; i < encoderUI.Settings.Count; i++)
			{
				string key = encoderUI.Settings.GetKey(i);

				object value = encoderUI.Settings.GetValue(key);

				setting.FileFormatSettings.SetData(setting.Format, key, value.ToString());
			}
		}

		/// <summary>
		/// Loads the stored settings for the current format back into the encoder UI, using each UI
		/// value as the default. Values are parsed by the UI value's type (int, bool or string); a
		/// stored value that fails to parse leaves the UI value as it was.
		/// </summary>
		public static void SyncToUI(SaveSetting setting, IFileEncoderUI encoderUI)
		{
			for (int i = 0; i < encoderUI.Settings.Count; i++)
			{
				string key = encoderUI.Settings.GetKey(i);

				object value = encoderUI.Settings.GetValue(key);

				string data = setting.FileFormatSettings.GetData(
						setting.Format, key, value.ToString());

				try
				{
					if (value is int)
					{
						encoderUI.Settings.SetValue(key, int.Parse(data, CultureInfo.InvariantCulture));
					}
					else if (value is bool)
					{
						encoderUI.Settings.SetValue(key, bool.Parse(data));
					}
					else if (value is string)
					{
						encoderUI.Settings.SetValue(key, data);
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// A page counts as a separator only when its "IsSeparator" property is a true bool and job
		/// separation is on.
		/// </summary>
		private static bool IsSeparator(SaveSetting setting, object oIsSeparator)
		{
			return oIsSeparator != null && oIsSeparator is bool && setting.JobSeparationSettings.UseJobSeparation && (bool)oIsSeparator;
		}

		/// <summary>
		/// fileIndex is the absolute source index, while pageIndex counts the pages queued for the
		/// current output file, skipped pages included. The naming engine lives for this one call,
		/// so its overwrite choice and per-directory counters hold across all files of the batch.
		/// </summary>
		public void Save(SaveSetting setting, FileNameRequiredDelegate fileNameRequired)
		{
			var encoder = this.CreateEncoder(setting);
			var fgn = this.SetupNamingEngine(setting);

			fgn.FileNameRequired += fileNameRequired;

			int fileIndex = 0;
			int pageIndex = 0;

			prevProgress = 0;

			var prevPageIsSeparator = false;

			for (; fileIndex < this.sources.Count; fileIndex++)
			{
				// With 4 sources, page 1 gives 0.5, so encoder progress during this page can reach
				// 50 percent.
				totalProgress = (fileIndex + 1) / (double)this.sources.Count;

				var isSeparator = false;

				var oIsSeparator = this.sources[fileIndex].GetProperty("IsSeparator");

				if(IsSeparator(setting, oIsSeparator))
				{
					isSeparator = true;
					// Pending pages are written first so that the separator begins a new file; a
					// separator with nothing pending does not create an empty file.
					if (pageIndex > 0)
					{
						encoder = SavePages(setting, encoder, fgn, fileIndex);
						pageIndex = 0;
					}
				}
				else if(IsMultiPageMax(setting, pageIndex))
				{
					encoder = SavePages(setting, encoder, fgn, fileIndex);
					pageIndex = 0;
				}

				prevPageIsSeparator = AddFileToEncoder(setting, encoder, fgn, fileIndex, pageIndex, prevPageIsSeparator, isSeparator);

				// Runs for skipped pages too, so page info indices line up with pageIndex.
				UpdateFilePropertyDatabase(fgn, fileIndex, pageIndex);

				pageIndex++;
			}

			// Writes the last group; with no sources pageIndex stays 0 and nothing is saved.
			if(pageIndex > 0)
			{
				encoder = SavePages(setting, encoder, fgn, fileIndex);
			}
		}

		/// <summary>
		/// Returns the new "previous page was a deleted separator" flag. A deleted separator sets
		/// it, an added page clears it, and a skipped blank page keeps it unchanged.
		/// </summary>
		private bool AddFileToEncoder(SaveSetting setting, IFileEncoder2 encoder, FileNameGenerator fgn, int fileIndex, int pageIndex, bool prevPageIsSeparator, bool isSeparator)
		{
			if (this.ShouldDeleteSeparatorPage(setting, isSeparator, fileIndex, prevPageIsSeparator))
			{
				fgn.SetSkipped(fileIndex, pageIndex);
				prevPageIsSeparator = true;
			}
			else if (this.IsBlankPage(fileIndex))
			{
				fgn.SetSkipped(fileIndex, pageIndex);
			}
			else
			{
				encoder.AddImage(this.sources[fileIndex]);
				this.pageCount++;
				prevPageIsSeparator = false;
			}

			return prevPageIsSeparator;
		}

		/// <summary>
		/// A page is skipped as blank only when its "IsBlank" property is a true bool and it
		/// carries no barcode or OCR text.
		/// </summary>
		private bool IsBlankPage(int fileIndex)
		{
			var reader = this.sources[fileIndex];
			var oIsBlank = reader.GetProperty("IsBlank");

			if(oIsBlank != null && oIsBlank is bool && (bool)oIsBlank == true)
			{
				return ShouldDeleteBlankPage(reader);
			}

			return false;
		}

		private static bool ShouldDeleteBlankPage(IImageReader reader)
		{
			// Blank pages that still carry recognized text are kept, because that text can drive
			// file and folder names.
			if (reader.GetProperty("File.Barcode.Text") != null ||
				reader.GetProperty("File.OCR.Text") != null ||
				reader.GetProperty("Folder.Barcode.Text") != null ||
				reader.GetProperty("Folder.OCR.Text") != null)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// The flag is true only when the previous page was itself removed as a separator, so a
		/// back side is dropped only after its removed front.
		/// </summary>
		private bool ShouldDeleteBacksideOfDuplexSeparator(SaveSetting setting, int fileIndex, bool prevPageIsSeparator)
		{
			return prevPageIsSeparator && this.IsBacksidePageOfDuplex(fileIndex) && setting.JobSeparationSettings.DeleteBacksideOfSeparator;
		}

		/// <summary>
		/// Copies the page's string-valued barcode and OCR properties into the naming engine under
		/// the current pageIndex; the numbered keys run from suffix 00 to 03, plus
		/// "File.OCR00.Text".
		/// </summary>
		private void UpdateFilePropertyDatabase(FileNameGenerator fgn, int fileIndex, int pageIndex)
		{
			for (int i = 0; i < 4; i++)
			{
				this.UpdateKey(fgn, fileIndex, pageIndex, string.Format(CultureInfo.InvariantCulture, "Folder.Barcode{0}.Text", i.ToString("D2", CultureInfo.InvariantCulture)));
			}

			this.UpdateKey(fgn, fileIndex, pageIndex, "Folder.Barcode.Text");

			this.UpdateKey(fgn, fileIndex, pageIndex, "Folder.OCR.Text");

			for (int i = 0; i < 4; i++)
			{
				this.UpdateKey(fgn, fileIndex, pageIndex, string.Format(CultureInfo.InvariantCulture, "File.Barcode{0}.Text", i.ToString("D2", CultureInfo.InvariantCulture)));
			}

			this.UpdateKey(fgn, fileIndex, pageIndex, "File.Barcode.Text");

			this.UpdateKey(fgn, fileIndex, pageIndex, "File.OCR.Text");

			this.UpdateKey(fgn, fileIndex, pageIndex, string.Format(CultureInfo.InvariantCulture, "File.OCR{0}.Text", 0.ToString("D2", CultureInfo.InvariantCulture)));
		}

		private bool ShouldDeleteSeparatorPage(SaveSetting setting, bool currentIsSeparator, int fileIndex, bool prevPageIsSeparator)
		{
			if (setting.JobSeparationSettings.UseJobSeparation && setting.JobSeparationSettings.DeleteSeparatorPage && currentIsSeparator)
			{
				return true;
			}

			if (this.ShouldDeleteBacksideOfDuplexSeparator(setting, fileIndex, prevPageIsSeparator))
			{
				return true;
			}

			return false;
		}


		/// <summary>
		/// Writes the queued pages, replaces the encoder for the next group and reports integer
		/// progress; with fileIndex 3 of 4 sources it reports 75.
		/// </summary>
		private IFileEncoder2 SavePages(SaveSetting setting, IFileEncoder2 encoder, FileNameGenerator fgn, int fileIndex)
		{
			// normally saves the encoder data and re-creates a encoder
			DoSave(encoder, fgn, fileIndex);

			encoder = this.CreateEncoder(setting);

			if (this.ProgressChanged != null)
			{
				var progress = (fileIndex * 100) / this.sources.Count;
				this.ProgressChanged(this, new ProgressChangedEventArgs(progress, null));
			}

			this.pageCount = 0;

			return encoder;
		}

		private bool IsBacksidePageOfDuplex(int fileIndex)
		{
			object oBackside = this.sources[fileIndex].GetProperty("Duplex.Backside");
			return oBackside is bool && (bool)oBackside;
		}

		private bool IsMultiPageMax(SaveSetting setting, int pageIndex)
		{
			return (setting.Format == SaveFormat.PDF || setting.Format == SaveFormat.MultiTiff) && pageIndex >= MultiPageMax;
		}

		/// <summary>
		/// Page info and skip marks are cleared after the save, and FileBaseIndex is moved to
		/// fileIndex so the next group's page 0 maps to this source index in outputFilenameDict.
		/// </summary>
		private void DoSave(IFileEncoder2 encoder, FileNameGenerator fgn, int fileIndex)
		{
			PrepareTime(fgn);

			// This manager is passed as the IFileNameStore, which is how written paths reach
			// AddFileName.
			encoder.Save(fgn, this);

			UpdateNamingScheme(fgn, this.pageCount > 0);

			fgn.ClearPageInfo();

			fgn.FileBaseIndex = fileIndex;

			this.prevProgress = fileIndex / (double)this.sources.Count;
		}

		/// <summary>
		/// Directory date-time items are refreshed before the save, so every file of one group uses
		/// the same folder time.
		/// </summary>
		private static void PrepareTime(FileNameGenerator fgn)
		{
			for (int i = 0; i < fgn.NamingScheme.Count; i++)
			{
				INamingSchemeItem item = fgn.NamingScheme.GetItem(i);
				if (item.IsDirectory && item is DateTimeCharacterNamingItem)
				{
					((DateTimeCharacterNamingItem)item).UpdateTime();
				}
			}
		}

		/// <summary>
		/// Maps the encoder's 0 to 100 percent onto the batch window; with prevProgress 0.5,
		/// totalProgress 1.0 and 50 percent reported, the result is 25 + 50 = 75.
		/// </summary>
		private void encoder_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			var progress = (int)((totalProgress - prevProgress) * e.ProgressPercentage) + (int)(prevProgress * 100);

			if (this.ProgressChanged != null)
			{
				this.ProgressChanged(this, new ProgressChangedEventArgs(progress, null));
			}
		}

		/// <summary>
		/// Only string values are stored; out-of-range indices and other types are ignored.
		/// </summary>
		private void UpdateKey(FileNameGenerator fgn, int fileIndex, int pageIndex, string key)
		{
			if (fileIndex < 0 || fileIndex >= this.sources.Count)
			{
				return;
			}

			object oValue = this.sources[fileIndex].GetProperty(key);
			if (oValue != null && oValue is string)
			{
				fgn.SetValue(pageIndex, key, oValue);
			}
		}

		/// <summary>
		/// Runs after each save: it clears file-level barcode and OCR text so the next file does
		/// not inherit it, and advances counters nested in directory fixed-string items when pages
		/// were written.
		/// </summary>
		private static void UpdateNamingScheme(FileNameGenerator fgn, bool updateCounter)
		{
			for (int i = 0; i < fgn.NamingScheme.Count; i++)
			{
				INamingSchemeItem item = fgn.NamingScheme.GetItem(i);
				if (item is BarcodeCharacterNamingItem && !item.IsDirectory)
				{
					((BarcodeCharacterNamingItem)item).SetText(string.Empty);
				}
				if (item is OcrCharacterNamingItem && !item.IsDirectory)
				{
					((OcrCharacterNamingItem)item).SetText(string.Empty);
				}
				if (updateCounter && item.IsDirectory && item is FixedStringCharacterNamingItem)
				{
					FixedStringCharacterNamingItem itemElement = (FixedStringCharacterNamingItem)item;
					for (int itemIndex = 0; itemIndex < itemElement.Count; itemIndex++)
					{
						if (itemElement.GetItem(itemIndex) is CounterCharacterNamingItem)
						{
							((CounterCharacterNamingItem)itemElement.GetItem(itemIndex)).Counter += 1;
						}
					}
				}
				if (item.IsDirectory && item is DateTimeCharacterNamingItem)
				{
					((DateTimeCharacterNamingItem)item).UpdateTime();
				}
			}
		}

		/// <summary>
		/// A new generator per Save call, so overwrite decisions and directory counters do not
		/// carry into the next batch.
		/// </summary>
		private FileNameGenerator SetupNamingEngine(SaveSetting setting)
		{
			var fgn = new FileNameGenerator();

			fgn.Format = setting.Format;

			string saveFolder = setting.GetSaveFolder();
			fgn.BaseDirectory = saveFolder;

			if (this.customNameScheme != null)
			{
				fgn.NamingScheme = this.customNameScheme;
			}
			else
			{
				fgn.NamingScheme = setting.FileNamingScheme;
			}

			return fgn;
		}

		/// <summary>
		/// A new encoder is built for every output file; non-PNG encoders get the stored format
		/// settings through the encoder UI and the registry base, and every encoder gets progress
		/// forwarding.
		/// </summary>
		private IFileEncoder2 CreateEncoder(SaveSetting setting)
		{
			IFileEncoder2 encoder = null;

			if (setting.Format == SaveFormat.PNG)
			{
				return this.CreatePngEncoder();
			}
			else
			{

				FileType type = GetFileType(setting.Format);

				encoder = this.factory.CreateEncoder(type);

				if (encoder != null)
				{
					var encoderUI = this.factory.CreateEncoderUI(type);

					if (encoderUI != null)
					{
						FileEncodeManager.SyncToUI(setting, encoderUI);

						encoder.SetEncoderProperty("FormatSettings", encoderUI.Settings);
					}

					encoder.ProgressChanged += this.encoder_ProgressChanged;
					encoder.SetEncoderProperty("RegistryBase", this.SaveRegistryRoot);
				}

				return encoder;
			}
		}

		private IFileEncoder2 CreatePngEncoder()
		{
			var encoder = new DocumentCaptureCore.PngEncoder(PngFactoryManager.Instance.Factory);
			encoder.ProgressChanged += encoder_ProgressChanged;
			return encoder;
		}

		/// <summary>
		/// Uses the cached factory; PNG maps to the BMP encoder UI through GetFileType.
		/// </summary>
		public IFileEncoderUI CreateEncoderUI(SaveFormat format)
		{
			var factory = this.CreateFactory();

			if (factory != null)
			{
				return factory.CreateEncoderUI(GetFileType(format));
			}

			return null;
		}

		/// <summary>
		/// Formats not listed fall back to Bmp.
		/// </summary>
		private static FileType GetFileType(SaveFormat format)
		{
			FileType type = FileType.Bmp;

			switch (format)
			{
				case SaveFormat.BMP:
				case SaveFormat.PNG:
					type = FileType.Bmp;
					break;

				case SaveFormat.PDF:
					type = FileType.Pdf;
					break;

				case SaveFormat.TIFF:
					type = FileType.Tiff;
					break;

				case SaveFormat.MultiTiff:
					type = FileType.MultiTiff;
					break;

				case SaveFormat.JPEG:
					type = FileType.Jpeg;
					break;
			}

			return type;
		}

		public void AddSourceFile(IImageReader reader)
		{
			this.sources.Add(reader);
		}

		public void AddFileName(string fileName)
		{
			if (!this.fileNames.ContainsKey(fileName))
			{
				this.fileNames.Add(fileName, string.Empty);
			}
		}

		/// <summary>
		/// Produces output paths for the pages of one file group at a time. Page info and skip
		/// marks are per group and reset by ClearPageInfo, while directory counters, output names
		/// and the overwrite choice last for the whole batch.
		/// </summary>
		private class FileNameGenerator : IFileNameGenerator
		{
			/// <summary>
			/// Last counter value used per output directory, so numbering continues across files
			/// saved to the same folder.
			/// </summary>
			private readonly Dictionary<string,int> directoryCounter = new Dictionary<string, int>();
			/// <summary>
			/// Barcode and OCR text per page index within the current group.
			/// </summary>
			private Dictionary<int, Dictionary<string, object>> pageInfoList = new Dictionary<int, Dictionary<string, object>>();
			/// <summary>
			/// Output path with extension per absolute source index; an empty string marks a
			/// skipped page.
			/// </summary>
			private readonly Dictionary<int, string> outputFilenameDict = new Dictionary<int, string>();
			private Dictionary<int, string> skippedPageDict = new Dictionary<int, string>();
			/// <summary>
			/// Overwrite choice; it is asked for at most once, while it is still None.
			/// </summary>
			private FileNameCreationMode creationMode;
			private string barcodeFolderText = string.Empty;
			private string ocrFolderText = string.Empty;

			public string BaseDirectory { get; set; }

			public int FileBaseIndex { get; set; }

			public SaveFormat Format { get; set; }

			public event FileNameRequiredDelegate FileNameRequired;

			public FileNamingScheme NamingScheme { get; set; }

			public void ClearPageInfo()
			{
				this.skippedPageDict = new Dictionary<int, string>();
				this.pageInfoList = new Dictionary<int, Dictionary<string, object>>();
				this.barcodeFolderText = string.Empty;
				this.ocrFolderText = string.Empty;
			}

			/// <summary>
			/// Returns the path without extension, or an empty string when the file must not be
			/// saved or naming failed. Without a naming scheme the name is "img" plus
			/// FileBaseIndex.
			/// </summary>
			public string CreateFileName(int pageIndex)
			{
				if (this.NamingScheme != null)
				{
					this.UpdateNamingScheme(pageIndex);

					try
					{
						string name = this.FindNewFileName();

						if (string.IsNullOrEmpty(name))
						{
							return string.Empty;
						}

						string path = Path.Combine(this.BaseDirectory, name);
						path = GetSafeEncodedStringForACP(path);

						string directory = Path.GetDirectoryName(path);
						if (!Directory.Exists(directory))
						{
							Directory.CreateDirectory(directory);
						}

						// Stored under the absolute source index, skipped pages accounted for, so
						// GetPageFileName can map source pages to files.
						this.outputFilenameDict[this.FileBaseIndex + this.GetActualPageIndex(pageIndex)] = path + SaveSetting.GetFileExtension(this.Format);
						return path;
					}
					catch (Exception)
					{
						return string.Empty;
					}
				}
				return Path.Combine(this.BaseDirectory, "img" + this.FileBaseIndex.ToString(CultureInfo.InvariantCulture));
			}

			private int GetActualPageIndex(int pageIndex)
			{
				// Walks the skipped indices in order; each one at or below the index reached so far
				// moves it on by one. With pages 0 and 2 skipped, pageIndex 1 maps to 3.
				int skip = 0;

				foreach (var index in skippedPageDict.Keys)
				{
					if(index <= skip + pageIndex)
					{
						skip++;
					}
				}

				return skip + pageIndex;
			}

			/// <summary>
			/// Round-trips the path through code page 0, the system default ANSI code page,
			/// replacing characters it cannot hold with "_".
			/// </summary>
			private static string GetSafeEncodedStringForACP(string path)
			{
				var encErrorHandler = new EncoderReplacementFallback("_");
				var decErrorHandler = DecoderFallback.ReplacementFallback;

				try
				{
					Encoding enc = Encoding.GetEncoding(0, encErrorHandler, decErrorHandler);
					byte[] arrByte = enc.GetBytes(path);
					path = enc.GetString(arrByte);
				}
				catch (EncoderFallbackException)
				{
				}

				return path;
			}

			/// <summary>
			/// With a file-level counter, "overwrite" means the counter ran out of free names;
			/// without one, it means the plain name already exists. When neither the callback nor
			/// the dialog sets a mode, the clashing name is returned unchanged.
			/// </summary>
			private string FindNewFileName()
			{
				string extension = SaveSetting.GetFileExtension(this.Format);

				CounterCharacterNamingItem counter = null;

				for (int i = 0; i < this.NamingScheme.Count; i++)
				{
					INamingSchemeItem item = this.NamingScheme.GetItem(i);
					// If the scheme holds several file-level counters, the last one is used.
					if(item is CounterCharacterNamingItem && !item.IsDirectory)
						counter = (CounterCharacterNamingItem)item;

					if (item is DateTimeCharacterNamingItem && !item.IsDirectory)
					{
						((DateTimeCharacterNamingItem)item).UseCurrentTime = true;
					}
				}

				bool overwrite = false;

				string name = this.NamingScheme.ToString();
				if (counter != null)
				{
					overwrite = FindNewFileNameWithCounter(extension, counter, ref name);
				}
				else
				{
					overwrite = File.Exists(Path.Combine(this.BaseDirectory, name + extension));
				}

				if (overwrite && this.creationMode == FileNameCreationMode.None)
				{
					using (var nameDlg = new FileNamePromptForm())
					{
						// The callback takes precedence; the dialog is shown only when no handler
						// is attached.
						if (this.FileNameRequired != null)
						{
							this.creationMode = this.FileNameRequired();
						}
						else if (nameDlg.ShowDialog() == DialogResult.OK)
						{
							this.creationMode = nameDlg.Mode;
						}
					}
				}

				if (overwrite && this.creationMode == FileNameCreationMode.DontSave)
				{
					return string.Empty;
				}

				if (overwrite && this.creationMode == FileNameCreationMode.Counter)
				{
					if (counter != null)
					{
						// The counter is set to its all-nines value, for example 999 for 3 digits.
						// The clashing name then carries a suffix through FindNewOverflowName.
						counter.Counter = (int)Math.Pow(10, counter.NumberOfDigit) - 1;
					}
					try
					{
						name = FindNewOverflowName(extension, name);
					}
					catch (Exception)
					{
						return string.Empty;
					}
				}

				if (overwrite && this.creationMode == FileNameCreationMode.Overwrite)
				{
					name = this.CreateOverwriteFileName(counter, name);
				}

				return name;
			}

			/// <summary>
			/// Continues the directory's counter, or starts at StartNumber, and adds one; with
			/// StartNumber 1 and no history the name uses 2.
			/// </summary>
			private string CreateOverwriteFileName(CounterCharacterNamingItem counter, string name)
			{
				if (counter != null)
				{
					string directoryName = Path.GetDirectoryName(Path.Combine(this.BaseDirectory, name));
					if (this.directoryCounter.ContainsKey(directoryName))
					{
						counter.Counter = this.directoryCounter[directoryName];
					}
					else
					{
						counter.Counter = counter.StartNumber;
					}

					counter.Counter++;
					this.directoryCounter[directoryName] = counter.Counter;
				}

				return this.NamingScheme.ToString();
			}

			/// <summary>
			/// Appends "_" and a new counter to a copy of the scheme and advances that counter
			/// until no file exists. It throws after Max tries, which FindNewFileName turns into
			/// "do not save".
			/// </summary>
			private string FindNewOverflowName(string extension, string name)
			{
				var originalCounter = new CounterCharacterNamingItem(4, 1);

				FileNamingScheme tempNamingScheme = (FileNamingScheme)this.NamingScheme.Clone();
				var fixedString = new FixedStringCharacterNamingItem("_", false);
				tempNamingScheme.Add(fixedString);
				tempNamingScheme.Add(originalCounter);
				name = tempNamingScheme.ToString();

				string checkFile = Path.Combine(this.BaseDirectory, name) + extension;
				int num = 0;
				while (File.Exists(checkFile))
				{
					num++;
					if (num >= originalCounter.Max)
					{
						throw new IndexOutOfRangeException();
					}
					originalCounter.Counter++;
					name = tempNamingScheme.ToString();
					checkFile = this.BaseDirectory + Path.DirectorySeparatorChar + name + extension;
				}

				return name;
			}

			/// <summary>
			/// The first name in a directory starts at StartNumber; later names resume one past the
			/// stored value. If the files for 1 and 2 exist, the loop stops at 3, stores 3, and the
			/// next call starts at 4. After Max tries, Max is stored and true is returned.
			/// </summary>
			private bool FindNewFileNameWithCounter(string extension, CounterCharacterNamingItem counter, ref string name)
			{
				var isExceedsMax = false;

				string directoryName = Path.GetDirectoryName(Path.Combine(this.BaseDirectory, name));
				if (this.directoryCounter.ContainsKey(directoryName))
				{
					counter.Counter = this.directoryCounter[directoryName];
					counter.Counter++;
				}
				else
				{
					counter.Counter = counter.StartNumber;
				}

				name = this.NamingScheme.ToString();
				string loopCheckFile = Path.Combine(this.BaseDirectory, name) + extension;
				int num = 0;
				while (File.Exists(loopCheckFile))
				{
					num++;
					if (num >= counter.Max)
					{
						isExceedsMax = true;
						this.directoryCounter[directoryName] = counter.Max;
						break;
					}

					counter.Counter++;
					name = this.NamingScheme.ToString();
					loopCheckFile = this.BaseDirectory + Path.DirectorySeparatorChar + name + extension;
				}

				if (!isExceedsMax)
				{
					this.directoryCounter[directoryName] = counter.Counter;
				}

				return isExceedsMax;
			}

			/// <summary>
			/// Folder text is looked up by the raw pageIndex, but file text by the index with
			/// skipped pages counted in.
			/// </summary>
			private void UpdateNamingScheme(int pageIndex)
			{
				string ocrFileName = string.Empty;
				string barcodeFileName = string.Empty;

				UpdateFolderNaming(pageIndex);
				var pageInfoDictionary = this.GetFileInfoDictionary(GetActualPageIndex(pageIndex));

				if(pageInfoDictionary != null)
				{
					if (pageInfoDictionary.ContainsKey("File.Barcode.Text"))
					{
						barcodeFileName = (string)pageInfoDictionary["File.Barcode.Text"];
					}

					if (pageInfoDictionary.ContainsKey("File.OCR.Text"))
					{
						ocrFileName = (string)pageInfoDictionary["File.OCR.Text"];
					}
				}

				for (int i = 0; i < this.NamingScheme.Count; i++)
				{
					var item = this.NamingScheme.GetItem(i);
					this.SetBarcodeText(barcodeFileName, item);
					this.SetOcrText(ocrFileName, item);
				}

				// Set after the texts so the scheme renders with this page's values.
				this.NamingScheme.SetPageIndex(pageIndex);
			}

			private Dictionary<string, object> GetFileInfoDictionary(int pageIndex)
			{
				Dictionary<string, object> pageInfoDictionary = null;
				if (this.pageInfoList.ContainsKey(pageIndex))
				{
					pageInfoDictionary = this.pageInfoList[pageIndex];
				}

				return pageInfoDictionary;
			}

			private void SetOcrText(string ocrFileName, INamingSchemeItem item)
			{
				if (item is OcrCharacterNamingItem)
				{
					var itemElement = (OcrCharacterNamingItem)item;
					// Directory items keep their earlier text when no folder text has been found
					// yet, so a folder name carries over to pages without a folder code.
					if (itemElement.IsDirectory && !string.IsNullOrEmpty(this.ocrFolderText))
					{
						itemElement.SetText(this.ocrFolderText);
					}

					if (!itemElement.IsDirectory)
					{
						itemElement.SetText(ocrFileName);
					}
				}
			}

			private void SetBarcodeText(string barcodeFileName, INamingSchemeItem item)
			{
				if (item is BarcodeCharacterNamingItem)
				{
					var itemElement = (BarcodeCharacterNamingItem)item;
					if (itemElement.IsDirectory && !string.IsNullOrEmpty(this.barcodeFolderText))
					{
						itemElement.SetText(this.barcodeFolderText);
					}

					if (!itemElement.IsDirectory)
					{
						itemElement.SetText(barcodeFileName);
					}
				}
			}

			/// <summary>
			/// Folder texts persist across pages until ClearPageInfo, changing only when a page
			/// supplies a new value.
			/// </summary>
			private void UpdateFolderNaming(int pageIndex)
			{
				Dictionary<string, object> pageInfoDictionary = null;
				if (this.pageInfoList.ContainsKey(pageIndex))
				{
					pageInfoDictionary = this.pageInfoList[pageIndex];
				}

				if (pageInfoDictionary != null)
				{
					if (pageInfoDictionary.ContainsKey("Folder.Barcode.Text"))
					{
						this.barcodeFolderText = (string)pageInfoDictionary["Folder.Barcode.Text"];
					}

					if (pageInfoDictionary.ContainsKey("Folder.OCR.Text"))
					{
						this.ocrFolderText = (string)pageInfoDictionary["Folder.OCR.Text"];
					}
				}
			}

			internal void SetValue(int pageIndex, string key, object value)
			{
				if (!this.pageInfoList.ContainsKey(pageIndex))
				{
					this.pageInfoList[pageIndex] = new Dictionary<string, object>();
				}

				this.pageInfoList[pageIndex][key] = value;
			}

			internal string GetPageFileName(int fileIndex)
			{
				if (this.outputFilenameDict.ContainsKey(fileIndex))
				{
					var fileName = this.outputFilenameDict[fileIndex];
					if(!string.IsNullOrEmpty(fileName))
					{
						return fileName;
					}
				}

				// FileEncodeManager may hold same file name in some pages
				// in such case, we must find the file name of the last index
				if (!IsSkippedFile(fileIndex))
				{
					// Walks back to the nearest earlier source index that has a name, which covers
					// later pages written into the same multi-page file.
					for (var index = fileIndex; index >= 0; index--)
					{
						if (this.outputFilenameDict.ContainsKey(index))
						{
							var fileName = this.outputFilenameDict[index];
							if (!string.IsNullOrEmpty(fileName))
							{
								return fileName;
							}
						}
					}
				}

				return string.Empty;
			}

			private bool IsSkippedFile(int fileIndex)
			{
				return this.outputFilenameDict.ContainsKey(fileIndex) && this.outputFilenameDict[fileIndex] == string.Empty;
			}

			/// <summary>
			/// pageIndex marks the page within the group for GetActualPageIndex; fileIndex marks
			/// the source page with an empty name for GetPageFileName.
			/// </summary>
			internal void SetSkipped(int fileIndex, int pageIndex)
			{
				this.skippedPageDict[pageIndex] = string.Empty;
				this.outputFilenameDict[fileIndex] = string.Empty;
			}
		}
	}
}

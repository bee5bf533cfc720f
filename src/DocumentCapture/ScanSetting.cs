using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace DocumentCapture
{
    /// <summary>
    /// Represents the settings when scanning. This maps all available properties in the twain driver
    /// </summary>
    public class ScanSetting
    {
        #region Initializer
        public ScanSetting()
        {
            // 8.27 x 11.69 inches is A4, matching PaperSize below and the A4 case in GetPaperArea.
            this.PaperWidth = 8.27f;
            this.PaperHeight = 11.69f;
            this.PaperSize = DocumentCapture.PaperSize.A4;
            this.ImageType = DocumentCapture.ImageType.Color;
            this.ResolutionIndex = DocumentCapture.ResolutionIndex.Middle;
            this.Resolution = 300;
            this.Orientation = ScanOrientation.Portrait;
            this.DocumentSource = DocumentCapture.DocumentSource.Auto;
            this.SaveSettings = new SaveSetting();
            this.Id = 0;
            // MivolixScanProfile has a private setter, so it can only be set here, in the copy
            // constructor or when loading.
            this.MivolixScanProfile = string.Empty;
            this.BWThreshold = 120;
        }

        /// <summary>
        /// Creates a copy of the specified setting
        /// </summary>
        /// <param name="setting"></param>
        public ScanSetting(ScanSetting setting)
        {
            // SaveSettings is copied into a new object so the copy and the source do not share it.
            // A null source throws here.
            this.SaveSettings = new SaveSetting(setting.SaveSettings);
            if (setting.SaveSettings2 != null)
            {
                // Save2 is optional
                this.SaveSettings2 = new SaveSetting(setting.SaveSettings2);
            }
                        
            this.PaperSize = setting.PaperSize;
            this.PaperWidth = setting.PaperWidth;
            this.PaperHeight = setting.PaperHeight;
            this.DriverUIVisible = setting.DriverUIVisible;
            this.ImageType = setting.ImageType;
            this.ResolutionIndex = setting.ResolutionIndex;
            this.Resolution = setting.Resolution;
            this.Orientation = setting.Orientation;
            this.InputOrientation = setting.InputOrientation;
            this.DocumentSource = setting.DocumentSource;
            this.MivolixScanProfile = setting.MivolixScanProfile;
            this.ProfileType = setting.ProfileType;
            this.Brightness = setting.Brightness;
            this.Contrast = setting.Contrast;
            this.BWThreshold = setting.BWThreshold;
            this.ImageOption = setting.ImageOption;
            this.ShowConfirmation = setting.ShowConfirmation;
            this.Unsharpmask = setting.Unsharpmask;
            this.TextEnhancement = setting.TextEnhancement;
            this.Descreening = setting.Descreening;
            this.CorrectDocumentSkew = setting.CorrectDocumentSkew;
            this.BlankPageSkip = setting.BlankPageSkip;
            this.RemovePunchHoles = setting.RemovePunchHoles;
            this.DoubleFeedDetection = setting.DoubleFeedDetection;
            // CustomDSData is copied, but ExtProfilePath is not, so a copy has no side-file path
            // until it is saved.
            this.CustomDSData = setting.CustomDSData;
        }

        /// <summary>
        /// Loads the setting from the specified file
        /// </summary>
        /// <param name="file"></param>
        public ScanSetting(string file)
        {
            // SaveSetting reads its own part of the same file.
            this.SaveSettings = new SaveSetting(file);

            IniDocument ini = new IniDocument();
            ini.Load(file);

            // SaveSettings2 stays null unless the file has a "Save2" section. Save writes it back
            // only when it is non-null.
            if (ini.HasSection(ScanSetting.Save2Key))
            {
                // Save2 is optional
                this.SaveSettings2 = new SaveSetting(file, ScanSetting.Save2Key);
            }

            // Defaults here differ from the parameterless constructor. For example, a missing
            // Resolution key gives 200 here but the constructor uses 300, and the fallback size is
            // 8.26 x 11.67 rather than 8.27 x 11.69.
            this.PaperSize = (PaperSize)ini.GetValueAsInt(ScanSetting.GeneralKey, "DocSize", 0);
            this.PaperWidth = (float)ini.GetValueAsDouble(ScanSetting.GeneralKey, "Width", 8.26);
            this.PaperHeight = (float)ini.GetValueAsDouble(ScanSetting.GeneralKey, "Height", 11.67);
            this.DriverUIVisible = ini.GetValueAsInt(ScanSetting.GeneralKey, "ShowUI", 0) != 0;
            this.ImageType = (ImageType)ini.GetValueAsInt(ScanSetting.GeneralKey, "ImageType", 0);
            this.ResolutionIndex = (ResolutionIndex)ini.GetValueAsInt(ScanSetting.GeneralKey, "QualityIndex", 0);
            this.Resolution = ini.GetValueAsInt(ScanSetting.GeneralKey, "Resolution", 200);
            this.Orientation = (ScanOrientation)ini.GetValueAsInt(ScanSetting.GeneralKey, "Orientation", 0);
            this.InputOrientation = (ScanOrientation)ini.GetValueAsInt(GeneralKey, "InputOrientation", 0);
            this.DocumentSource = (DocumentSource)ini.GetValueAsInt(GeneralKey, "DocSource", 0);
            this.MivolixScanProfile = ini.GetValueAsString(GeneralKey, "StrDocType", string.Empty);
            this.ProfileType = (ScanProfileType)ini.GetValueAsInt(GeneralKey, "DocType", 0);
            this.Brightness = ini.GetValueAsInt(ScanSetting.GeneralKey, "Brightness", 0);
            this.Contrast = ini.GetValueAsInt(ScanSetting.GeneralKey, "Contrast", 0);
            this.BWThreshold = ini.GetValueAsInt(ScanSetting.GeneralKey, "BWThreshold", 120);
            this.ImageOption = (ImageOption)ini.GetValueAsInt(ScanSetting.GeneralKey, "ImageOption", 0);
            this.ShowConfirmation = ini.GetValueAsInt(ScanSetting.GeneralKey, "ShowConfirmation", 0) != 0;
            this.Unsharpmask = ini.GetValueAsInt(ScanSetting.AdvancedKey, "UnsharpMask", 0) != 0;
            this.TextEnhancement = ini.GetValueAsInt(ScanSetting.AdvancedKey, "ADE", 0) != 0;
            this.Descreening = ini.GetValueAsInt(ScanSetting.AdvancedKey, "Descreen", 0) != 0;            
            this.CorrectDocumentSkew = ini.GetValueAsInt(ScanSetting.AdvancedKey, "CorrectDocumentSkew", 0) != 0;            
            this.BlankPageSkip = ini.GetValueAsInt(ScanSetting.AdvancedKey, "BlankPageSkip", 0) != 0;
            this.RemovePunchHoles = ini.GetValueAsInt(ScanSetting.AdvancedKey, "RemovePunchHoles", 0) != 0;
            this.DoubleFeedDetection = ini.GetValueAsInt(ScanSetting.AdvancedKey, "DoubleFeedDetection", 0) != 0;
            
            this.ExtProfilePath = ini.GetValueAsString(ScanSetting.AdvancedKey,"ExtProfilePath", string.Empty);
            // A bare file name is resolved against the folder of the settings file, matching the
            // file name Save writes. A path with a folder is used as written.
            if (!string.IsNullOrEmpty(this.ExtProfilePath))
            {
                string path = this.ExtProfilePath;
                if (string.IsNullOrEmpty(Path.GetDirectoryName(this.ExtProfilePath)))
                {
                    path = Path.Combine(Path.GetDirectoryName(file), this.ExtProfilePath);
                }
                this.LoadCustomDSData(path);
            }
        }
        #endregion

        #region Public Method

        /// <summary>
        /// Saves the setting to the specified file
        /// </summary>
        /// <param name="file"></param>
        public void Save(string file)
        {
            IniDocument ini = new IniDocument();
            ini.SetValueAsInt(ScanSetting.GeneralKey, "DocSize", (int)this.PaperSize);            
            // For a named size, the stored width and height are taken from the standard table
            // rather than from the properties. For example, Letter is always saved as 8.5 x 11.
            // UserDefined, or ShouldSkipPaperSizeUpdate set to true, keeps the values the user
            // entered.
            if (this.PaperSize != DocumentCapture.PaperSize.UserDefined &&
                !this.ShouldSkipPaperSizeUpdate)
            {
                RectangleF rectPaperSize = ScanSetting.GetPaperArea(this.PaperSize);

                ini.SetValueAsDouble(ScanSetting.GeneralKey, "Width", rectPaperSize.Width);
                ini.SetValueAsDouble(ScanSetting.GeneralKey, "Height", rectPaperSize.Height);
            }
            else
            {
                ini.SetValueAsDouble(ScanSetting.GeneralKey, "Width", this.PaperWidth);
                ini.SetValueAsDouble(ScanSetting.GeneralKey, "Height", this.PaperHeight);
            }
            
            ini.SetValueAsInt(ScanSetting.GeneralKey, "Version", ScanSetting.SettingVersion);
            ini.SetValueAsInt(ScanSetting.GeneralKey, "ShowUI", this.DriverUIVisible ? 1 : 0);
            ini.SetValueAsInt(ScanSetting.GeneralKey, "ImageType", (int)this.ImageType);
            ini.SetValueAsInt(ScanSetting.GeneralKey, "QualityIndex", (int)this.ResolutionIndex);
            ini.SetValueAsInt(ScanSetting.GeneralKey, "Resolution", this.Resolution);
            ini.SetValueAsInt(ScanSetting.GeneralKey, "Orientation", (int)this.Orientation);
            ini.SetValueAsInt(GeneralKey, "InputOrientation", (int)this.InputOrientation);
            ini.SetValueAsInt(ScanSetting.GeneralKey, "DocSource", (int)this.DocumentSource);
            ini.SetValueAsString(ScanSetting.GeneralKey, "StrDocType", this.MivolixScanProfile);
            ini.SetValueAsInt(ScanSetting.GeneralKey, "DocType", (int)this.ProfileType);
            ini.SetValueAsInt(ScanSetting.GeneralKey, "Brightness", this.Brightness);
            ini.SetValueAsInt(ScanSetting.GeneralKey, "Contrast", this.Contrast);
            ini.SetValueAsInt(ScanSetting.GeneralKey, "BWThreshold", this.BWThreshold);
            ini.SetValueAsInt(ScanSetting.GeneralKey, "ImageOption", (int)this.ImageOption);
            ini.SetValueAsInt(ScanSetting.GeneralKey, "ShowConfirmation", this.ShowConfirmation ? 1 : 0);
            ini.SetValueAsInt(ScanSetting.AdvancedKey, "UnsharpMask", this.Unsharpmask ? 1 : 0);
            ini.SetValueAsInt(ScanSetting.AdvancedKey, "ADE", this.TextEnhancement ? 1 : 0);
            ini.SetValueAsInt(ScanSetting.AdvancedKey, "Descreen", this.Descreening ? 1 : 0);
            ini.SetValueAsInt(ScanSetting.AdvancedKey, "CorrectDocumentSkew", this.CorrectDocumentSkew ? 1 : 0);
            ini.SetValueAsInt(ScanSetting.AdvancedKey, "BlankPageSkip", this.BlankPageSkip ? 1 : 0);
            ini.SetValueAsInt(ScanSetting.AdvancedKey, "RemovePunchHoles", this.RemovePunchHoles ? 1 : 0);
            ini.SetValueAsInt(ScanSetting.AdvancedKey, "DoubleFeedDetection", this.DoubleFeedDetection ? 1 : 0);
                                    
            // Only the bare name, "<settings file name>.ssf", is recorded, so the pair can be
            // moved together. The side file is written beside the settings file.
            this.ExtProfilePath = Path.GetFileNameWithoutExtension(file) + ".ssf";
            ini.SetValueAsString(ScanSetting.AdvancedKey, "ExtProfilePath", this.ExtProfilePath);
            // No side file is written when CustomDSData is empty, and one left from an earlier
            // save is deleted, but ExtProfilePath is still recorded. Loading tolerates the
            // missing file.
            this.SaveCustomDSData(Path.Combine(Path.GetDirectoryName(file), Path.GetFileNameWithoutExtension(file) + ".ssf"));

            // The ini file is written first, and SaveSettings then writes to the same file. If
            // that order were reversed, ini.Save could overwrite what SaveSettings wrote.
            ini.Save(file);
            this.SaveSettings.Save(file);

            if (SaveSettings2 != null)
            {
                this.SaveSettings2.Save(file, Save2Key);
            }

        }


        /// <summary>
        /// Loads the custom driver data from the specified profile file
        /// </summary>
        /// <param name="profilePath"></param>
        public void LoadCustomDSData(string profilePath)
        {
            // IO errors leave CustomDSData unchanged, and so does a missing file.
            try
            {
                if (!File.Exists(profilePath))
                {
                    return;
                }

                // Byte order marks take priority over the ANSI code page, matching the code page
                // SaveCustomDSData writes with.
                using (StreamReader sr = new StreamReader(profilePath, Encoding.Default, true))
                {
                    this.CustomDSData = sr.ReadToEnd();
                }
            }
            catch (IOException) 
            {}
        }

        /// <summary>
        /// Saves the custom driver data to the specified profile file
        /// </summary>
        /// <param name="profilePath"></param>
        private void SaveCustomDSData(string profilePath)
        {
            if (string.IsNullOrEmpty(this.CustomDSData))
            {
                File.Delete(profilePath);
                return;
            }

            try
            {                
                // The side file is overwritten, not appended to.
                using (StreamWriter sw = new StreamWriter(profilePath, false, Encoding.Default))
                {
                    sw.Write(this.CustomDSData);
                }
            }
            catch (IOException)
            { }
        }

        /// <summary>
        /// Gets the resolution value for the specified resolution index
        /// </summary>
        /// <param name="resolutionIndex"></param>
        /// <returns></returns>
        public int GetResolutionValue(ResolutionIndex resolutionIndex)
        {
            // Only Custom uses the stored Resolution value. Any unknown index falls back to 300.
            switch (resolutionIndex)
            {
                case ResolutionIndex.Custom:
                    return this.Resolution;

                case ResolutionIndex.High:
                    return 600;

                case ResolutionIndex.Low:
                    return 200;

                case ResolutionIndex.Middle:
                    return 300;

                default:
                    return 300;
            }

        }

        /// <summary>
        /// Gets the paper area in inches for the specified paper size
        /// </summary>
        /// <param name="paperSize"></param>
        /// <returns></returns>
        public static RectangleF GetPaperArea(PaperSize paperSize)
        {
            // Sizes are in inches, given as width x height in portrait. AutoDetect and any
            // unlisted size map to A4.
            switch (paperSize)
            {
                case PaperSize.A3:
                    return new RectangleF(0, 0, 11.69f, 16.54f);

                case PaperSize.A5:
                    return new RectangleF(0, 0, 5.83f, 8.27f);

                case PaperSize.A6:
                    return new RectangleF(0, 0, 4.13f, 5.83f);

                case PaperSize.AutoDetect:
                    return new RectangleF(0, 0, 8.27f, 11.69f);

                case PaperSize.B4:
                    return new RectangleF(0, 0, 10.12f, 14.33f);

                case PaperSize.B5:
                    return new RectangleF(0, 0, 7.17f, 10.12f);

                case PaperSize.Legal:
                    return new RectangleF(0, 0, 8.5f, 14f);

                case PaperSize.Letter:
                    return new RectangleF(0, 0, 8.5f, 11f);

                case PaperSize.Tabloid:
                    return new RectangleF(0, 0, 11f, 17f);

                case PaperSize.A4:
                default:
                    return new RectangleF(0, 0, 8.27f, 11.69f);
            }
        }

        /// <summary>
        /// Deletes the extra profile file of the setting
        /// </summary>
        /// <param name="basePath"></param>
        internal void DeleteSetting(string basePath)
        {
            if (!string.IsNullOrEmpty(this.ExtProfilePath))
            {
                string profilePath = this.ExtProfilePath;
                // A bare file name is resolved against basePath, just as the loading constructor
                // resolves it against the settings file's folder.
                if (string.IsNullOrEmpty(Path.GetDirectoryName(profilePath)))
                {
                    profilePath = Path.Combine(basePath, this.ExtProfilePath);
                }

                if (File.Exists(profilePath))
                {
                    File.Delete(profilePath);
                }
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets whether the setting is a multi-stream setting
        /// </summary>
        public bool IsMultiStream
        {
            get 
            {
                // The custom data is parsed as ini text on every call. Either DualImage or
                // DualImageOutput being non-zero under [ScanSettings] counts as multi-stream.
                if (string.IsNullOrEmpty(this.CustomDSData))
                {
                    return false;
                }

                IniDocument ini = new IniDocument();
                ini.CreateFromString(this.CustomDSData);
                return ini.GetValueAsInt("ScanSettings", "DualImage", 0) != 0 ||
                       ini.GetValueAsInt("ScanSettings", "DualImageOutput", 0) != 0;
            }            
        }

        /// <summary>
        /// Gets or sets whether to skip setting the paper size width and height properties
        /// </summary>
        public bool ShouldSkipPaperSizeUpdate
        {
            get;
            set;
        }


        /// <summary>
        /// Gets or sets extra profile path
        /// </summary>
        protected string ExtProfilePath
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the custom data
        /// </summary>
        public string CustomDSData
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Id of the setting
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the paper size
        /// </summary>
        public PaperSize PaperSize { get; set; }

        /// <summary>
        /// Gets or sets the paper width in inches
        /// </summary>
        public float PaperWidth { get; set; }

        /// <summary>
        /// Gets or sets the paper height in inches
        /// </summary>
        public float PaperHeight { get; set; }

        /// <summary>
        /// Gets or sets whether to shows the driver user interface when scanning
        /// </summary>
        public bool DriverUIVisible { get; set; }

        /// <summary>
        /// Gets or sets the image type for the scan
        /// </summary>
        public ImageType ImageType { get; set; }

        /// <summary>
        /// Gets or sets the resolution index
        /// </summary>
        public ResolutionIndex ResolutionIndex { get; set; }

        /// <summary>
        /// Gets or sets the resolution value used when the custom resolution index is selected
        /// </summary>
        public int Resolution { get; set; }

        /// <summary>
        /// Gets or sets the orientation
        /// </summary>
        public ScanOrientation Orientation { get; set; }

        /// <summary>
        /// Gets or sets the orientation of the document on the input tray
        /// </summary>
        public ScanOrientation InputOrientation { get; set; }

        /// <summary>
        /// Gets or sets document source
        /// </summary>
        public DocumentSource DocumentSource { get; set; }

        /// <summary>
        /// Gets or sets whether to use text enhancement
        /// </summary>
        public bool TextEnhancement { get; set; }

        /// <summary>
        /// Gets or sets whether to use descreening
        /// </summary>
        public bool Descreening { get; set; }

        /// <summary>
        /// Gets or sets whether to use unsharpmasking
        /// </summary>
        public bool Unsharpmask { get; set; }

        /// <summary>
        /// Gets or sets the save setting
        /// </summary>
        public SaveSetting SaveSettings { get; set; }

        /// <summary>
        /// Gets or sets the additional save setting
        /// </summary>
        public SaveSetting SaveSettings2 { get; set; }

        /// <summary>
        /// Gets or sets whether to remove punch holes
        /// </summary>
        public bool RemovePunchHoles { get; set; }

        /// <summary>
        /// Gets or sets whether to skip blank pages
        /// </summary>
        public bool BlankPageSkip { get; set; }

        /// <summary>
        /// Gets or sets whether to correct documents skew
        /// </summary>
        public bool CorrectDocumentSkew { get; set; }
        /// <summary>
        /// Gets or sets whether to use double feed detection
        /// </summary>
        public bool DoubleFeedDetection { get; set; }

        /// <summary>
        /// Gets the full document type name for epsonscan
        /// </summary>
        public string MivolixScanProfile { get; private set; }

        /// <summary>
        /// Gets or sets the profile type
        /// </summary>
        public ScanProfileType ProfileType { get; set; }

        /// <summary>
        /// Gets or sets the brightness value
        /// </summary>
        public int Brightness { get; set; }

        /// <summary>
        /// Gets or sets the contrast value
        /// </summary>
        public int Contrast { get; set; }

        /// <summary>
        /// Gets or sets the BW threshold value
        /// </summary>
        public int BWThreshold { get; set; }

        /// <summary>
        /// Gets or sets the image option
        /// </summary>
        public ImageOption ImageOption { get; set; }

        /// <summary>
        /// Gets or sets whether to show confirmation screen after scanning
        /// </summary>
        public bool ShowConfirmation { get; set; }
        
        #endregion

        #region Private Constants
        private const string GeneralKey = "General";
        private const string AdvancedKey = "Advanced";
        /// <summary>
        /// Written as "Version" on save. The loading constructor does not read it back.
        /// </summary>
        private const int SettingVersion = 2;
        private const string Save2Key = "Save2";
        #endregion
    }
}

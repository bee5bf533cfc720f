using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DocumentCapture
{
    /// <summary>
    /// Represents the capability that a scanner has, that the system would use to determine
    /// the available options to and behavior of the user interface.
    /// </summary>
    public class ScannerCapability
    {

        #region Constructor & Destructor

        /// <summary>
        /// Starts with all four orientations allowed, so an instance built without a settings file
        /// offers every orientation.
        /// </summary>
        public ScannerCapability()
        {
            SupportedOrientation = OrientationCapability.CAP_0
                | OrientationCapability.CAP_90
                | OrientationCapability.CAP_180
                | OrientationCapability.CAP_270;
        }

        /// <summary>
        /// Reads the capability of the specified device from the settings file
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="deviceName"></param>
        public ScannerCapability(string fileName, string deviceName)
        {
            // Same all-orientations start as the parameterless constructor. The "CapOrientation"
            // read at the end overwrites it, so it only matters if that read is removed.
            SupportedOrientation = OrientationCapability.CAP_0
                | OrientationCapability.CAP_90
                | OrientationCapability.CAP_180
                | OrientationCapability.CAP_270;

            // Every capability below comes from the section named by deviceName. A missing key
            // falls back to its default, so an absent section gives a scanner with no flatbed, no
            // feeder and no optional features.
            IniDocument ini = new IniDocument();
            ini.Load(fileName);

            this.FlatbedAvailable = 
                ini.GetValueAsInt(deviceName, "DocTable", 0) > 0;

            // The key is spelled "DuplexAuailable" and must match the settings file as written.
            // Renaming it would make every device read as having no feeder.
            int duplexAvailableValue = ini.GetValueAsInt(deviceName, "DuplexAuailable", 0);
            // One value carries two levels: 0 means no feeder, 1 means a simplex feeder only, and
            // 2 or more means a simplex and duplex feeder. A value of 2 sets both ADFAvailable and
            // DuplexAdfAvailable.
            this.ADFAvailable = duplexAvailableValue > 0;
            this.DuplexAdfAvailable = duplexAvailableValue > 1;

            // Areas are in inches, like GetPaperArea. The 1.0 default makes an unconfigured area 1
            // x 1 inch, which no listed paper size fits.
            this.AdfArea = new SizeF(
                (float)ini.GetValueAsDouble(deviceName, "SimplexAdfAreaWidth", 1.0),
                (float)ini.GetValueAsDouble(deviceName, "SimplexAdfAreaHeight", 1.0)
                );

            this.DuplexAdfArea = new SizeF(
                (float)ini.GetValueAsDouble(deviceName, "DuplexAdfAreaWidth", 1.0),
                (float)ini.GetValueAsDouble(deviceName, "DuplexAdfAreaHeight", 1.0)
                );

            this.FlatbedArea = new SizeF(
                (float)ini.GetValueAsDouble(deviceName, "DocumentTableAreaWidth", 1.0),
                (float)ini.GetValueAsDouble(deviceName, "DocumentTableAreaHeight", 1.0)
                );

            this.MaxResolution = ini.GetValueAsInt(deviceName, "MaxRes", 1200);
            this.MinResolution = ini.GetValueAsInt(deviceName, "MinRes", 50);

            this.SupportAutoColorDetection = 
                ini.GetValueAsInt(deviceName, "CapAutoColor", 0) != 0;

            // The plain key and its ".Type" variant are read into separate flags. Only the plain
            // flag decides whether AutoDetect appears in the paper size list.
            this.SupportADFAutoSizeDetection =
                ini.GetValueAsInt(deviceName, "ADF.CapAutoDocumentSizeDetection", 0) != 0;
            this.HWSupportADFAutoSizeDetection =
                ini.GetValueAsInt(deviceName, "ADF.CapAutoDocumentSizeDetection.Type", 0) != 0;

            this.SupportDocumentTableAutoSizeDetection =
                ini.GetValueAsInt(deviceName, "DocumentTable.CapAutoDocumentSizeDetection", 0) != 0;
            this.HWSupportDocumentTableAutoSizeDetection =
                ini.GetValueAsInt(deviceName, "DocumentTable.CapAutoDocumentSizeDetection.Type", 0) != 0;

            this.SupportBlankPageSkip =
                ini.GetValueAsInt(deviceName, "CapBlankPageSkip", 0) != 0;

            this.SupportPunchHoleRemoval =
                ini.GetValueAsInt(deviceName, "CapPunchHoleRemoval", 0) != 0;

            this.SupportSkewCorrection =
                ini.GetValueAsInt(deviceName, "CapSkewCorrection", 0) != 0;

            this.SupportDoubleFeedDetection =
                ini.GetValueAsInt(deviceName, "CapDoubleFeedDetection", 0) != 0;

            this.SupportColorDropout =
                ini.GetValueAsInt(deviceName, "CapColorDropout", 0) != 0;

            this.SupportCustomUI =
                ini.GetValueAsInt(deviceName, "CapCustomData", 0) != 0;

            this.SupportAutoRotate =
                ini.GetValueAsInt(deviceName, "CapAutoRotate", 0) != 0;

            // The value is a bit mask of OrientationCapability: bit 0 = 0°, bit 1 = 90°, bit 2 =
            // 180°, bit 3 = 270°. For example, 15 (1+2+4+8) allows all four, and 3 allows 0° and
            // 90° only.
            this.SupportedOrientation =
                (OrientationCapability)ini.GetValueAsInt(
                deviceName, 
                "CapOrientation", 
                15); // default value is all of the four orientation
        }

        #endregion

        #region Capability Check Method
        /// <summary>
        /// Gets the available image type supported by the system/scanner
        /// </summary>
        /// <returns></returns>
        public ImageType[] GetAvailableImageTypes()
        {
            List<ImageType> imageTypes = new List<ImageType>();
            // The list follows the declaration order of ImageType, so the UI order changes if the
            // enum is reordered.
            foreach (ImageType imageType in Enum.GetValues(typeof(ImageType)))
            {
                if (ImageType.Auto == imageType)
                {
                    // Auto color detection shows option only when scanner support auto color detection.    
                    if (this.SupportAutoColorDetection)
                    {
                        imageTypes.Add(imageType);
                    }
                }
                else
                {
                    // other image type options are always provided.
                    imageTypes.Add(imageType);                    
                }
            }            

            return imageTypes.ToArray();
        }

        
        /// <summary>
        /// Gets the available image options based on the specified image type
        /// </summary>
        /// <param name="imageType"></param>
        /// <returns></returns>
        public ImageOption[] GetAvailableImageOptions(ImageType imageType)
        {
            List<ImageOption> imageOptions;

            // Colour dropout is offered only for BW and Gray, and only when the scanner reports
            // CapColorDropout. Auto and Color offer only Off.
            switch (imageType)
            {
                case ImageType.Auto:
                    return new ImageOption[] { ImageOption.Off };

                case ImageType.BW:
                case ImageType.Gray:
                    if (this.SupportColorDropout)
                    {
                        imageOptions = new List<ImageOption>(
                        new ImageOption[] { 
                            ImageOption.Off, 
                            ImageOption.EnhanceRed, 
                            ImageOption.EnhanceGreen, 
                            ImageOption.EnhanceBlue,
                            ImageOption.DropoutRed,
                            ImageOption.DropoutGreen,
                            ImageOption.DropoutBlue});
                        return imageOptions.ToArray();
                    }
                    else
                    {
                        imageOptions = new List<ImageOption>(
                        new ImageOption[] { 
                            ImageOption.Off, 
                            ImageOption.EnhanceRed, 
                            ImageOption.EnhanceGreen, 
                            ImageOption.EnhanceBlue});
                        return imageOptions.ToArray();
                    }
                    
                case ImageType.Color:
                default:
                    return new ImageOption[] { ImageOption.Off };
            }
        }

        /// <summary>
        /// Gets the available area based on the specified source. Normally, it would return the <see cref="ScannerCapability.FlatbedArea"/>, <see cref="ScannerCapability.AdfArea"/>, or <see cref="ScannerCapability.DuplexAdfArea"/>
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public SizeF GetAvailableScanArea(DocumentSource source)
        {
            // Starts empty, so Auto on a scanner with no sources returns an empty size.
            SizeF size = Size.Empty;

            switch (source)
            {
                case DocumentSource.ADF:
                    return this.AdfArea;
                    
                case DocumentSource.DuplexADF:
                    return this.DuplexAdfArea;
                    
                case DocumentSource.Flatbed:
                    return this.FlatbedArea;
                    
                // Auto takes the largest area among the sources the scanner has, so paper sizes
                // that fit any one of them are offered.
                case DocumentSource.Auto:

                    if (this.FlatbedAvailable)
                    {
                        ProjectUtility.ReplaceIfLarge(ref size, this.FlatbedArea);
                    }

                    if (this.ADFAvailable)
                    {
                        ProjectUtility.ReplaceIfLarge(ref size, this.AdfArea);
                    }

                    if (this.DuplexAdfAvailable)
                    {
                        ProjectUtility.ReplaceIfLarge(ref size, this.DuplexAdfArea);
                    }

                    return size;
                    
                default:
                    // Any other source, including the carrier sheet and stitching sources, gets a
                    // fixed 12 x 12 inch area.
                    return new Size(12, 12);
            }
        }

        /// <summary>
        /// Gets the available paper size based on the specified source. This is computed based from available scan area
        /// </summary>
        /// <param name="source"> DocumentSource </param>
        /// <returns> available PaperSize </returns>
        public PaperSize[] GetAvailablePaperSize(DocumentSource source)
        {
            // The area is worked out once and reused for every paper size in the loop below.
            SizeF szAvailableArea = GetAvailableScanArea(source);

            List<PaperSize> psAvail = new List<PaperSize>();
            foreach (PaperSize ps in Enum.GetValues(typeof(PaperSize)))
            {
                // Stitching ignores the scan area and offers a fixed set of large sizes.
                if (source == DocumentSource.ADF_Stiching)
                {                        
                    // The default cap is A3, B4, and Tabloid, when carrier sheet is specified.
                    if (ps == PaperSize.A3 || ps == PaperSize.B4 || ps == PaperSize.Tabloid)
                    {
                        psAvail.Add(ps);
                    }
                }
                else
                {
                    // The returned area is the one passed in, since CreatePaperSizeList never
                    // changes it. The assignment keeps the loop working if that method ever
                    // adjusts the area.
                    szAvailableArea = CreatePaperSizeList(source, szAvailableArea, psAvail, ps);
                }
            }

            return psAvail.ToArray();
        }

        /// <summary>
        /// Create the list that contains all available PaperSize. 
        /// The Auto detect size is added when the scanner supports auto size detection for the source.
        /// </summary>
        /// <param name="source"> DocumentSource Auto, ADF, or Flatbed </param>
        /// <param name="szAvailableArea">available area that was computed before </param>
        /// <param name="psAvail">List<PaperSize> that added available PaperSize</param>
        /// <param name="ps"> The PaperSize that should be added into psAvail </param>
        /// <returns> The szAvailableArea that was calculated this time </returns>
        private SizeF CreatePaperSizeList(DocumentSource source, SizeF szAvailableArea, List<PaperSize> psAvail, PaperSize ps)
        {
            // MaxSize is never listed as a choice.
            if (PaperSize.MaxSize == ps)
            {
                return szAvailableArea;
            }

            if (PaperSize.AutoDetect == ps)
            {
                // For Auto, AutoDetect is offered when either the feeder or the flatbed can detect
                // size. The checks below do not match Auto, so it is added at most once.
                if (DocumentSource.Auto == source)
                {
                    if (this.SupportADFAutoSizeDetection || this.SupportDocumentTableAutoSizeDetection)
                    {
                        psAvail.Add(ps);
                    }                    
                }

                if (source == DocumentSource.ADF || source == DocumentSource.DuplexADF)
                {
                    if (this.SupportADFAutoSizeDetection)
                    {
                        psAvail.Add(ps);
                    }
                }
                else if (source == DocumentSource.Flatbed)
                {                    
                    if (this.SupportDocumentTableAutoSizeDetection)
                    {
                        psAvail.Add(ps);
                    }
                }
                else if (source == DocumentSource.ADF_Single_Carrier_Sheet
                    || source == DocumentSource.ADF_Duplex_Carrier_Sheet)
                {
                    if (this.SupportADFAutoSizeDetection)
                    {
                        psAvail.Add(ps);
                    }
                }
            }
            else if (source == DocumentSource.ADF_Single_Carrier_Sheet && ps == PaperSize.Legal)
            {
                return szAvailableArea;
            }
            else if (source == DocumentSource.ADF_Duplex_Carrier_Sheet && ps == PaperSize.Legal)
            {
                return szAvailableArea;
            }
            else
            {
                // Other sizes are offered when they fit the area. IsAlmostGreater allows 0.1 inch,
                // so that, for example, a 8.5 x 14 inch Legal fits an area stored as a slightly
                // smaller value.
                RectangleF rectPaperSize = ScanSetting.GetPaperArea(ps);
                if (ProjectUtility.IsAlmostGreater(szAvailableArea, rectPaperSize))
                {
                    psAvail.Add(ps);
                }
            }

            return szAvailableArea;
        }
        

        /// <summary>
        /// Gets the available document source supported by the scanner
        /// </summary>
        /// <returns></returns>
        public DocumentSource[] GetAvailableDocumentSources()
        {
            List<DocumentSource> item = new List<DocumentSource>();

            // Auto is offered only when there is a flatbed and some feeder to choose between.
            if (this.FlatbedAvailable)
            {
                if (this.DuplexAdfAvailable || this.ADFAvailable)
                {
                    item.Add(DocumentSource.Auto);
                }
            }

            if (this.FlatbedAvailable)
            {
                item.Add(DocumentSource.Flatbed);
            }

            // A duplex feeder also supports simplex, so both ADF entries are added.
            if (this.DuplexAdfAvailable)
            {
                item.Add(DocumentSource.ADF);
                item.Add(DocumentSource.DuplexADF);
            }
            else if (this.ADFAvailable)
            {
                item.Add(DocumentSource.ADF);
            }

            return item.ToArray();
        }

        /// <summary>
        /// Gets the available orientation supported by the scanner
        /// </summary>
        /// <param name="scanSetting"></param>
        /// <returns></returns>
        public ScanOrientation[] GetAvailableOrientation(ScanSetting scanSetting)
        {
            List<ScanOrientation> item = new List<ScanOrientation>();            

            // Stitching always offers Portrait and 90°, whatever the CapOrientation mask says. A
            // null setting is treated as not stitching.
            if (scanSetting != null && 
                scanSetting.DocumentSource == DocumentSource.ADF_Stiching)
            {
                item.Add(ScanOrientation.Portrait);
                item.Add(ScanOrientation.Orientation_90);
                if (this.SupportAutoRotate)
                {
                    item.Add(ScanOrientation.Auto);
                }                        
            }
            else
            {
                // Portrait is always offered. The CAP_0 bit is never checked.
                item.Add(ScanOrientation.Portrait);

                if ((this.SupportedOrientation & OrientationCapability.CAP_90) == OrientationCapability.CAP_90)
                {
                    item.Add(ScanOrientation.Orientation_90);
                }

                if ((this.SupportedOrientation & OrientationCapability.CAP_180) == OrientationCapability.CAP_180)
                {
                    item.Add(ScanOrientation.Orientation_180);
                }

                // A 270° capability is shown as Landscape.
                if ((this.SupportedOrientation & OrientationCapability.CAP_270) == OrientationCapability.CAP_270)
                {
                    item.Add(ScanOrientation.Landscape);
                }

                if (this.SupportAutoRotate)
                {
                    item.Add(ScanOrientation.Auto);
                }
            }

            return item.ToArray();
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets whether scanner support Duplex ADF
        /// </summary>
        public bool DuplexAdfAvailable { get; set; }

        /// <summary>
        /// Gets or sets whether scanner support ADF (simplex)
        /// </summary>
        public bool ADFAvailable { get; set; }

        /// <summary>
        /// Gets or sets whether scanner supports flatbed
        /// </summary>
        public bool FlatbedAvailable { get; set; }

        /// <summary>
        /// Gets or sets maximum resolution supported by the scanner
        /// </summary>
        public int MaxResolution { get; set; }

        /// <summary>
        /// Gets or sets minimum resolution supported by the scanner
        /// </summary>
        public int MinResolution { get; set; }

        /// <summary>
        /// Gets or sets the duplex ADF area supported by the scanner
        /// </summary>
        public SizeF DuplexAdfArea { get; set; }

        /// <summary>
        /// Gets or sets the ADF area supported by the scanner
        /// </summary>
        public SizeF AdfArea { get; set; }

        /// <summary>
        /// Gets or sets the scanning area of the scanner
        /// </summary>
        public SizeF FlatbedArea { get; set; }

        // for ADF keep settings
        public bool SupportADFAutoSizeDetection { get; set; }
        
        // for DocumentTable keep settings
        public bool SupportDocumentTableAutoSizeDetection { get; set; }

        // yes for SupportAutoColorDetection
        public bool SupportAutoColorDetection { get; set; }

        // yes for SupportSkewCorrection
        public bool SupportSkewCorrection { get; set; }

        // yes for SupportBlankPageSkip
        public bool SupportBlankPageSkip { get; set; }

        // yes for SupportPunchHoleRemoval
        public bool SupportPunchHoleRemoval { get; set; }

        // yes for SupportDoubleFeedDetection
        public bool SupportDoubleFeedDetection { get; set; }

        // yes for SupportColorDropout
        public bool SupportColorDropout { get; set; }

        // yes for SupportCustomUI
        public bool SupportCustomUI { get; set; }

        // yes for SupportAutoRotate
        public bool SupportAutoRotate { get; set; }

        // for hardware
        public bool HWSupportADFAutoSizeDetection { get; set; }

        // for hardware
        public bool HWSupportDocumentTableAutoSizeDetection { get; set; }

        // supported orientation
        private OrientationCapability SupportedOrientation { get; set; }

        #endregion

        #region OrientationCapability Enumeration

        /// <summary>
        /// Bit values must match the CapOrientation integer in the device settings file.
        /// </summary>
        [Flags]
        private enum OrientationCapability
        {
            CAP_0 = 1 << 0,
            CAP_90 = 1 << 1,
            CAP_180 = 1 << 2,
            CAP_270 = 1 << 3,
        }

        
        #endregion
    }
}

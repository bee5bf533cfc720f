/*
 * Translates between a driver scan profile held in an IniDocument and the application's
 * ScanSetting and enum values. Reading goes through CreateFromIniDocument, which pulls keys from
 * one settings section and converts each driver code with the Get* mapping methods. The Update*
 * methods go the other way and write single settings back into the same document. The Header
 * section's Version picks the key layout, and most readers and writers treat a version above 100
 * as the newer layout. Changing the document source or the paper preset also clears the stored
 * scan area.
 */
namespace DocumentCapture.Scanner
{
/// <summary>
/// Converts between MIVOLIX Scan2 profile data and scan settings.
/// </summary>
public sealed class MivolixScanProfile
{
	/// <summary>
	/// Section that holds every setting this class reads or writes; only the version comes from the
	/// Header section.
	/// </summary>
	private const string ScanSettingsKey = "ScanSettings";
	/// <summary>
	/// Creates a <see cref="ScanSetting" /> object from a supplied file, which must specify an Mivolix scan profile.
	/// </summary>
	/// <param name="fileName">Path to the Mivolix profile file.</param>
	/// <returns>The newly created object.</returns>
	public static ScanSetting LoadMivolixScanSetting(string fileName)
	{
		IniDocument document = new IniDocument();
		document.Load(fileName);
		
		return CreateFromIniDocument(document);
	}

	/// <summary>
	/// Creates a <see cref="ScanSetting" /> object from a supplied INI data structure.
	/// </summary>
	/// <param name="doc">The supplied INI data structure.</param>
	/// <returns>The newly created object.</returns>
	public static ScanSetting CreateFromIniDocument(IniDocument doc)
	{
		// A missing Version reads as 100. A non-numeric one makes int.TryParse set version to 0,
		// which every > 100 test also treats as the older layout.
		string versionString = doc.GetValueAsString("Header", "Version", "100");
		int version = 100;
		int.TryParse(versionString, out version);
		ScanSetting setting = new ScanSetting();
		setting.SaveSettings = new SaveSetting();
		// Flags are true only for positive values, so 0, negative and missing keys all give false.
		// BlankPageSkip holds 1 in newer profiles and a level from 1 to 4 in older ones, and both
		// read as on.
		setting.BlankPageSkip = doc.GetValueAsInt(ScanSettingsKey, "BlankPageSkip", 0) > 0;

		setting.CorrectDocumentSkew = doc.GetValueAsInt(ScanSettingsKey, "SkewCorrection", 0) > 0;
		setting.DoubleFeedDetection = doc.GetValueAsInt(ScanSettingsKey, "DoubleFeedDetection", 0) > 0;
		setting.RemovePunchHoles = doc.GetValueAsInt(ScanSettingsKey, "BindingHoleRemoval", 0) > 0;

		// Unknown codes become Color through GetImageType's default.
		setting.ImageType = GetImageType((MivolixScanImageType)doc.GetValueAsInt(ScanSettingsKey, "ImageType", 0));
		// Orientation is always Portrait here; the profile's rotation goes into InputOrientation
		// instead.
		setting.Orientation = ScanOrientation.Portrait;
		if (version > 100)
		{
			// Newer profiles store rotation under Rotation and older ones under PageLayout;
			// UpdateCustomOrientation writes the same key.
			setting.InputOrientation = GetOrientation((MivolixScanRotate)doc.GetValueAsInt(ScanSettingsKey, "Rotation", 0));
		}
		else
		{
			setting.InputOrientation = GetOrientation((MivolixScanRotate)doc.GetValueAsInt(ScanSettingsKey, "PageLayout", 0));
		}
		// A missing resolution defaults to 200, which GetResolutionIndex turns into Low.
		setting.Resolution = doc.GetValueAsInt(ScanSettingsKey, "Resolution", 200);
		setting.ResolutionIndex = GetResolutionIndex(setting.Resolution);
		// Profiles newer than version 100 keep text enhancement in the image option keys that
		// UpdateTextEnhancement writes; older ones have a plain on/off key.
		if (version > 100)
		{
			setting.TextEnhancement = doc.GetValueAsInt(ScanSettingsKey, "ImageOption", 0) == 1
				&& doc.GetValueAsInt(ScanSettingsKey, "ImageOptionSetting", 0) == 0;
		}
		else
		{
			setting.TextEnhancement = doc.GetValueAsInt(ScanSettingsKey, "TextEnhancement", 0) > 0;
		}

		setting.Unsharpmask = doc.GetValueAsInt(ScanSettingsKey, "UnsharpMask", 0) > 0;
		setting.Descreening = doc.GetValueAsInt(ScanSettingsKey, "MoireRemoval", 0) > 0;
		setting.DocumentSource = GetDocumentSource((MivolixScanDocumentSource)doc.GetValueAsInt(ScanSettingsKey, "DocumentSource", 0));
		// A missing preset reads as 0 (Auto) and becomes AutoDetect.
		setting.PaperSize = GetPaperSize((MivolixScanPaperSize)doc.GetValueAsInt(ScanSettingsKey, "SizePresetIndex", 0));


		doc.GetValueAsInt(ScanSettingsKey, "Stiching", 0);

		return setting;
	}

	/// <summary>
	/// Uses the same preset conversion as CreateFromIniDocument, without building a full
	/// ScanSetting.
	/// </summary>
	public static PaperSize GetPaperSize(IniDocument document)
	{
		MivolixScanPaperSize size = (MivolixScanPaperSize)document.GetValueAsInt(ScanSettingsKey, "SizePresetIndex", 0);
		return GetPaperSize(size);
	}

	/// <summary>
	/// Picks the rotation key by version the same way CreateFromIniDocument reads it, so a written
	/// orientation reads back unchanged.
	/// </summary>
	public static void UpdateCustomOrientation(IniDocument iniDocument, ScanOrientation scanOrientation)
	{
		string versionString = iniDocument.GetValueAsString("Header", "Version", "100");
		int version = 100;
		int.TryParse(versionString, out version);

		if (version > 100)
		{
			iniDocument.SetValueAsInt(ScanSettingsKey, "Rotation", (int)GetMivolixScanOrientation(scanOrientation));
		}
		else
		{
			iniDocument.SetValueAsInt(ScanSettingsKey, "PageLayout", (int)GetMivolixScanOrientation(scanOrientation));
		}
	}

	/// <summary>
	/// Writes the value as given; GetResolutionIndex later classes anything other than 200, 300 or
	/// 600 as Custom.
	/// </summary>
	public static void UpdateCustomDataResolution(IniDocument iniDocument, int resolution)
	{
		iniDocument.SetValueAsInt(ScanSettingsKey, "Resolution", resolution);
	}

	public static void UpdateCustomDataSkewCorrection(IniDocument iniDocument, bool bOn)
	{
		iniDocument.SetValueAsInt(ScanSettingsKey, "SkewCorrection", bOn ? 1 : 0);
	}

	/// <summary>
	/// Writes only when skipping is currently off or is being turned off. Turning it on while it is
	/// already on keeps the stored level, so an older profile holding 4 (High) stays at 4.
	/// </summary>
	public static void UpdateCustomDataBlankPageSkip(IniDocument iniDocument, bool bOn)
	{
		if (iniDocument.GetValueAsInt(ScanSettingsKey, "BlankPageSkip", 0) <= 0 || !bOn)
		{
			UpdateDefaultBlankPageSkipLevel(iniDocument, bOn);
		}
	}

    /// <summary>
    /// Both formats default to the Low level. Newer profiles get flag 1 with level 0, older ones
    /// get 2, and GetBlankPageSkipLevel maps each of those to Low. Turning it off writes 0 and
    /// leaves any newer level key as it was.
    /// </summary>
    public static void UpdateDefaultBlankPageSkipLevel(IniDocument iniDocument, bool bOn)
    {
        int version = 100;
        int.TryParse(iniDocument.GetValueAsString("Header", "Version", "100"), out version);
        if (version > 100)
        {
            iniDocument.SetValueAsInt(ScanSettingsKey, "BlankPageSkip", bOn ? 1 : 0);
            if (bOn)
            {
                iniDocument.SetValueAsInt(ScanSettingsKey, "BlankPageSkipLevel", 0);
            }
        }
        else
        {
            iniDocument.SetValueAsInt(ScanSettingsKey, "BlankPageSkip", bOn ? 2 : 0);
        }
    }

	/// <summary>
	/// The old value is read with the new one as its default, so a missing key counts as unchanged
	/// and leaves the scan area alone; only an actual change calls ResetMarquee.
	/// </summary>
	public static void UpdateCustomData(IniDocument iniDocument, DocumentSource documentSource)
	{
		int documentSourceId = (int)GetMivolixScanDocumentSource(documentSource);
		if (iniDocument.GetValueAsInt(ScanSettingsKey, "DocumentSource", documentSourceId) != documentSourceId)
		{
			ResetMarquee(iniDocument);
		}
		iniDocument.SetValueAsInt(ScanSettingsKey, "DocumentSource", (int)GetMivolixScanDocumentSource(documentSource));
	}

	public static void UpdateCustomData(IniDocument iniDocument, PaperSize paperSize, ScannerCapability capability)
	{
		int sizePresetIndex = iniDocument.GetValueAsInt(ScanSettingsKey, "SizePresetIndex", 0);
		// With no capability, a profile already on Auto or HWAuto and a requested AutoDetect is
		// left untouched.
		if (capability != null || (sizePresetIndex != (int)MivolixScanPaperSize.Auto && sizePresetIndex != (int)MivolixScanPaperSize.HWAuto) || paperSize != PaperSize.AutoDetect)
		{
			// UserDefined writes nothing, so a custom page size in the profile is kept.
			if (paperSize != PaperSize.UserDefined)
			{
				// This must run before SizePresetIndex is written. UpdatePageSizeKeys compares the
				// stored preset with the new one, and after the write they would always match,
				// leaving size, unit and scan area stale.
				UpdatePageSizeKeys(iniDocument, paperSize, capability);
				iniDocument.SetValueAsInt(ScanSettingsKey, "SizePresetIndex", (int)GetMivolixScanPaperSize(paperSize, capability));
			}
		}
	}

	public static void UpdateTextEnhancement(IniDocument customDsData, bool bOn)
	{
		int version = 100;
		int.TryParse(customDsData.GetValueAsString("Header", "Version", "100"), out version);
		// Only a version of exactly 100 uses the plain TextEnhancement key; every other value,
		// including 0 from a non-numeric version, uses the image option keys.
		if (version == 100)
		{
			customDsData.SetValueAsInt(ScanSettingsKey, "TextEnhancement", bOn ? 1 : 0);
			return;
		}
		// Turning it on also sets TextEnhancementLevel to 1, while CreateFromIniDocument checks
		// only ImageOption and ImageOptionSetting.
		if (bOn)
		{
			customDsData.SetValueAsInt(ScanSettingsKey, "ImageOption", 1);
			customDsData.SetValueAsInt(ScanSettingsKey, "ImageOptionSetting", 0);
			customDsData.SetValueAsInt(ScanSettingsKey, "TextEnhancementLevel", 1);
		}
		else
		{
			// Turning it off clears ImageOption only when it holds the text enhancement pair, so a
			// different image option chosen in the profile survives.
			if (customDsData.GetValueAsInt(ScanSettingsKey, "ImageOption", 0) == 1
				&& customDsData.GetValueAsInt(ScanSettingsKey, "ImageOptionSetting", 0) == 0)
			{
				customDsData.SetValueAsInt(ScanSettingsKey, "ImageOption", 0);
			}
		}
	}

	private static void UpdatePageSizeKeys(IniDocument iniDocument, PaperSize paperSize, ScannerCapability capability)
	{
		int mivolixPageSize = (int)GetMivolixScanPaperSize(paperSize, capability);
		// A missing preset key defaults to the new value, so nothing is written. When the preset
		// changes, the unit, page width and height come from the new preset and the scan area is
		// cleared. For Letter that gives unit 1, width 850 and height 1100.
		if (iniDocument.GetValueAsInt(ScanSettingsKey, "SizePresetIndex", mivolixPageSize) != mivolixPageSize)
		{
			int preferUnit = GetPreferedUnit((MivolixScanPaperSize)mivolixPageSize);
			iniDocument.SetValueAsInt(ScanSettingsKey, "SizeUnit", preferUnit);

			int width = GetMivolixScanPageWidth((MivolixScanPaperSize)mivolixPageSize);
			int height = GetMivolixScanPageHeight((MivolixScanPaperSize)mivolixPageSize);

			iniDocument.SetValueAsInt(ScanSettingsKey, "SizePageWidth", width);
			iniDocument.SetValueAsInt(ScanSettingsKey, "SizePageHeight", height);
			ResetMarquee(iniDocument);
		}
	}

	/// <summary>
	/// Zeroes the stored scan area size and its offset.
	/// </summary>
	private static void ResetMarquee(IniDocument iniDocument)
	{
		iniDocument.SetValueAsInt(ScanSettingsKey, "SizeScanAreaWidth", 0);
		iniDocument.SetValueAsInt(ScanSettingsKey, "SizeScanAreaHeight", 0);
		iniDocument.SetValueAsInt(ScanSettingsKey, "SizeScanOffsetWidth", 0);
		iniDocument.SetValueAsInt(ScanSettingsKey, "SizeScanOffsetHeight", 0);

		int version = 100;
		int.TryParse(iniDocument.GetValueAsString("Header", "Version", "100"), out version);
		// Only a version of exactly 200 also has its Marquee_Dual0 and Marquee0 sections removed.
		if (version == 200)
		{
			iniDocument.DeleteSection("Marquee_Dual0");
			iniDocument.DeleteSection("Marquee0");
		}

	}

	/// <summary>
	/// Presets without a case, such as Auto, HWAuto, UserDefined or the card sizes, fall back to
	/// the A4 height 29700; GetMivolixScanPageWidth falls back the same way to 21000.
	/// </summary>
	public static int GetMivolixScanPageHeight(MivolixScanPaperSize mivolixScanPaperSize)
	{
		switch (mivolixScanPaperSize)
		{
			case MivolixScanPaperSize.A3:
				return 42000;
			case MivolixScanPaperSize.A4:
				return 29700;
			case MivolixScanPaperSize.A5:
				return 21000;
			case MivolixScanPaperSize.A6:
				return 14800;
			case MivolixScanPaperSize.A8:
				return 7400;
			case MivolixScanPaperSize.B4:
				return 36400;
			case MivolixScanPaperSize.B5:
				return 25700;
			case MivolixScanPaperSize.Ledger:
				return 1700;
			case MivolixScanPaperSize.Legal:
				return 1400;
			case MivolixScanPaperSize.Letter:
				return 1100;
		}
		return 29700;
	}

	public static int GetMivolixScanPageWidth(MivolixScanPaperSize mivolixScanPaperSize)
	{
		switch (mivolixScanPaperSize)
		{
			case MivolixScanPaperSize.A3:
				return 29700;
			case MivolixScanPaperSize.A4:
				return 21000;
			case MivolixScanPaperSize.A5:
				return 14800;
			case MivolixScanPaperSize.A6:
				return 10500;
			case MivolixScanPaperSize.A8:
				return 5200;
			case MivolixScanPaperSize.B4:
				return 25700;
			case MivolixScanPaperSize.B5:
				return 18200;
			case MivolixScanPaperSize.Ledger:
				return 1100;
			case MivolixScanPaperSize.Legal:
				return 850;
			case MivolixScanPaperSize.Letter:
				return 850;
		}
		return 21000;
	}

	/// <summary>
	/// Only Ledger, Legal and Letter get 1; every other preset, including Auto and the card sizes,
	/// gets 0.
	/// </summary>
	public static int GetPreferedUnit(MivolixScanPaperSize mivolixScanPaperSize)
	{
		switch (mivolixScanPaperSize)
		{
			case MivolixScanPaperSize.Ledger:
			case MivolixScanPaperSize.Legal:
			case MivolixScanPaperSize.Letter:
				return 1; // Inches
		}

		return 0; // milliemeters
	}

	/// <summary>
	/// Goes through GetMivolixScanImageType because the two enums are numbered differently;
	/// ImageType.BW is 0 but is written as 3.
	/// </summary>
	public static void UpdateCustomData(IniDocument iniDocument, ImageType imageType)
	{
		iniDocument.SetValueAsInt(ScanSettingsKey, "ImageType", (int)GetMivolixScanImageType(imageType));
	}

	public static void UpdateDocumentPlacementCustomData(IniDocument document, ScanOrientation scanOrientation)
	{
		// Only Landscape changes anything, and it sets PageLayout to 1 whatever the profile
		// version.
		if (scanOrientation == ScanOrientation.Landscape)
		{
			document.SetValueAsInt(ScanSettingsKey, "PageLayout", 1);

			// A missing preset defaults to A3, so such a profile becomes 101.
			switch((MivolixScanPaperSize)document.GetValueAsInt(ScanSettingsKey, "SizePresetIndex", (int)MivolixScanPaperSize.A3))
			{
				case MivolixScanPaperSize.Letter:
				case MivolixScanPaperSize.Legal:
				case MivolixScanPaperSize.Ledger:
				case MivolixScanPaperSize.A3:
				case MivolixScanPaperSize.B4:
				case MivolixScanPaperSize.A4:
				case MivolixScanPaperSize.B5:
				case MivolixScanPaperSize.A5:
				case MivolixScanPaperSize.A6:
				case MivolixScanPaperSize.A8:
					// The listed presets are shifted by 100, so A4 (3) becomes 103 and Letter (13)
					// becomes 113. A shifted code matches no case, so a second call does not shift
					// it again.
					document.SetValueAsInt(ScanSettingsKey, "SizePresetIndex", 100 + document.GetValueAsInt(ScanSettingsKey, "SizePresetIndex", (int)MivolixScanPaperSize.A3));
					break;
				case MivolixScanPaperSize.Japanese_Post_Card:
					// The post card goes to 132, not to its code plus 100 (131).
					document.SetValueAsInt(ScanSettingsKey, "SizePresetIndex", 132);
					break;
			}
		}
	}

	/// <summary>
	/// Only exact values match; 400, for example, gives Custom.
	/// </summary>
	public static ResolutionIndex GetResolutionIndex(int resolution)
	{
		switch(resolution)
		{
			case 600:
				return ResolutionIndex.High;
			case 300:
				return ResolutionIndex.Middle;
			case 200:
				return ResolutionIndex.Low;
			default:
				return ResolutionIndex.Custom;
		}
	}

	/// <summary>
	/// Auto and HWAuto both map to AutoDetect, and Ledger maps to Tabloid. A8, the card sizes,
	/// MaxSize and the +100 codes written by UpdateDocumentPlacementCustomData fall back to
	/// UserDefined, so 103 reads as UserDefined.
	/// </summary>
	public static PaperSize GetPaperSize(MivolixScanPaperSize size)
	{
		switch(size)
		{
			case MivolixScanPaperSize.UserDefined:
				return PaperSize.UserDefined;
			case MivolixScanPaperSize.Auto:
				return PaperSize.AutoDetect;
			case MivolixScanPaperSize.HWAuto:
				return PaperSize.AutoDetect;
			case MivolixScanPaperSize.A3:
				return PaperSize.A3;
			case MivolixScanPaperSize.B4:
				return PaperSize.B4;
			case MivolixScanPaperSize.A4:
				return PaperSize.A4;
			case MivolixScanPaperSize.B5:
				return PaperSize.B5;
			case MivolixScanPaperSize.A5:
				return PaperSize.A5;
			case MivolixScanPaperSize.A6:
				return PaperSize.A6;
			case MivolixScanPaperSize.Ledger:
				return PaperSize.Tabloid;
			case MivolixScanPaperSize.Legal:
				return PaperSize.Legal;
			case MivolixScanPaperSize.Letter:
				return PaperSize.Letter;
		}

		return PaperSize.UserDefined;
	}

    /// <summary>
    /// Newer profiles need a nonzero BlankPageSkip flag and then map level 0 or 3 to Low, 1 to
    /// Middle and 2 to High. Older profiles hold the level directly: 1 or 2 is Low, 3 is Middle and
    /// 4 is High. Any other value, or the flag being off, gives Off.
    /// </summary>
    public static BlankPageDetectionLevel GetBlankPageSkipLevel(IniDocument iniDocument)
    {
        int version = 100;
        int.TryParse(iniDocument.GetValueAsString("Header", "Version", "100"), out version);
        if (version > 100)
        {
            if (iniDocument.GetValueAsInt(ScanSettingsKey, "BlankPageSkip", 0) != 0)
            {
                switch (iniDocument.GetValueAsInt(ScanSettingsKey, "BlankPageSkipLevel", 0))
                {
                    case 0:
                    case 3:
                        return BlankPageDetectionLevel.Low;
                    case 1:
                        return BlankPageDetectionLevel.Middle;
                    case 2:
                        return BlankPageDetectionLevel.High;
                }
            }
        }
        else
        {
            switch (iniDocument.GetValueAsInt(ScanSettingsKey, "BlankPageSkip", 0))
            {
                case 1:
                case 2:
                    return BlankPageDetectionLevel.Low;
                case 3:
                    return BlankPageDetectionLevel.Middle;
                case 4:
                    return BlankPageDetectionLevel.High;
            }
        }
        return BlankPageDetectionLevel.Off;
    }

	/// <summary>
	/// TPU_Posi, TPU_Nega and unknown codes all come back as Auto.
	/// </summary>
	public static DocumentSource GetDocumentSource(MivolixScanDocumentSource sourceId)
	{
		switch (sourceId)
		{
			case MivolixScanDocumentSource.Auto:
				return DocumentSource.Auto;
			case MivolixScanDocumentSource.Flatbed:
				return DocumentSource.Flatbed;
			case MivolixScanDocumentSource.ADF_Single:
				return DocumentSource.ADF;
			case MivolixScanDocumentSource.ADF_Double:
				return DocumentSource.DuplexADF;
			case MivolixScanDocumentSource.ADF_Single_Carrier_Sheet:
				return DocumentSource.ADF_Single_Carrier_Sheet;
			case MivolixScanDocumentSource.ADF_Double_Carrier_Sheet:
				return DocumentSource.ADF_Duplex_Carrier_Sheet;
			case MivolixScanDocumentSource.ADF_Stiching:
				return DocumentSource.ADF_Stiching;
			default:
				return DocumentSource.Auto;

		}

	}

	public static ImageType GetImageType(MivolixScanImageType imageType)
	{
		switch (imageType)
		{
			case MivolixScanImageType.Auto:
				return ImageType.Auto;
			case MivolixScanImageType.Color:
				return ImageType.Color;
			case MivolixScanImageType.Gray:
				return ImageType.Gray;
			case MivolixScanImageType.BW:
				return ImageType.BW;
			default:
				return ImageType.Color;
		}
	}

	/// <summary>
	/// The driver's 270 maps to Orientation_90 and 90 to Landscape; GetMivolixScanOrientation
	/// mirrors this so values round-trip.
	/// </summary>
	public static ScanOrientation GetOrientation(MivolixScanRotate rotate)
	{
		// Unknown rotation codes read as Portrait.
		switch(rotate)
		{
			case MivolixScanRotate.Rot_0:
				return ScanOrientation.Portrait;
			case MivolixScanRotate.Rot_90:
				return ScanOrientation.Landscape;
			case MivolixScanRotate.Rot_180:
				return ScanOrientation.Orientation_180;
			case MivolixScanRotate.Rot_270:
				return ScanOrientation.Orientation_90;
			case MivolixScanRotate.Rot_Auto:
				return ScanOrientation.Auto;
			default:
				return ScanOrientation.Portrait;
		}
	}

	public static MivolixScanRotate GetMivolixScanOrientation(ScanOrientation scanOrientation)
	{
		// Portrait shares value 0 with Orientation_0, and Landscape shares value 1 with
		// Orientation_270, so those cases also cover the numbered forms; Orientation_270 is
		// written as Rot_90.
		switch(scanOrientation)
		{
			case ScanOrientation.Portrait:
				return MivolixScanRotate.Rot_0;
			case ScanOrientation.Orientation_90:
				return MivolixScanRotate.Rot_270;
			case ScanOrientation.Orientation_180:
				return MivolixScanRotate.Rot_180;
			case ScanOrientation.Landscape:
				return MivolixScanRotate.Rot_90;
			case ScanOrientation.Auto:
				return MivolixScanRotate.Rot_Auto;
			default:
				return MivolixScanRotate.Rot_0;
		}

	}

	public static MivolixScanDocumentSource GetMivolixScanDocumentSource(DocumentSource documentSource)
	{
		// Unknown sources are written as Auto.
		switch (documentSource)
		{
			case DocumentSource.ADF:
				return MivolixScanDocumentSource.ADF_Single;
			case DocumentSource.Auto:
				return MivolixScanDocumentSource.Auto;
			case DocumentSource.DuplexADF:
				return MivolixScanDocumentSource.ADF_Double;
			case DocumentSource.Flatbed:
				return MivolixScanDocumentSource.Flatbed;
			case DocumentSource.ADF_Single_Carrier_Sheet:
				return MivolixScanDocumentSource.ADF_Single_Carrier_Sheet;
			case DocumentSource.ADF_Duplex_Carrier_Sheet:
				return MivolixScanDocumentSource.ADF_Double_Carrier_Sheet;
			case DocumentSource.ADF_Stiching:
				return MivolixScanDocumentSource.ADF_Stiching;
			default:
				return MivolixScanDocumentSource.Auto;
		}
	}

	public static MivolixScanPaperSize GetMivolixScanPaperSize(PaperSize paperSize, ScannerCapability capability)
	{
		switch (paperSize)
		{
			case PaperSize.A3:
				return MivolixScanPaperSize.A3;
			case PaperSize.A4:
				return MivolixScanPaperSize.A4;
			case PaperSize.A5:
				return MivolixScanPaperSize.A5;
			case PaperSize.A6:
				return MivolixScanPaperSize.A6;
			case PaperSize.AutoDetect:
				{
					// AutoDetect becomes HWAuto only when the capability reports hardware size
					// detection on the ADF or on the document table; a null capability gives the
					// plain Auto code.
					if (capability != null && (capability.HWSupportADFAutoSizeDetection || capability.HWSupportDocumentTableAutoSizeDetection))
					{
						return MivolixScanPaperSize.HWAuto;
					}
					else
					{
						return MivolixScanPaperSize.Auto;
					}
				}
			case PaperSize.B4:
				return MivolixScanPaperSize.B4;
			case PaperSize.B5:
				return MivolixScanPaperSize.B5;
			case PaperSize.Tabloid:
				return MivolixScanPaperSize.Ledger;
			case PaperSize.Legal:
				return MivolixScanPaperSize.Legal;
			case PaperSize.Letter:
				return MivolixScanPaperSize.Letter;
			case PaperSize.MaxSize:
				return MivolixScanPaperSize.MaxSize;
			case PaperSize.UserDefined:
				return MivolixScanPaperSize.UserDefined;
		}
		// Values with no case fall back to A4.
		return MivolixScanPaperSize.A4;
	}

	public static MivolixScanImageType GetMivolixScanImageType(ImageType imageType)
	{
		switch( imageType )
		{
			case ImageType.Auto:
				return MivolixScanImageType.Auto;
			case ImageType.BW:
				return MivolixScanImageType.BW;
			case ImageType.Color:
				return MivolixScanImageType.Color;
			case ImageType.Gray:
				return MivolixScanImageType.Gray;
		}

		// Unknown image types are written as Color.
		return MivolixScanImageType.Color;
	}


}
}

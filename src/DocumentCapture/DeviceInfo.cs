/*
 * Carries per-model scanner properties and driver version data. Create reads every field from the
 * model's section of an INI document, with fixed defaults, while CreateFromRegistry fills defaults
 * and looks up only the model ID, by searching registry subkeys whose Supported list names the
 * device. ModelId has a protected setter, so outside code sets it through SetModelId or the int
 * constructor.
 */
using System;

using Microsoft.Win32;

namespace DocumentCapture
{
    /// <summary>
    /// ドライバーのバージョンを管理するための構造体
    /// </summary>
    public class DriverProperty
    {
        /// <summary>
        /// ドライバーのバージョン名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// メジャーバージョン番号
        /// </summary>
        public int MajorVersion { get; set; }
        /// <summary>
        /// マイナーバージョン番号
        /// </summary>
        public int MinorVersion { get; set; }

        /// <summary>
        /// 文字列化の時ドライバー名称を戻す。
        /// </summary>
        /// <returns>ドライバー名称</returns>
        public override string ToString()
        {
            // Only the name is shown; the version numbers are not part of the text.
            return Name;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public DriverProperty() { }

        /// <summary>
        /// 指定した値で初期化するコンスラクタ。
        /// </summary>
        /// <param name="driverName">ドライバー名</param>
        /// <param name="majorVer">メジャー バージョン番号</param>
        /// <param name="minorVer">マイナー バージョン番号</param>
        public DriverProperty(string driverName, int majorVer, int minorVer)
        {
            Name = driverName;
            MajorVersion = majorVer;
            MinorVersion = minorVer;
        }
    }

    /// <summary>
    /// Class to carry device property.
    /// </summary>
    public class DeviceInfo
    {
        public DeviceInfo(){}
        /// <summary>
        /// All other properties stay at their defaults.
        /// </summary>
        public DeviceInfo(int modelId) { ModelId = modelId; }

        /// <summary>
        /// ドライバーの情報
        /// </summary>
        public DriverProperty DriverInfo { get; set; }

        /// <summary>
        /// デバイスボタンの数
        /// </summary>
        public int EventCount { get; set; }

        /// <summary>
        /// イベントタイプ（ボタン形式）
        /// </summary>
        public ScannerEventType EventType { get; set; }
            
        /// <summary>
        /// モデル依存フラグ
        /// </summary>
        public bool ModelDependency { get; set; }

        /// <summary>
        /// MIVOLIX Scan設定のサポートフラグ
        /// </summary>
        public bool SupportMivolixScanSetting { get; set; }

        /// <summary>
        /// 装置名称(短い名称)
        /// </summary>
        public string ShortTranslation { get; set; }

        /// <summary>
        /// 装置情報の別名（ESCANPRF.INIとDevice Setting INIのモデルセクションの差分吸収のため)
        /// </summary>
        public string DeviceSettingAlias { get; set; }

        /// <summary>
        /// 装置情報の別名（ESDCCONF.INIとDevInf.INIのモデルセクションの差分吸収のため)
        /// </summary>
        public string DevInfAlias { get; set; }

        /// <summary>
        /// 変更対象のイベントイベントフラガ
        /// </summary>
        public uint ModifiedEventBit { get; set; }

        /// <summary>
        /// モデルのID.
        /// </summary>
        public int ModelId { get; protected set; }

        /// <summary>
        /// このデバイスの性能
        /// </summary>
        public ScannerCapability Capability { get; set; }
        
        /// <summary>
        /// DCUをサポートするモデル
        /// </summary>
        public bool DCUSupport { get; set; }

        /// <summary>
        /// DeviceInfo作成
        /// </summary>
        /// <param name="deviceName">モデル名</param>
        /// <param name="doc">初期化情報</param>
        /// <returns>DeviceInfoインスタンス</returns>
        public static DeviceInfo Create(string deviceName, IniDocument doc)
        {
            // Missing keys give the defaults shown, and integer flags become true for any non-zero
            // value. ScannerType is cast without a range check, so an unknown number yields an
            // enum value with no named member. PSUSupport and DriverInfo are not set here.
            return new DeviceInfo()
                {
                    DeviceSettingAlias = doc.GetValueAsString(deviceName, "DeviceSettingAlias", ""),
                    DevInfAlias = doc.GetValueAsString(deviceName, "DevInfAlias", ""),
                    EventCount = doc.GetValueAsInt(deviceName, "ButtonNum", 0),
                    EventType = (ScannerEventType)doc.GetValueAsInt(deviceName, "ScannerType", 0),
                    ModelDependency = doc.GetValueAsInt(deviceName, "ModelDependency", 0)  != 0,
                    ModifiedEventBit = doc.GetValueAsUint(deviceName, "ModifiedEvent", 0), // MAX4294967295まで扱える
                    ModelId = doc.GetValueAsInt(deviceName, "ModelID", 0),
                    ShortTranslation = doc.GetValueAsString(deviceName, "ShortTranslation", ""),
                    SupportMivolixScanSetting = doc.GetValueAsInt(deviceName, "EPSSetting", 0)  != 0,
                    DCUSupport = doc.GetValueAsInt(deviceName, "DCUSupport", 0) != 0
                };
        }

        /// <summary>
        /// Returns an info with fixed defaults whose ModelId comes from matching deviceName against
        /// each subkey's Supported list; ModelId stays 0 when nothing matches or the base key is
        /// absent.
        /// </summary>
        public static DeviceInfo CreateFromRegistry(string deviceName)
        {
            DeviceInfo info = new DeviceInfo();

            info.DeviceSettingAlias = string.Empty;
            info.DevInfAlias = string.Empty;
            info.EventCount = 0;
            // Model dependency and DCU support default to on here, whereas Create defaults them to
            // off when the keys are missing.
            info.EventType = ScannerEventType.HW_FixedButton;
            info.ModelDependency = true;
            info.ModifiedEventBit = 0;
            info.ModelId = 0;
            info.ShortTranslation = string.Empty;
            info.SupportMivolixScanSetting = false;
            info.DCUSupport = true;

            // Opened read-only under HKEY_LOCAL_MACHINE and disposed when the search ends,
            // including on the early returns.
            using (RegistryKey epKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\MIVOLIX\MIVOLIX Scan"))
            {
                if (epKey == null)
                    return info;

                foreach (string subKeyName in epKey.GetSubKeyNames())
                {
                    // Any failure for one subkey, such as a missing Supported value or a name that
                    // is not hex after the replacement, is ignored and the search moves on.
                    try
                    {
                        using (RegistryKey deviceKey = epKey.OpenSubKey(subKeyName))
                        {
                            foreach (string name in ((string)deviceKey.GetValue(@"Supported")).Split(','))
                            {
                                // The comparison is exact and case-sensitive after trimming, so a
                                // list "X1, X2" matches X2 but not x2; the first matching subkey
                                // in enumeration order wins.
                                if (name.Trim() == deviceName)
                                {
                                    // Removes every "ES" from the subkey name and parses the rest
                                    // as hexadecimal, so a subkey named ES01A0 gives 0x01A0 = 416.
                                    info.ModelId = Convert.ToInt32(subKeyName.Replace(@"ES", string.Empty), 16);
                                    return info;
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }

            return info;
        }

        /// <summary>
        /// Set model id
        /// </summary>
        /// <param name="modelId"></param>
        public void SetModelId(int modelId)
        {
            // Public way to change ModelId, whose setter is protected.
            ModelId = modelId;
        }

        /// <summary>
        /// PSUサポートモデル
        /// </summary>
        public bool PSUSupport { get; set; }
    }

}

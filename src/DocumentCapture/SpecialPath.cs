using System;
using System.Reflection;
using System.Windows.Forms;
using System.IO;
using System.Globalization;

namespace DocumentCapture
{
    /// <summary>
    /// Provides folders used in this application.
    /// </summary>
    public static class SpecialPath
    {
        private const string ProductSignature = "Easy Photo Scan";

        private static string programCommonDir = string.Empty;
        private static string documentCaptureDataFolder = string.Empty;
        private static string eventManagerDataFolder = string.Empty;

        /// <summary>
        /// Gets the device list file name.
        /// </summary>
        public static string DeviceListFile
        {
            // Both files live in PhotoScanDataFolder, which is created on first access.
            get { return Path.Combine(PhotoScanDataFolder, "AllMivolixDS.ini"); }
        }

        /// <summary>
        /// Gets the WIA device list file name.
        /// </summary>
        public static string WiaDeviceListFile
        {
            get { return Path.Combine(PhotoScanDataFolder, @"WIADevices.ini"); }
        }

        /// <summary>
        /// Gets the directory where the action extensions are installed.
        /// </summary>
        public static string ActionExtensionsDir
        {
            get
            {
                // Resolved next to the running executable on each call; nothing here creates it.
                return Path.GetDirectoryName(Application.ExecutablePath) + Path.DirectorySeparatorChar +
                    "Resources" + Path.DirectorySeparatorChar + "Applications" + Path.DirectorySeparatorChar + "Extensions";
            }
        }

        /// <summary>
        /// Returns the device directory.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>The directory.</returns>
        public static string GetDeviceDirectory(DeviceInfo device)
        {
            // Model-dependent devices get a subfolder named "Model" plus the ID as four uppercase
            // hex digits, e.g. ID 26 gives "Model001A". The subfolder is not created here.
            return device.ModelDependency
                       ? PhotoScanDataFolder + Path.DirectorySeparatorChar + "Model" +
                         device.ModelId.ToString("X4", CultureInfo.InvariantCulture)
                       : PhotoScanDataFolder;
        }

        private static string EventManagerProgramCommonDir
        {
            get
            {
                // Built once and cached; later calls return the same path even if settings change.
                if (string.IsNullOrEmpty(programCommonDir))
                {
                    // Uses the Program Files folder of the running process, which for a 32-bit
                    // process on 64-bit Windows is the x86 folder.
                    programCommonDir = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) +
                        Path.DirectorySeparatorChar + "Mivolix Software" + Path.DirectorySeparatorChar + "Common";
                }
                return programCommonDir;
            }
        }

        /// <summary>
        /// Gets the directory where the proglist file exist.
        /// </summary>
        public static string EventInfoDir
        {
            get { return Path.Combine(EventManagerProgramCommonDir, "EventInfo"); }
        }

        /// <summary>
        /// Gets the directory where the AppInfo1 is installed.
        /// </summary>
        public static string AppInfoFolder
        {
            get { return Path.Combine(EventManagerProgramCommonDir, "AppInfo1"); }
        }

        /// <summary>
        /// Gets the file used to save capabilities of scanners that are already connected.
        /// </summary>
        public static string ScannerCapabilityFile
        {
            get
            {
                // Unlike the other folders this path is rebuilt and checked on every call, and may
                // throw if the folder cannot be created.
                string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Mivolix\\Scan Assistant\\";
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                // path already ends with a backslash, so the result contains a doubled separator.
                return path + "\\ScannerCap.ini";
            }
        }

        /// <summary>
        /// Gets the directory in which Document Capture job settings determined by MFAgent are stored.
        /// </summary>
        public static string MonitorFolderProjectDir
        {
            get
            {
                // This getter creates the directory; MonitorFolderActionDir does not.
                string dir = Path.Combine(Path.Combine(PhotoScanDataFolder, "MonitorFolder2"), "AppInfo1");
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                return dir;
            }
        }

        /// <summary>
        /// Gets the directory in which Document Capture action files determined by MFAgent are stored.
        /// </summary>
        public static string MonitorFolderActionDir
        {
            get { return Path.Combine(Path.Combine(PhotoScanDataFolder, "MonitorFolder2"), "actions"); }
        }

        /// <summary>
        /// Gets the file name where the device information is stored.
        /// </summary>
        public static string DeviceInfoFile
        {
            get
            {
                return Path.Combine(PhotoScanDataFolder, "ScanModule.ini");
            }
        }

        /// <summary>
        /// Gets the file used to save event mapping information.
        /// </summary>
        public static string EventMappingFile
        {
            get { return Path.Combine(EventManagerDataFolder, "MappingTable.ini"); }
        }

        /// <summary>
        /// Gets a file name of DEVINF.def where device capabilities are written.
        /// </summary>
        public static string DevInfFile
        {
            get { return Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "DEVINF.def"); }
        }

        /// <summary>
        /// Gets the directory where Photo Scan's data are to be saved.
        /// </summary>
        public static string PhotoScanDataFolder
        {
            get
            {
                // Created on first use under the user's roaming application data and cached in a
                // static field; access is not synchronized.
                if (string.IsNullOrEmpty(documentCaptureDataFolder))
                {
                    documentCaptureDataFolder = Path.Combine(Path.Combine(Environment.GetFolderPath(
                        Environment.SpecialFolder.ApplicationData), "Mivolix"), ProductSignature);
                    if (!Directory.Exists(documentCaptureDataFolder))
                    {
                        Directory.CreateDirectory(documentCaptureDataFolder);
                    }
                }
                return documentCaptureDataFolder;
            }
        }

        /// <summary>
        /// Gets the directory where event manager's data are to be saved.
        /// </summary>
        public static string EventManagerDataFolder
        {
            get
            {
                // The field is set only after the folder exists, so a failed CreateDirectory
                // leaves it empty and the next call retries.
                if (string.IsNullOrEmpty(eventManagerDataFolder))
                {
                    string folder = Path.Combine(Environment.GetFolderPath(
                        Environment.SpecialFolder.ApplicationData), "Mivolix");
                    folder = Path.Combine(folder, "Event Manager");
                    if (!Directory.Exists(folder))
                    {
                        Directory.CreateDirectory(folder);
                    }
                    eventManagerDataFolder = folder;
                }
                return eventManagerDataFolder;
            }
        }

        /// <summary>
        /// Gets the event setting file.
        /// </summary>
        /// <returns>The file.</returns>
        public static string EventSettingFile
        {
            get { return Path.Combine(EventManagerDataFolder, "EventSetting.ini"); }
        }

        /// <summary>
        /// Gets the save format module path.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <returns>The module path.</returns>
        public static string GetSavetFormatModulePath(SaveFormat format)
        {
            string saveFormatModulePath = string.Empty;
            switch (format)
            {
                case SaveFormat.BMP:
                    // BMP and PNG return an empty string rather than a module path, so callers
                    // must handle no module.
                    return string.Empty;
                case SaveFormat.JPEG:
                    saveFormatModulePath = "epjpg.dll";
                    break;
                case SaveFormat.MultiTiff:
                    saveFormatModulePath = "Epmtf.dll";
                    break;
                case SaveFormat.PDF:
                    saveFormatModulePath = "eppdf.dll";
                    break;
                case SaveFormat.TIFF:
                    saveFormatModulePath = "eptif.dll";
                    break;
                case SaveFormat.PNG:
                    return string.Empty;
                default:
                    // Unknown formats use the JPEG module.
                    saveFormatModulePath = "epjpg.dll";
                    break;
            }
            // Resolved next to this assembly, not the executable; the file's existence is not
            // checked.
            return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), saveFormatModulePath);
        }
    }

}

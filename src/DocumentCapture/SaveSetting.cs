using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace DocumentCapture
{
    public class FileFormatSetting
    {
        /// <summary>
        /// name value pair for each file format
        /// </summary>
        private readonly Dictionary<String, Dictionary<string, string>> settings = new Dictionary<string, Dictionary<string, string>>();
        private const string KeySectionName = "FileFormatSettings";
        
        public FileFormatSetting()
        {
        }

        public FileFormatSetting(FileFormatSetting src)
        {
            foreach (string format in src.settings.Keys)
            {
                settings[format] = new Dictionary<string, string>();
                foreach (string keyName in src.settings[format].Keys)
                {
                    settings[format][keyName] = src.settings[format][keyName];
                }
            }
        }

        public FileFormatSetting(string fileName, string sectionName)
        {
            IniDocument doc = new IniDocument();
            doc.Load(fileName);
            foreach (string formatName in Enum.GetNames(typeof(SaveFormat)))
            {
                // always create it
                settings[formatName] = new Dictionary<string, string>(); // empty dictionary is created in default

                string category = sectionName+ "." + KeySectionName + "." + formatName;

                // iterate Format Settings
                foreach (string name in doc.GetSectionKeys(category))
                {
                    settings[formatName][name] = doc.GetValueAsString(category, name, string.Empty);
                } // iterate Format Settings
            } // iterate formats
        }

        // Save setting user's password encrypted
        #region Secured Data
        /// <summary>
        /// Name of a sectio to indicate a method of secured data. 
        /// 0 means DES, read from earlier files only; 1 means protected for the current user. 
        /// </summary>
        private const string SecureMethodKey = "SecureKeyMethod";

        /// <summary>
        /// A key sequence string for encryption. !!! To keep in Secret !!!
        /// Only decrypts what earlier files stored by DES.
        /// </summary>
        private const string SecureKeySeq = "SECURE_KEY_PLACEHOLDER";

        /// <summary>
        /// PDF Open Password/PDF Save Password is encrypted. 
        /// </summary>
        private bool IsSecureData(SaveFormat format, string keyName)
        {
            return format == SaveFormat.PDF
                && (keyName == "OpenEncryptPassword" || keyName == "PrivilegesEncryptPassword");
        }

        /// <summary>
        /// Encryption and decryption helpers for secured data.
        /// </summary>
        internal static class KeyUtility {
            #region Encryption & Decrytion
            /// <summary>
            /// Protects the string for the current user, with no key kept in the program.
            /// </summary>
            /// <param name="text">Text to protect.</param>
            /// <returns>base64 encoded protected data</returns>
            public static string ProtectString(string text)
            {
                return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(text), null, DataProtectionScope.CurrentUser));
            }

            /// <summary>
            /// Returns the string that ProtectString protected.
            /// </summary>
            /// <param name="text">base64 encoded protected data</param>
            /// <returns>raw string</returns>
            public static string UnprotectString(string text)
            {
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(text), null, DataProtectionScope.CurrentUser));
            }

            /// <summary>
            /// Encrypts the string.
            /// </summary>
            /// <param name="text">Text to Encrypt.</param>
            /// <param name="key">Key sequence</param>
            /// <returns>encrypted string</returns>
            public static string EncryptString(string text, string key)
            {
                //Init variables
                byte[] bytesIn = System.Text.Encoding.UTF8.GetBytes(text); 

                // Encrypt 
                using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
                {
                    //Get a byte representation of the key
                    byte[] bRgbKey = System.Text.Encoding.UTF8.GetBytes(key);

                    //Ensure that the key and IV are the proper size for the algorithm
                    des.Key = KeyUtility.ResizeBytesArray(bRgbKey, des.Key.Length);
                    des.IV = KeyUtility.ResizeBytesArray(bRgbKey, des.IV.Length);

                    try
                    {
                        //return the encoded data
                        return KeyUtility.EncryptBytes(bytesIn, des);
                    }
                    catch (ArgumentException)
                    {
                        throw new CryptographicException();
                    }
                }
            }

            /// <summary>
            /// Encrypt Bytes (using DESCryptoServiceProvider)
            /// </summary>
            /// <param name="bytesIn">Bytes to Encrypto</param>
            /// <param name="des">DESCryptoServiceProvider object </param>
            /// <returns>base64 encoded returned value</returns>
            private static string EncryptBytes(byte[] bytesIn, DESCryptoServiceProvider des)
            {
                using (MemoryStream msOut = new MemoryStream())
                {
                    using (ICryptoTransform desencrypt = des.CreateEncryptor())
                    using (CryptoStream cryptostreamEncr = new CryptoStream(
                        msOut, desencrypt, CryptoStreamMode.Write))
                    {
                        cryptostreamEncr.Write(bytesIn, 0, bytesIn.Length);
                        cryptostreamEncr.FlushFinalBlock();
                    }
                    return Convert.ToBase64String(msOut.ToArray());
                }
            }

            /// <summary>
            /// Decrypts the string.
            /// </summary>
            /// <param name="text">Text to Decrypt.</param>
            /// <param name="key">Key sequence</param>
            /// <returns>decrypted raw string</returns>
            public static string DecryptString(string text, string key)
            {
                //Init variables
                using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
                {
                    try
                    { 
                        //Get a byte representation of the key
                        byte[] bRgbKey = System.Text.Encoding.UTF8.GetBytes(key);

                        //Ensure that the key and IV are the proper size for the algorithm
                        des.Key = KeyUtility.ResizeBytesArray(bRgbKey, des.Key.Length);
                        des.IV = KeyUtility.ResizeBytesArray(bRgbKey, des.IV.Length);

                        //Create a memory stream
                        using (MemoryStream msIn = new MemoryStream(Convert.FromBase64String(text)))
                        {
                            //return the encoded data
                            return KeyUtility.DecryptFromStream(des, msIn);
                        }
                    }
                    catch (ArgumentException)
                    {
                        throw new CryptographicException();
                    }
                }
            }

            /// <summary>
            /// Decrypt data in a stream (using DESCryptoServiceProvider)
            /// </summary>
            /// <param name="des">DESCryptoServiceProvider object </param>
            /// <param name="msIn">Stream to Decrypt. </param>
            /// <returns>Text in the Stream</returns>
            private static string DecryptFromStream(DESCryptoServiceProvider des, MemoryStream msIn)
            {
                using (ICryptoTransform desdecrypt = des.CreateDecryptor())
                {
                    using (CryptoStream cs = new CryptoStream(msIn, desdecrypt,
                                CryptoStreamMode.Read))
                    using (StreamReader sr = new StreamReader(cs,
                            System.Text.Encoding.UTF8))
                    return sr.ReadToEnd();
                }
            }

            /// <summary>
            /// Resize Bytes Array.
            /// </summary>
            /// <param name="bytes">Bytes Array</param>
            /// <param name="newSize">New Size</param>
            /// <returns>Resized Bytes Array</returns>
            private static byte[] ResizeBytesArray(byte[] bytes, int newSize)
            {
                byte[] outbyte = new byte[newSize];

                if (bytes.Length <= newSize)
                {
                    for (int i = 0; i < bytes.Length; i++)
                    {
                        outbyte[i] = bytes[i];
                    }
                }
                else
                {
                    int j = 0;
                    for (int i = 0; i < bytes.Length; i++)
                    {
                        outbyte[j] ^= bytes[i];
                        if (++j >= outbyte.Length) j = 0;
                    }
                }
                return outbyte;
            }
            #endregion
        }
        #endregion

        /// <summary>
        /// get setting data
        /// </summary>
        /// <param name="format">format name</param>
        /// <param name="keyName">key name</param>
        /// <param name="defaultValue">if missng return default value</param>
        /// <returns>data or default value</returns>
        public string GetData(SaveFormat format, string keyName, string defaultValue)
        {
            string formatName = format.ToString();
            if (settings.ContainsKey(formatName) && settings[formatName].ContainsKey(keyName))
            {
                // Save setting user's password encrypted
                if (IsSecureData(format, keyName) && settings[formatName].ContainsKey(SecureMethodKey) && settings[formatName][SecureMethodKey] == "0"
                    && !string.IsNullOrEmpty(settings[formatName][keyName]))
                {
                    return KeyUtility.DecryptString(settings[formatName][keyName], SecureKeySeq);
                } 
                if (IsSecureData(format, keyName) && settings[formatName].ContainsKey(SecureMethodKey) && settings[formatName][SecureMethodKey] == "1"
                    && !string.IsNullOrEmpty(settings[formatName][keyName]))
                {
                    return KeyUtility.UnprotectString(settings[formatName][keyName]);
                }
                return settings[formatName][keyName];
            }
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// set setting data
        /// </summary>
        /// <param name="format">format name</param>
        /// <param name="keyName">key name</param>
        /// <param name="value">data value</param>
        public void SetData(SaveFormat format, string keyName, string value)
        {
            string formatName = format.ToString();
            if (!settings.ContainsKey(formatName))
            {
                settings[formatName] = new Dictionary<string, string>();
            }

            // Save setting user's password encrypted
            if (IsSecureData(format, keyName) && !string.IsNullOrEmpty(value))
            {
                // Passwords an earlier file stored by DES are protected anew, so one method holds for the format.
                if (settings[formatName].ContainsKey(SecureMethodKey) && settings[formatName][SecureMethodKey] == "0")
                {
                    foreach (string name in new List<string>(settings[formatName].Keys))
                    {
                        if (IsSecureData(format, name) && !string.IsNullOrEmpty(settings[formatName][name]))
                        {
                            settings[formatName][name] = KeyUtility.ProtectString(KeyUtility.DecryptString(settings[formatName][name], SecureKeySeq));
                        }
                    }
                }
                // write down. // Protected for the current user
                settings[formatName][keyName] = KeyUtility.ProtectString(value);
                settings[formatName][SecureMethodKey] = "1"; // note: version-specific information: user data protection.
            }
            else
            {
                settings[formatName][keyName] = value;
            }
        }

        /// <summary>
        /// save settng in the file.
        /// </summary>
        /// <param name="fileName">file name</param>
        /// <param name="sectionName">category</param>
        public void Save(string fileName, string sectionName)
        {
            IniDocument doc = new IniDocument();
            doc.Load(fileName);  // ignore ioexception

            foreach (string format in settings.Keys)
            {
                foreach (string name in settings[format].Keys)
                {
                    // write iteratively
                    string category = sectionName + "." + KeySectionName + "." + format;
                    doc.SetValueAsString(category, name, settings[format][name]);
                }
            }

            doc.Save(fileName);
        }
    }

    /// <summary>
    /// Saving formats (and saving preferences) (Except NON-file FileFormats, ex. DTS)
    /// </summary>
    public class SaveSetting
    {
        private const string SaveKey = "Save";

        /// <summary>
        /// Format file chosen. Default is JPEG.
        /// </summary>
        public SaveFormat Format
        {
            set;
            get;
        }

        /// <summary>
        /// Target saves Folder Prefered by User.
        /// </summary>
        public TargetFolderIndex TargetFolderIndex
        {
            get;
            set;
        }

        /// <summary>
        /// Target save folder if targetFolderIndex = Other.
        /// </summary>
        public string TargetFolder
        {
            get;
            set;
        }

        /// <summary>
        /// file naming shceme.
        /// </summary>
        public FileNamingScheme FileNamingScheme
        {
            set;
            get;
        }

        /// <summary>
        /// Job seperation setting. 
        /// </summary>
        public JobSeparationSetting JobSeparationSettings
        {
            get;
            set;
        }

        /// <summary>
        /// minimal format settings, only for last use, not stored in Setting Files.
        /// </summary>
        public FileFormatSetting FileFormatSettings
        {
            set;
            get;
        }

        /// <summary>
        /// Setting saving. default constructor.
        /// </summary>
        public SaveSetting()
        {
            Format = SaveFormat.JPEG;

            TargetFolderIndex = TargetFolderIndex.Pictures;
            TargetFolder = string.Empty;

            FileNamingScheme = new FileNamingScheme();
            FileNamingScheme.Add(new FixedStringCharacterNamingItem());
            FileNamingScheme.Add(new DateTimeCharacterNamingItem());
            FileNamingScheme.Add(new CounterCharacterNamingItem(3, 1));

            JobSeparationSettings = new JobSeparationSetting();
            FileFormatSettings = new FileFormatSetting();
        }

        public string GetSaveFolder()
        {
            string saveFolder;
            if (this.TargetFolderIndex == TargetFolderIndex.Documents)
            {
                saveFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            }
            else if (this.TargetFolderIndex == TargetFolderIndex.Pictures)
            {
                saveFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);
            }
            else
            {
                saveFolder = this.TargetFolder;
            }
            return saveFolder;
        }

        /// <summary>
        /// ctor from specified iniFile
        /// </summary>
        /// <param name="fileName">iniFile</param>
        public SaveSetting(string fileName)
        {
            IniDocument doc = new IniDocument();
            doc.Load(fileName);

            Format = (SaveFormat)doc.GetValueAsInt(SaveKey, "FileFormat", (int)SaveFormat.JPEG);
            TargetFolderIndex = (TargetFolderIndex)doc.GetValueAsInt(SaveKey, "TargetFolderIndex", (int)TargetFolderIndex.Documents);
            TargetFolder = doc.GetValueAsString(SaveKey, "TargetFolder", string.Empty);

            FileNamingScheme = new FileNamingScheme();
            FileNamingScheme.Load(fileName);

            JobSeparationSettings = new JobSeparationSetting();
            JobSeparationSettings.Load(fileName);

            FileFormatSettings = new FileFormatSetting(fileName, SaveKey);
        }

        public SaveSetting(string fileName, string sectionName)
        {
            IniDocument doc = new IniDocument();
            doc.Load(fileName);

            Format = (SaveFormat)doc.GetValueAsInt(sectionName, "FileFormat", (int)SaveFormat.JPEG);
            TargetFolderIndex = (TargetFolderIndex)doc.GetValueAsInt(sectionName, "TargetFolderIndex", (int)TargetFolderIndex.Documents);
            TargetFolder = doc.GetValueAsString(sectionName, "TargetFolder", string.Empty);

            FileNamingScheme = new FileNamingScheme();
            FileNamingScheme.Load(fileName, sectionName);

            JobSeparationSettings = new JobSeparationSetting();
            JobSeparationSettings.Load(fileName, sectionName);

            FileFormatSettings = new FileFormatSetting(fileName, sectionName);
        }

        /// <summary>
        /// Create a copy of this setting.
        /// </summary>
        /// <param name="setting"></param>
        public SaveSetting(SaveSetting setting)
        {
            Format = setting.Format;

            TargetFolderIndex = setting.TargetFolderIndex;
            TargetFolder = setting.TargetFolder;

            this.FileNamingScheme = new FileNamingScheme(setting.FileNamingScheme);
            this.JobSeparationSettings = new JobSeparationSetting(setting.JobSeparationSettings);
            this.FileFormatSettings = new FileFormatSetting(setting.FileFormatSettings);
        }


        /// <summary>
        /// Save setting in iniFile.
        /// </summary>
        /// <param name="fileName"></param>
        public void Save(string fileName)
        {
            IniDocument doc = new IniDocument();
            doc.Load(fileName);

            doc.SetValueAsInt(SaveKey, "FileFormat", (int)Format);
            doc.SetValueAsInt(SaveKey, "TargetFolderIndex", (int)TargetFolderIndex);
            doc.SetValueAsString(SaveKey, "TargetFolder", TargetFolder);
            doc.Save(fileName);


            FileNamingScheme.Save(fileName);
            JobSeparationSettings.Save(fileName);
            this.FileFormatSettings.Save(fileName, SaveKey);
        }

        /// <summary>
        /// Save settings supporting new iniFile FORMAT & sectionName
        /// </summary>
        /// <param name="file"></param>
        /// <param name="section"></param>
        internal void Save(string file, string section)
        {
            //Load the ini file
            IniDocument doc = new IniDocument();
            doc.Load(file);

            doc.SetValueAsInt(section, "FileFormat", (int)Format);
            doc.SetValueAsInt(section, "TargetFolderIndex", (int)TargetFolderIndex);
            doc.SetValueAsString(section, "TargetFolder", TargetFolder);
            doc.Save(file);

            FileNamingScheme.Save(file, section);
            JobSeparationSettings.Save(file, section);
            FileFormatSettings.Save(file, section);
        }

        /// <summary>
        /// File extension string (including the '.') corresponding to the file format.
        /// </summary>
        public static string GetFileExtension(SaveFormat format)
        {
            switch (format)
            {
                case SaveFormat.BMP: return ".bmp";
                case SaveFormat.JPEG: return ".jpg";
                case SaveFormat.TIFF: return ".tif";
                case SaveFormat.MultiTiff: return ".tif";
                case SaveFormat.PDF: return ".pdf";
                case SaveFormat.PNG: return ".png";

                default: return string.Empty;
            }
        }
    }
}

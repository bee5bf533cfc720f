/*
 * Static helpers used across the capture code: hex parsing and formatting, temporary file naming,
 * byte-length checks and trimming under Encoding.Default, localized string lookup from .def files,
 * size comparisons, registry key paths, long-path expansion, and conversion between real folder
 * paths and %NAME% placeholders. PathToEnvironmentVariable first expands the path through
 * GetLongPath and then swaps known folder prefixes for placeholders, and EnvironmentVariableToPath
 * maps those placeholders back. GetTempFileName depends on GetTempDirectory, which caches its
 * folder in a static field after the first call. SaveAsPng falls back to SavePngWithRawBytes for
 * 24-bit RGB images when a plain save throws.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Drawing;
using System.Security.Permissions;
using System.Globalization;
using System.Threading;

using Microsoft.Win32;

namespace DocumentCapture
{
    public static class ProjectUtility
    {

        /// <summary>
        /// Parses with Convert.ToInt32 in base 16, which also accepts a leading 0x, so "0x04B8"
        /// gives 1208. Strings of three characters or fewer give 0, and invalid digits throw
        /// FormatException.
        /// </summary>
        public static int ReadHex(string value)
        {
            if (value.Length > 3)
            {
                value = value.Trim();
                return Convert.ToInt32(value, 16);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Writes "0x" followed by at least four upper-case hex digits, so 1208 becomes "0x04B8"
        /// and 70000 becomes "0x11170".
        /// </summary>
        public static string CreateHexString(int value)
        {
            return "0x" + value.ToString("X4", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Next number tried for temp file names. It only grows, and it is not advanced when a name
        /// is returned, so the same name comes back until a file with that name exists.
        /// </summary>
        private static int tempCounter;
        /// <summary>
        /// Builds "temp" + counter + extension in the temp folder and steps the counter past names
        /// already taken: with ".png" and temp0.png present, it returns temp1.png. The extension is
        /// appended as given, and no file is created here.
        /// </summary>
        public static string GetTempFileName(string extension)
        {
            string tempDir = ProjectUtility.GetTempDirectory();

            // A failure to create the folder is ignored, and the name is still built inside it.
            try
            {
                if (!Directory.Exists(tempDir))
                {
                    Directory.CreateDirectory(tempDir);
                }                
            }
            catch
            {
                // Try to get a temp file name with the original temp folder.
            }
            string tempname = Path.Combine(tempDir, "temp" + tempCounter.ToString(System.Globalization.CultureInfo.InvariantCulture) + extension);
            while (File.Exists(tempname))
            {
                tempCounter++;
                tempname = Path.Combine(tempDir, "temp" + tempCounter.ToString(System.Globalization.CultureInfo.InvariantCulture) + extension);
            }

            return tempname;
        }

        private static string tempPath;
        /// <summary>
        /// Computes the subfolder of the user's temp path once, creates it if it is missing, and
        /// caches the path for the process. Later calls do not check that the folder still exists,
        /// which is why GetTempFileName checks again.
        /// </summary>
        public static string GetTempDirectory()
        {
            if (tempPath == null)
            {
                tempPath = Path.Combine(Path.GetTempPath(), "DalleNo");
                
                if (!Directory.Exists(tempPath))
                {
                    Directory.CreateDirectory(tempPath);
                }
            }
            return tempPath;
        }
        
        /// <summary>
        /// Check if the length of the specified text is valid in bytes. If the text's length does not exceed the specified byte length,
        /// return true. Otherwise return false.
        /// </summary>
        /// <param name="maxLengthInBytes">Maximum length in bytes for the text. It should be a non-negative integer.</param>
        /// <param name="text">The text to be check its length.</param>
        public static bool IsValidLengthStringInBytes(string text, int maxLengthInBytes)
        {
            // Null or empty text has zero bytes, so it fits any non-negative limit.
            if (string.IsNullOrEmpty(text))
            {
                return maxLengthInBytes >= 0;
            }
            else
            {
                // Counts bytes under Encoding.Default, so the result depends on the platform's
                // default encoding. In a double-byte code page, for example, each CJK character
                // counts as two bytes.
                return Encoding.Default.GetByteCount(text) <= maxLengthInBytes;                
            }
        }

        /// <summary>
        /// Get the sub string of the specified string whose length is less than or equal to the specified length.
        /// </summary>
        /// <param name="maxLenInBytes">The number of bytes the sub string contains at maximum.</param>
        /// <param name="text">The string.</param>
        /// <returns>The sub string of the text whose length is less than or equal to maxLenInBytes.</returns>
        public static string SubStringWithByteLength(string text, int maxLenInBytes)
        {
            // Encodes one char at a time and stops at the first char that would push the total
            // past the limit, so a multi-byte character is never cut in half. With a limit of 3
            // and a double-byte "あ", "AあB" gives "Aあ": 1 + 2 = 3, and B would make 4. A null text
            // throws.
            int strLength = 0;
            System.Text.StringBuilder builder = new StringBuilder();
            foreach (char ch in text)
            {
                byte[] charByteArray = Encoding.Default.GetBytes(new char[] { ch });
                if (charByteArray.Length + strLength > maxLenInBytes)
                    break;
                builder.Append(ch);
                strLength += charByteArray.Length;

            }
            return builder.ToString();
        }

        /// <summary>
        /// Reads keyName from the .def file chosen by GetStringFileName, looking first in section
        /// "String" and then in section "-". A missing file or key yields an empty string.
        /// </summary>
        public static string LoadString(string baseDir, string name, string keyName)
        {
            string file = GetStringFileName(baseDir, name);
            if (File.Exists(file))
            {
                IniDocument doc = new IniDocument();
                doc.Load(file);
                string str = doc.GetValueAsString("String", keyName, string.Empty);
                if (string.IsNullOrEmpty(str))
                {
                    str = doc.GetValueAsString("-", keyName, string.Empty);
                }
                return str;
            } // file
            else
            {
                return string.Empty;
            }
        }
        
        /// <summary>
        /// Looks in baseDir\name and falls back in three steps. It first tries the full UI culture
        /// tag with '_' for '-' (String_ja_JP.def for ja-JP), then the two-letter language
        /// (String_ja.def), then String.def. That last path is returned even if it does not exist,
        /// and LoadString checks it.
        /// </summary>
        private static string GetStringFileName(string baseDir, string name)
        {
            string stringDir = Path.Combine(baseDir, name);
            System.Globalization.CultureInfo current = Thread.CurrentThread.CurrentUICulture;
            string str = current.IetfLanguageTag;
            str = str.Replace('-', '_');            
            string result = stringDir + System.IO.Path.DirectorySeparatorChar + "String_" + str + ".def";
            if (!File.Exists(result))
            {
                result = stringDir + System.IO.Path.DirectorySeparatorChar + "String_" + current.TwoLetterISOLanguageName + ".def";
                if (!File.Exists(result))
                {
                    result = stringDir + System.IO.Path.DirectorySeparatorChar + "String.def";
                }
            }
            return result;
        }

        /// <summary>
        /// Replaces sz1 only when sz2 is at least as large in both dimensions, so an 8x10 sz1
        /// becomes 8.5x11. If sz2 is larger in one dimension only, sz1 is kept.
        /// </summary>
        public static void ReplaceIfLarge(ref SizeF sz1, SizeF sz2)
        {
            if (sz1.Width <= sz2.Width && sz1.Height <= sz2.Height)
            {
                sz1 = sz2;
            }
        }

        /// <summary>
        /// Tolerance in the same units as the sizes compared by IsAlmostGreater.
        /// </summary>
        private const float Epsilon = 0.1f;
        /// <summary>
        /// Check whether the scan area szArea is almost equal or greater than the paper area paperArea.
        /// </summary>
        /// <param name="szArea">The size of the scan area.</param>
        /// <param name="paperArea">The size of the paper area.</param>
        public static bool IsAlmostGreater(SizeF szArea, RectangleF paperArea)
        {
            // Each dimension must reach the paper within Epsilon. Against paper 8.5 wide, a width
            // of 8.45 passes (8.55 >= 8.5), but 8.35 fails.
            return szArea.Width + ProjectUtility.Epsilon >= paperArea.Width && szArea.Height + ProjectUtility.Epsilon >= paperArea.Height;
        }

        /// <summary>
        /// Builds the per-model registry key path, with the model id as four upper-case hex digits.
        /// MakeSaveRegistryName adds project and stream parts after the same prefix.
        /// </summary>
        public static string GetPhotoScanSaveFormatRegsitryKey(DeviceInfo di)
        {
            return @"Software\Mivolix\Easy Photo Scan\Model" + di.ModelId.ToString("X4", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gets the long path.
        /// </summary>
        /// <remarks>
        /// the implementation is based on http://msdn.microsoft.com/en-us/library/aa364980(VS.85).aspx
        /// </remarks>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        public static string GetLongPath(string path)
        {
            // Null or empty paths are returned unchanged.
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }
            // A path that is not an existing file is rebuilt from its recursively processed
            // parent, with the last element appended as given. Directories take this route too,
            // since File.Exists is false for them, and the recursion stops at the root, where
            // GetDirectoryName gives an empty or null parent.
            if (!File.Exists(path))
            {
                try
                {
                    string parent = Path.GetDirectoryName(path);
                    if (String.IsNullOrEmpty(parent))
                    {
                        return path;
                    }
                    return Path.Combine(GetLongPath(parent), Path.GetFileName(path));
                }
                catch (ArgumentException)
                { 
                    // Invalid path characters make the path methods throw ArgumentException, and
                    // the input is then returned as it is.
                    return path; 
                }
            }
            else
            {
                // For an existing file, each element after the root is looked up in its parent
                // with GetFileSystemInfos, and the match's FullName carries the long, correctly
                // cased name. For example, C:\PROGRA~1\a.txt becomes C:\Program Files\a.txt.
                string root = Path.GetPathRoot(path);

                string[] pathElements = path.Substring(root.Length).Split(Path.DirectorySeparatorChar);

                string ret = root;
                foreach (string element in pathElements)
                {
                    DirectoryInfo rootInfo = new DirectoryInfo(ret);
                    FileSystemInfo[] fsInfos = rootInfo.GetFileSystemInfos(element);
                    // If an element has zero matches, or several (which a wildcard character in it
                    // can cause), expansion stops and the input is returned.
                    if (fsInfos.Length == 1)
                    {
                        ret = fsInfos[0].FullName;
                    }
                    else
                    {
                        return path;
                    }
                }

                return ret;
            }
        }

        /// <summary>
        /// The project id is written as four decimal digits and a nonzero stream as two. Model
        /// 0x04B8, project 12 and stream 3 give a key ending in Model04B8\CustomProject0012.03, and
        /// stream 0 drops the ".03" part.
        /// </summary>
        public static string MakeSaveRegistryName(int modelId, int projectId, int streamNumber)
        {
            if(streamNumber == 0) {
                return @"Software\Mivolix\Easy Photo Scan\Model" + modelId.ToString("X4", CultureInfo.InvariantCulture) + @"\CustomProject" + projectId.ToString("D4", CultureInfo.InvariantCulture);  
            } else {
                return @"Software\Mivolix\Easy Photo Scan\Model" + modelId.ToString("X4", CultureInfo.InvariantCulture) + @"\CustomProject" + projectId.ToString("D4", CultureInfo.InvariantCulture) + "." + streamNumber.ToString("D2", CultureInfo.InvariantCulture);
            }
        }

        #region Environment variables
        /// <summary>
        /// Replaces the special folder's path with the placeholder only when the path starts with
        /// it, ignoring case. An empty path, or a special folder that has no path on this system,
        /// leaves the path unchanged.
        /// </summary>
        private static string ReplacePathWithEnvironmentVariable(string path, Environment.SpecialFolder specialFolder, string environmentVariable)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }

            string folder = Environment.GetFolderPath(specialFolder);
            if (string.IsNullOrEmpty(folder))
            {
                return path;
            }

            if (path.StartsWith(folder, StringComparison.OrdinalIgnoreCase))
            {
                path = path.Replace(folder, environmentVariable);
            }
            return path;
        }

        /// <summary>
        /// Expanding short names first lets a path written in 8.3 form match the long folder paths.
        /// The calls then run in a fixed order, and once a placeholder has replaced the prefix,
        /// later checks no longer match, so the first matching folder wins.
        /// </summary>
        public static string PathToEnvironmentVariable(string path)
        {
            path = GetLongPath(path);
            path = ReplacePathWithEnvironmentVariable(path, Environment.SpecialFolder.MyPictures, "%PICTURES%");
            path = ReplacePathWithEnvironmentVariable(path, Environment.SpecialFolder.Personal, "%DOCUMENTS%");
            path = ReplacePathWithEnvironmentVariable(path, Environment.SpecialFolder.DesktopDirectory, "%DESKTOP%");
            path = ReplacePathWithEnvironmentVariable(path, Environment.SpecialFolder.ApplicationData, "%APPDATA%");
            path = ReplacePathWithEnvironmentVariable(path, Environment.SpecialFolder.Personal, "%PERSONAL%");
            
            // GetTempPath ends with a separator, so GetDirectoryName yields the temp folder itself
            // without that trailing separator, and the prefix check compares against this form.
            string folder = Path.GetDirectoryName(Path.GetTempPath());
            if (!string.IsNullOrEmpty(folder)
                && !string.IsNullOrEmpty(path)
                && path.StartsWith(folder, StringComparison.OrdinalIgnoreCase))
            {
                path = path.Replace(folder, "%TEMP%");
            }

            return path;
        }


        /// <summary>
        /// Maps each placeholder at the start of the path back to the matching folder of the
        /// current user, so stored paths resolve on the account that reads them. A null path
        /// throws.
        /// </summary>
        public static string EnvironmentVariableToPath(string path)
        {
            if (path.StartsWith("%PICTURES%", StringComparison.OrdinalIgnoreCase))
            {
                path = path.Replace("%PICTURES%", Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));
            }

            if (path.StartsWith("%DOCUMENTS%", StringComparison.OrdinalIgnoreCase))
            {
                path = path.Replace("%DOCUMENTS%", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            }

            if (path.StartsWith("%DESKTOP%", StringComparison.OrdinalIgnoreCase))
            {
                path = path.Replace("%DESKTOP%", Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
            }

            if (path.StartsWith("%APPDATA%", StringComparison.OrdinalIgnoreCase))
            {
                path = path.Replace("%APPDATA%", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            }
            if (path.StartsWith("%PERSONAL%", StringComparison.OrdinalIgnoreCase))
            {
                path = path.Replace("%PERSONAL%", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            }

            if (path.StartsWith("%TEMP%", StringComparison.OrdinalIgnoreCase))
            {
                // %TEMP% expands to the temp folder without its trailing separator, the same form
                // PathToEnvironmentVariable replaced.
                path = path.Replace("%TEMP%", Path.GetDirectoryName(Path.GetTempPath()));
            }
            return path;
        }
        #endregion

        /// <summary>
        /// Saves as PNG without loss of difference of stride between GDI and ImageIO
        /// </summary>
        /// <remarks>
        /// IIO# is factored out. It is better to resolve the difference in ImageIO. Bad Workaround with 3rd party GDI dependancy
        /// </remarks>
        [SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public static void SaveAsPng(Image img, string fileName)
        {
            // A direct save is tried first. Any exception from it leads to a second attempt chosen
            // by pixel format, and an exception there propagates to the caller.
            bool isSaved = false;

            try
            {
                // MS Image can save 24 BBP image correctly. Just do simple saving if saving file is success.
                img.Save(fileName, System.Drawing.Imaging.ImageFormat.Png);
                isSaved = true;
            }
            catch (Exception)
            {
                // Try to save file with workaround if Image saving failed.
            }

            if (!isSaved)
            {
                // A 24-bit RGB image is wrapped again over its own pixel buffer. Any other format
                // is copied into a new Bitmap, which uses 32-bit ARGB, and saved from that copy.
                if (img.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb)
                {
                    SavePngWithRawBytes(img, fileName);
                }
                else
                {
                    using (Bitmap bitmap = new Bitmap(img))
                    {
                        bitmap.Save(fileName, System.Drawing.Imaging.ImageFormat.Png);
                    }
                }
            }
        }

        /// <summary>
        /// Removes every character that Path.GetInvalidFileNameChars reports, wherever it occurs,
        /// with nothing put in its place, so on Windows "a/b:c" becomes "abc". A null name throws.
        /// </summary>
        public static string GetValidFileName(string fileName)
        {
            // For avoding IlligalCharaterException by creating FileStream in UserImageReader.OpenImageReader()
            char[] invalidChars = Path.GetInvalidFileNameChars();
            foreach (char ch in invalidChars)
            {
                int pos;
                while ((pos = fileName.IndexOf(ch)) >= 0)
                {
                    fileName = fileName.Remove(pos, 1);
                }
            }
            return fileName;
        }

        /// <summary>
        /// Japanese, Korean and any Chinese UI culture get year-first dates. Only en-US (LCID
        /// 0x0409) gets month-first, and every other culture, en-GB included, gets day-first.
        /// </summary>
        public static DateFormat GetDefaultDateFormat()
        {
            System.Globalization.CultureInfo ci = System.Threading.Thread.CurrentThread.CurrentUICulture;
            if (ci.ThreeLetterISOLanguageName == "jpn" || ci.ThreeLetterISOLanguageName == "kor" || ci.TwoLetterISOLanguageName == "zh")
            {
                return DateFormat.YYYYMMDD;
            }
            else if (ci.LCID == 0x0409) // en-US
            {
                return DateFormat.MMDDYYYY;
            }
            else
            {
                return DateFormat.DDMMYYYY;
            }
        }

        /// <summary>
        /// Saves the specified bitmap as PNG by wrapping its raw pixel buffer in a new bitmap.
        /// </summary>
        /// <param name="img">The image.</param>
        /// <param name="fileName">The file name.</param>
        private static void SavePngWithRawBytes(Image img, string fileName)
        {
            // The caller must pass a Bitmap, or the cast throws InvalidCastException.
            System.Drawing.Imaging.BitmapData bitmapData = null;
            System.Drawing.Bitmap bitmap = (Bitmap)img;
            try
            {
                // Locks the whole image read-only in its own pixel format, so Scan0 and Stride
                // describe the existing buffer.
                bitmapData = bitmap.LockBits(
                    new Rectangle(0, 0, img.Width, img.Height),
                    System.Drawing.Imaging.ImageLockMode.ReadOnly,
                     bitmap.PixelFormat);
                // The copy uses the locked memory rather than owning it. It must therefore be
                // saved and disposed before UnlockBits in the finally block releases that memory.
                using (Bitmap copy = new Bitmap(img.Width,
                                               img.Height,
                                               bitmapData.Stride,
                                               img.PixelFormat,
                                               bitmapData.Scan0))
                {
                    // A bitmap built this way starts with a default resolution, so the source DPI
                    // is copied to keep it in the PNG.
                    copy.SetResolution(img.HorizontalResolution, img.VerticalResolution);
                    copy.Save(fileName, System.Drawing.Imaging.ImageFormat.Png);
                }
            }
            finally
            {
                // UnlockBits runs only if LockBits succeeded, and it runs even when saving throws.
                if (bitmapData != null)
                {
                    bitmap.UnlockBits(bitmapData);
                }
            } // img
        } // method

    }
}

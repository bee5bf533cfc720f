using System;
using System.Reflection;
using System.Threading;
using System.Globalization;

namespace DocumentCapture
{
    /// <summary>
    /// Represents a date/time character naming scheme item.
    /// </summary>
    public class DateTimeCharacterNamingItem : INamingSchemeItem, ICloneable
    {
        /// <summary>
        /// Replaced with DateTime.Now by ToString when UseCurrentTime is set, and by UpdateTime;
        /// otherwise it keeps the value it was built with.
        /// </summary>
        private DateTime dateTime;
        private bool isDirectory;
        private TimeFormat timeFormat;
        private DateFormat dateFormat;
        public DateFormat DateFormat
        {
            get { return dateFormat; }
        }
        public TimeFormat TimeFormat
        {
            get { return timeFormat; }
        }

        internal bool UseCurrentTime { get; set; }

        /// <summary>
        /// Written to the ini section as "TypeId"; changing it stops previously saved sections from
        /// matching this class.
        /// </summary>
        private readonly Guid typeId = new Guid("9BE18BDD-6A20-4D8F-AB58-54C3E136ED21");
        /// <summary>
        /// Initializes a new instance of the DateTimeCharacterNamingItem class.
        /// </summary>
        /// <param name="dateTime">DateTime struct representing a date and time.</param>
        public DateTimeCharacterNamingItem(DateTime dateTime)
        {
            this.dateTime = dateTime;
            // This constructor leaves timeFormat at its default enum value, so whether a time part
            // appears depends on what that value is.
            dateFormat = GetDefaultDateFormat();
            // default
            UseCurrentTime = false;
        }

        /// <summary>
        /// Initializes a new instance of the DateTimeCharacterNamingItem class.
        /// </summary>
        /// <param name="dateTime">DateTime struct representing a date and time.</param>
        /// <param name="format">Data format. </param>
        public DateTimeCharacterNamingItem(DateTime dateTime, DateFormat format)
        {
            this.dateTime = dateTime;
            dateFormat = format;
            timeFormat = TimeFormat.None;
            // default
            UseCurrentTime = false;
        }

        /// <summary>
        /// Initializes a new instance of the DateTimeCharacterNamingItem class.
        /// </summary>
        /// <param name="dateTime">DateTime struct representing a date and time.</param>
        /// <param name="format">Data format.</param>
        /// <param name="timeFormat">Time format.</param>
        public DateTimeCharacterNamingItem(DateTime dateTime, DateFormat format, TimeFormat timeFormat)
        {
            this.dateTime = dateTime;
            dateFormat = format;
            this.timeFormat = timeFormat;
            // default
            UseCurrentTime = false;
        }

        /// <summary>
        /// Initializes a new instance of the DateTimeCharacterNamingItem class.
        /// </summary>
        public DateTimeCharacterNamingItem()
        {
            dateTime = DateTime.Now;
            dateFormat = GetDefaultDateFormat();
            // default
            UseCurrentTime = false;
        }

        /// <summary>
        /// Initializes a new instance of the DateTimeCharacterNamingItem class.
        /// </summary>
        /// <param name="dateTime">DateTime struct representing a date and time.</param>
        /// <param name="isDirectory">If true, this naming item is used as a prefix to a directory.</param>
        public DateTimeCharacterNamingItem(DateTime dateTime, bool isDirectory)
        {
            this.dateTime = dateTime;
            dateFormat = GetDefaultDateFormat();
            this.isDirectory = isDirectory;
            // default
            UseCurrentTime = false;
        }

        /// <summary>
        /// Returns a Photo Scan default date format.
        /// </summary>
        /// <returns>Default date format.</returns>
        public static DateFormat GetDefaultDateFormat()
        {
            // Chosen from the UI culture, not the formatting culture; a Japanese UI on an
            // English-formatted system still gets year-first.
            CultureInfo currentCulture = Thread.CurrentThread.CurrentUICulture;
            if (currentCulture.ThreeLetterISOLanguageName == "jpn" ||
                currentCulture.ThreeLetterISOLanguageName == "kor" ||
                currentCulture.TwoLetterISOLanguageName == "zh")
            {
                // Japanese, Korean and every Chinese variant put the year first, e.g. 15 March
                // 2024 gives "20240315".
                return DateFormat.YYYYMMDD;
            }
            // Only LCID 1033 (en-US) gets month-first; other English cultures such as en-GB fall
            // through to day-first.
            if (currentCulture.LCID == 1033 /*English*/)
            {
                return DateFormat.MMDDYYYY;
            }
            return DateFormat.DDMMYYYY;
        }

        /// <summary>
        /// Initializes a new instance of the DateTimeCharacterNamingItem class.
        /// </summary>
        /// <param name="dateTime">DateTime struct representing a date and time.</param>
        /// <param name="isDirectory">If true, this naming item is used as a prefix to a directory.</param>
        /// <param name="dateFormat">Date format.</param>
        /// <param name="timeFormat">Time format.</param>
        public DateTimeCharacterNamingItem(DateTime dateTime, bool isDirectory, DateFormat dateFormat, TimeFormat timeFormat)
        {
            this.dateTime = dateTime;
            this.isDirectory = isDirectory;
            this.dateFormat = dateFormat;
            this.timeFormat = timeFormat;
            // default
            UseCurrentTime = false;
        }

        /// <summary>
        /// Returns the a new string that represents this object.
        /// </summary>
        /// <returns>A new string that represents this object.</returns>
        public override string ToString()
        {
            // With UseCurrentTime set, each call re-reads the clock and overwrites the stored
            // time, so two calls can return different names.
            if (UseCurrentTime)
            {
                dateTime = DateTime.Now;
            }
            string result = GetDateString();
            if (TimeFormat != TimeFormat.None)
            {
                // Date and time are joined by "-", e.g. YYYYMMDD with HHMMSS at 15 March 2024
                // 09:05:07 gives "20240315-090507".
                return result + "-" + GetTimeString();
            }
            return result;
        }

        private string GetTimeString()
        {
            switch (TimeFormat)
            {
                // Time uses "-" or "." instead of ":" so the result can be used in file and folder
                // names.
                case TimeFormat.HH_MM_SS: return dateTime.ToString("HH-mm-ss");
                case TimeFormat.HHdotMMdotSS: return dateTime.ToString("HH.mm.ss");
                case TimeFormat.HHMMSS:
                default:
                    // HHMMSS and any undefined value both produce the compact form "090507".
                    return dateTime.ToString("HHmmss");
            }
        }

        private string GetDateString()
        {
            switch (dateFormat)
            {
                // These formats use the current culture, so a non-Gregorian calendar culture would
                // change the year digits.
                case DateFormat.YYYYMMDD: return dateTime.ToString("yyyyMMdd");
                case DateFormat.YYYY_MM_DD: return dateTime.ToString("yyyy-MM-dd");
                
                case DateFormat.DDMMYYYY: return dateTime.ToString("ddMMyyyy");
                case DateFormat.DD_MM_YYYY: return dateTime.ToString("dd-MM-yyyy");
                
                case DateFormat.MMDDYYYY: return dateTime.ToString("MMddyyyy");
                case DateFormat.MM_DD_YYYY: return dateTime.ToString("MM-dd-yyyy");
                default:
                    // Unknown values fall back to year-first compact, matching YYYYMMDD.
                    return dateTime.ToString("yyyyMMdd");
            }
        }

        /// <summary>
        /// If true, this naming item is used as a prefix to a directory.
        /// </summary>
        public bool IsDirectory
        {
            get { return isDirectory; }
        }

        /// <summary>
        /// The unique identifier of this class.
        /// </summary>
        public Guid TypeId
        {
            get { return typeId; }
        }

        /// <summary>
        /// Saves this object's settings to an ini document.
        /// </summary>
        /// <param name="document">An ini document to save settings.</param>
        /// <param name="sectionName">A section name to be saved.</param>
        public void Save(IniDocument document, string sectionName)
        {
            // The key is "IsFolder" although the property is IsDirectory; Load reads the same key,
            // so both must change together.
            document.SetValueAsString(sectionName, "TypeId", TypeId.ToString());
            document.SetValueAsInt(sectionName, "IsFolder", IsDirectory ? 1 : 0);
            // UseCurrentTime and the date/time value itself are not saved; a loaded item keeps the
            // time it already had.
            document.SetValueAsInt(sectionName, "DateFormat", (int)dateFormat);
            // Saved as the numeric enum value, so renumbering DateFormat or TimeFormat changes
            // what older files mean.
            document.SetValueAsInt(sectionName, "TimeFormat", (int)TimeFormat);
        }

        /// <summary>
        /// Load a section from an ini document.
        /// </summary>
        /// <param name="document">An ini document to read.</param>
        /// <param name="sectionName">A section name to be read.</param>
        public void Load(IniDocument document, string sectionName)
        {
            // A missing IsFolder key reads as 0, i.e. not a directory.
            isDirectory = document.GetValueAsInt(sectionName, "IsFolder", 0) != 0;
            int value = document.GetValueAsInt(sectionName, "DateFormat", 0);
            // Out-of-range numbers are ignored and the current format is kept rather than casting
            // an undefined enum value.
            if (Enum.IsDefined(typeof(DateFormat), value))
            {
                dateFormat = (DateFormat)value;
            }
            // A missing key reads as 0 and is accepted only if 0 is a defined TimeFormat.
            value = document.GetValueAsInt(sectionName, "TimeFormat", 0);
            if (Enum.IsDefined(typeof(TimeFormat), value))
            {
                timeFormat = (TimeFormat)value;
            }
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>A new object that is a copy of this instance.</returns>
        public object Clone()
        {
            // UseCurrentTime is not passed on, so a clone always starts with it false.
            return new DateTimeCharacterNamingItem(dateTime, isDirectory, dateFormat, timeFormat);
        }

        internal void UpdateTime()
        {
            dateTime = DateTime.Now;
        }
    }
}

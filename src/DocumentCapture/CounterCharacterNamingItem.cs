using System;
using System.Text;

namespace DocumentCapture
{
    /// <summary>
    /// Represents a counter character naming scheme item.
    /// </summary>
    public class CounterCharacterNamingItem : INamingSchemeItem, ICloneable
    {
        private int counter;
        private int numberOfDigit = 3;
        private int startNumber;
        private bool isDirectory;
        private int maxNumber;

        public int NumberOfDigit
        {
            get { return numberOfDigit; }
        }

        /// <summary>
        /// The current counter.
        /// </summary>
        public int Counter
        {
            get { return counter; }
            set
            {
                if (value > Max)
                {
                    counter = 1;
                }
                else
                {
                    // Values below 1 become 1; values above Max also wrap to 1 in the branch
                    // above. With 3 digits, 1000 becomes 1 and 0 becomes 1.
                    counter = Math.Max(1, Math.Min(value, Max));
                }
            }
        }

        /// <summary>
        /// The start number.
        /// </summary>
        public int StartNumber
        {
            get { return startNumber; }
        }

        /// <summary>
        /// Gets the maximum counter value.
        /// </summary>
        public int Max
        {
            get { return maxNumber; }
        }

        private readonly Guid typeId = new Guid("3245BA93-C27A-451B-98BF-DB2D13A6798F");

        /// <summary>
        /// Initializes a new instance of the CounterCharacterNamingItem class.
        /// </summary>
        public CounterCharacterNamingItem()
        {
            // Must run after numberOfDigit is set; here it uses the field's initial value of 3,
            // giving Max 999.
            SetMaxNumber();
            startNumber = 1;
            counter = 1;
        }

        private void SetMaxNumber()
        {
            // Max is the largest number that fits in the digit count, e.g. 3 digits gives 10^3 - 1
            // = 999. Ten or more digits overflow int.
            maxNumber = (int)Math.Pow(10, NumberOfDigit) - 1;
        }

        /// <summary>
        /// Initializes a new instance of the CounterCharacterNamingItem class.
        /// </summary>
        /// <param name="numberOfDigit">The number of digit in this naming item.</param>
        /// <param name="counter">The counter.</param>
        public CounterCharacterNamingItem(int numberOfDigit, int counter)
        {
            // Digit count is at least 1, so Max is at least 9.
            this.numberOfDigit = Math.Max(1, numberOfDigit);
            // The counter is stored as given, bypassing the range clamp in the Counter setter.
            this.counter = counter;
            this.startNumber = counter;
            SetMaxNumber();
        }

        /// <summary>
        /// Initializes a new instance of the CounterCharacterNamingItem class.
        /// </summary>
        /// <param name="numberOfDigit">The number of digit in this naming item.</param>
        /// <param name="counter">The counter.</param>
        /// <param name="isDirectory">
        /// If true, this naming item is used as a prefix to a directory.
        /// </param>
        public CounterCharacterNamingItem(int numberOfDigit, int counter, bool isDirectory)
        {
            this.numberOfDigit = Math.Max(1, numberOfDigit);
            this.counter = counter;
            this.startNumber = counter;
            this.isDirectory = isDirectory;
            SetMaxNumber();
        }

        /// <summary>
        /// Returns a string representing the current value of counter.
        /// </summary>
        /// <returns>A string representing an integer.</returns>
        public override string ToString()
        {
            StringBuilder buffer = new StringBuilder();
            // Builds a format of numberOfDigit zeros, e.g. "000", so 7 prints as "007"; values
            // with more digits print in full.
            for (int i = 0; i < numberOfDigit; ++i)
            {
                buffer.Append("0");
            }
            return counter.ToString(buffer.ToString());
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
            document.SetValueAsString(sectionName, "TypeId", TypeId.ToString());
            document.SetValueAsInt(sectionName, "IsFolder", IsDirectory ? 1 : 0);
            document.SetValueAsInt(sectionName, "Counter", counter);
            document.SetValueAsInt(sectionName, "NumberOfDigit", numberOfDigit);
        }

        /// <summary>
        /// Load a section from an ini document.
        /// </summary>
        /// <param name="document">An ini document to read.</param>
        /// <param name="sectionName">A section name to be read.</param>
        public void Load(IniDocument document, string sectionName)
        {
            isDirectory = document.GetValueAsInt(sectionName, "IsFolder", 0) != 0;
            // Missing keys keep the current values; loaded values are not range-checked.
            counter = document.GetValueAsInt(sectionName, "Counter", counter);
            numberOfDigit = document.GetValueAsInt(sectionName, "NumberOfDigit", numberOfDigit);
            // The loaded counter also becomes the start number, so StartNumber reflects the last
            // saved counter.
            startNumber = counter;
            // Max must be recomputed after numberOfDigit may have changed.
            SetMaxNumber();
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>A new object that is a copy of this instance.</returns>
        public object Clone()
        {
            // The constructor sets StartNumber to the current counter, so the clone's StartNumber
            // may differ from this one's.
            return new CounterCharacterNamingItem(numberOfDigit, counter, isDirectory);
        }
    }
}

namespace DALTAVO.Core.PersistenceHelper
{
    /// <summary>
    /// Constants that represent the current version of MetaStock for persistence work.
    /// </summary>
    public class VersionConstants
    {
        /// <summary>
        /// Current version integer
        /// </summary>
        private const int CurrentVersionAsIntExtracted = 170;

        /// <summary>
        /// The current version as a double.
        /// </summary>
        private const double CurrentVersionAsDoubleExtracted = 17.0;

        /// <summary>
        /// The current version represented as a string.
        /// </summary>
        private const string CurrentVersionAsStringExtracted = @"17.0";

        /// <summary>
        /// Gets the current version as a three digit int value (ex. 151)
        /// </summary>
        public static int CurrentVersionAsInt
        {
            get { return CurrentVersionAsIntExtracted; }
        }

        /// <summary>
        /// Gets the current version as a doubleing point number where the decimal place it denotes a Gold release (ex. 15.1 or 15.0)
        /// </summary>
        public static double CurrentversionAsDouble
        {
            get { return CurrentVersionAsDoubleExtracted; }
        }

        /// <summary>
        /// Gets the current version as a string using the decimal point to denote a Gold release (ex. "15.1" or "15.0"). Also used
        /// currently as the registry data folder during a session.
        /// </summary>
        public static string CurrentVersionAsString
        {
            get { return CurrentVersionAsStringExtracted; }
        }

        public static int DocumentContentRevision { get; set; }
    }
}

/*
 * Builds every storage path the program persists to as a string, from three bases: the folder
 * holding the running assembly, the user's Personal (documents) folder and the user's local
 * application data folder. Most per-user paths go through GetLocalAppDataDirectoryForVersion with
 * the current version string, so they land in a versioned subfolder. The SmartCharts paths go
 * through GetSmartChartsDirectory, which adds its own subfolder on top of that versioned folder.
 * Nothing is cached: each property recomputes its path on every read, and most directory paths end
 * in a backslash so callers can append names directly.
 */
namespace DALTAVO.Core.PersistenceHelper
{
    using System;
    using System.IO;
    using System.Reflection;

    /// <summary>
    /// Utility class for calculating and pulling out constant settings to be persisted. Hard coding these file paths modifies the
    /// path directly from where (we think) it should be every time and on each implementation. Best to do this work once here!
    /// </summary>
    public class PersistenceConstants : IPersistenceConstants
    {
        /// <see cref="IPersistenceConstants.ExecutableDirectory"/>
        public string ExecutableDirectory
        {
            get
            {
                var fullPath = Assembly.GetExecutingAssembly().CodeBase;
                if (fullPath.StartsWith(@"file:"))
                {
                    fullPath = new Uri(fullPath).LocalPath;
                }

                return Path.GetDirectoryName(fullPath);
            }
        }

        /// <see cref="IPersistenceConstants.MetaStockContentDirectory"/>
        public string MetaStockContentDirectory
        {
            get
            {
                // The result has no trailing backslash after the folder name, so callers must add
                // one before appending a file name.
                return TrailingSeparatorHelper.EnsureTrailingBackslash(this.ExecutableDirectory) + "MetaStock Content";
            }
        }

        /// <see cref="IPersistenceConstants.MyDocumentsDirectory"/>
        public string MyDocumentsDirectory
        {
            get
            {
                // The base here is the Personal (documents) folder rather than local application
                // data, and the path carries no version subfolder.
                return TrailingSeparatorHelper.EnsureTrailingBackslash(Environment.GetFolderPath(Environment.SpecialFolder.Personal))
                       + @"Innovative Market Analysis\MetaStock\";
            }
        }

        /// <see cref="IPersistenceConstants.FormulaDirectory"/>
        public string FormulaDirectory
        {
            get
            {
                // With the current version string "17.0" this resolves to the local application
                // data base followed by 17.0\Formulas\.
                return this.GetFormulaDirectoryForVersion(VersionConstants.CurrentVersionAsString);
            }
        }

        /// <see cref="IPersistenceConstants.GetFormulaDirectoryForVersion"/>
        public string GetFormulaDirectoryForVersion(string version)
        {
            return this.GetLocalAppDataDirectoryForVersion(version) + @"Formulas\";
        }

        /// <see cref="IPersistenceConstants.ExpertsFullPath"/>
        public string ExpertsFullPath
        {
            get
            {
                // The folder carries the dotted version and the file name the integer one, so with
                // "17.0" and 170 this gives ...\17.0\Formulas\Experts\Experts v170.fxb.
                return string.Format(@"{0}Experts\Experts v{1}.fxb", this.FormulaDirectory, VersionConstants.CurrentVersionAsInt);
            }
        }

        /// <see cref="IPersistenceConstants.ExplorationsPath"/>
        public string ExplorationsPath
        {
            get
            {
                // Same layout as ExpertsFullPath, but under an Explorations subfolder.
                return string.Format(@"{0}Explorations\Explorations v{1}.fxb", this.FormulaDirectory, VersionConstants.CurrentVersionAsInt);
            }
        }

        /// <see cref="IPersistenceConstants.ExplorationReportsPath"/>
        public string ExplorationReportsPath
        {
            get
            {
                return string.Format(this.FormulaDirectory + @"Exploration Reports\");
            }
        }

        /// <see cref="IPersistenceConstants.CustomListsDirectory"/>
        public string CustomListsDirectory
        {
            get
            {
                // Equivalent to LocalAppDataDirectory + "Lists\", since both use the current
                // version string.
                return this.GetLocalAppDataDirectoryForVersion(VersionConstants.CurrentVersionAsString) + @"Lists\";
            }
        }

        /// <see cref="IPersistenceConstants.UserDefinedPatternsDirectory"/>
        public string UserDefinedPatternsDirectory
        {
            get
            {
                // Lands inside the versioned folder, for example ...\17.0\Patterns\.
                return this.LocalAppDataDirectory + @"Patterns\";
            }
        }

        /// <see cref="IPersistenceConstants.PublicListsDirectory"/>
        public string PublicListsDirectory
        {
            get
            {
                // Shared lists sit next to the executable, while UserDefinedPublicListsDirectory
                // is the per-user counterpart inside the versioned folder.
                return TrailingSeparatorHelper.EnsureTrailingBackslash(this.ExecutableDirectory) + @"MS_MARKET_LISTS\";
            }
        }

        /// <see cref="IPersistenceConstants.UserDefinedPublicListsDirectory"/>
        public string UserDefinedPublicListsDirectory
        {
            get
            {
                return this.LocalAppDataDirectory + @"MS_MARKET_LISTS\";
            }
        }

        /// <see cref="IPersistenceConstants.LocalAppDataDirectory"/>
        public string LocalAppDataDirectory
        {
            get
            {
                return this.GetLocalAppDataDirectoryForVersion(VersionConstants.CurrentVersionAsString);
            }
        }

        /// <see cref="IPersistenceConstants.GetLocalAppDataDirectoryForVersion"/>
        public string GetLocalAppDataDirectoryForVersion(string version)
        {
            // EnsureTrailingBackslash leaves an empty string empty, and GetFolderPath returns an
            // empty string when the folder is unavailable, so in that case the result becomes a
            // relative path.
            var localBasePath = TrailingSeparatorHelper.EnsureTrailingBackslash(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)) + @"Innovative Market Analysis\MetaStock\";
            // A null or empty version returns the base shared by all versions, and any other
            // value, such as "17.0", is appended as one more folder level ending in a backslash.
            if (!string.IsNullOrEmpty(version))
            {
                localBasePath += version + @"\";
            }

            return localBasePath;
        }

        /// <see cref="IPersistenceConstants.SmartChartsForCsvTxtDirectory"/>
        public string SmartChartsForCsvTxtDirectory
        {
            get
            {
                return this.GetSmartChartsDirectory(@"CSV_TXT_OFFLINE");
            }
        }

        /// <see cref="IPersistenceConstants.SmartChartsForMSFLDirectory"/>
        public string SmartChartsForMSFLDirectory
        {
            get
            {
                return this.GetSmartChartsDirectory(@"MSFL_OFFLINE");
            }
        }

        /// <see cref="IPersistenceConstants.SmartChartsForMSLocalDirectory"/>
        public string SmartChartsForMSLocalDirectory
        {
            get
            {
                return this.GetSmartChartsDirectory(@"MS_LOCAL");
            }
        }

        /// <see cref="IPersistenceConstants.SmartChartsForOnlineDirectory"/>
        public string SmartChartsForOnlineDirectory
        {
            get
            {
                return this.GetSmartChartsDirectory(@"ONLINE");
            }
        }

        /// <see cref="IPersistenceConstants.SmartChartsRootDirectory"/>
        public string SmartChartsRootDirectory
        {
            get
            {
                // The empty string makes GetSmartChartsDirectory skip the subfolder step and
                // return the MS_SMART_CHARTS folder itself.
                return this.GetSmartChartsDirectory(string.Empty);
            }
        }

        /// <summary>
        /// Takes the provided value and creates a SmartCharts root directory along with appending it.
        /// </summary>
        /// <param name="directory">Directory to append to the SmartCharts root directory</param>
        /// <returns>Complete directory path</returns>
        private string GetSmartChartsDirectory(string directory)
        {
            // Always built on the current-version folder, so "ONLINE" gives
            // ...\17.0\MS_SMART_CHARTS\ONLINE\.
            var smartChartsDirectory = this.LocalAppDataDirectory + @"MS_SMART_CHARTS\";
            if (!string.IsNullOrEmpty(directory))
            {
                smartChartsDirectory += directory + @"\";
            }

            return smartChartsDirectory;
        }
    }
}

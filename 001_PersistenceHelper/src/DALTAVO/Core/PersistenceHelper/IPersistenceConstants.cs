namespace DALTAVO.Core.PersistenceHelper
{
    /// <summary>
    /// Supplies the standard folder paths used for program files, documents, formulas, lists,
    /// patterns, charts, experts and explorations.
    /// </summary>
    public interface IPersistenceConstants
    {
        string ExecutableDirectory { get; }

        string MetaStockContentDirectory { get; }

        string MyDocumentsDirectory { get; }

        string FormulaDirectory { get; }

        /// <summary>
        /// Returns the formula folder for the given version, unlike FormulaDirectory, which takes
        /// no version.
        /// </summary>
        string GetFormulaDirectoryForVersion(string version);

        string CustomListsDirectory { get; }

        string UserDefinedPatternsDirectory { get; }

        string PublicListsDirectory { get; }

        string UserDefinedPublicListsDirectory { get; }

        /// <summary>
        /// Returns the local appdata directory (not user specific).
        /// </summary>
        string LocalAppDataDirectory { get; }

        /// <summary>
        /// Get the local appdata directory (not user specific) for a Metastock version.
        /// </summary>
        /// <param name="version">Metastock version</param>
        /// <returns>the local appdata directory for a Metastock version.</returns>
        string GetLocalAppDataDirectoryForVersion(string version);

        /// <summary>
        /// The smart chart folders are kept apart for each data source: CSV and text, MSFL, local
        /// and online.
        /// </summary>
        string SmartChartsForCsvTxtDirectory { get; }

        string SmartChartsForMSFLDirectory { get; }

        string SmartChartsForMSLocalDirectory { get; }

        string SmartChartsForOnlineDirectory { get; }

        string SmartChartsRootDirectory { get; }

        string ExpertsFullPath { get; }

        string ExplorationsPath { get; }

        /// <summary>
        /// Exploration reports have their own path, apart from ExplorationsPath.
        /// </summary>
        string ExplorationReportsPath { get; }
    }
}

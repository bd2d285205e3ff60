/*
 * Serves chart templates from .mwt files in one folder and reports changes in that folder as
 * content events. Listing and lookup read the disk on each call and need no setup. Initialize must
 * run before any Add or Remove notification is raised. The built-in default template is always
 * listed first and also answers a null key. Watcher events become single-item Add or Remove
 * notifications.
 */
using DALTAVO.Core.MetaStock.ServiceInterface.Charting;
using DALTAVO.Core.ServicesCommon;

using DALTAVO.Core.MetaStock.Model;
using DALTAVO.Core.MetaStock.Model.Charting;
using System;
using System.Collections.Generic;
using System.IO;

using DALTAVO.Core.MetaStock.Model.Common;

namespace DALTAVO.Infrastructure.FileRepository
{
    public class ChartTemplateDefaultRepository : IChartTemplateDefaultInitializer, IChartTemplateDefaultReader, IChartTemplateDefaultNotifier
    {
        /// <summary>
        /// Subfolders of this folder are not listed, not watched and not accepted by GetContent.
        /// </summary>
        readonly string repositoryPath;
        private const string MaskMWT = "*.mwt";

        private FileSystemWatcher fileSystemWatcher;

        public ChartTemplateDefaultRepository(ChartTemplateRepositoryConfig repositoryConfig)
        {
            this.repositoryPath = repositoryConfig.RepositoryPath;
        }
        public void Initialize()
        {
            // Watches only the .mwt mask used for reading.
            fileSystemWatcher = new FileSystemWatcher(repositoryPath, MaskMWT);

            fileSystemWatcher.IncludeSubdirectories = false;

            // FileName covers create, delete and rename events, while LastWrite covers writes to a
            // file's contents.
            fileSystemWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite;

            fileSystemWatcher.EnableRaisingEvents = true;

            // Watcher events arrive on thread-pool threads, so ContentUpdated subscribers may be
            // called on a thread other than the one that called Initialize.
            fileSystemWatcher.Changed += FileSystemWatcher_Changed;
            fileSystemWatcher.Created += FileSystemWatcher_Created;
            fileSystemWatcher.Deleted += FileSystemWatcher_Deleted;
            fileSystemWatcher.Renamed += FileSystemWatcher_Renamed;

        }

        #region IChartTemplateDefaultReader

        /// <summary>
        /// Because this is an iterator, the folder is scanned only when enumeration starts, and
        /// again on every new enumeration. Results therefore reflect the disk at that moment, and a
        /// missing folder throws at enumeration rather than at the call.
        /// </summary>
        public IEnumerable<ChartTemplate> GetAllContent()
        {
            string[] chartTemplates = Directory.GetFiles(repositoryPath, MaskMWT);

            yield return ChartTemplate.Default;

            foreach (var chartTemplate in chartTemplates)
            {
                yield return new ChartTemplate(chartTemplate);
            }
        }

        public ChartTemplate GetContent(string key)
        {
            if (key == null)
            {
                return ChartTemplate.Default;
            }

            if (File.Exists(key))
            {
                // Only files directly in the repository folder are accepted; trailing separators
                // are trimmed so "C:\T\" and "C:\T" compare equal.
                if (string.Compare(Path.GetDirectoryName(Path.GetFullPath(key)).TrimEnd(new char[] { '\\', Path.DirectorySeparatorChar }),
                    Path.GetFullPath(repositoryPath).TrimEnd(new char[] { '\\', Path.DirectorySeparatorChar }),
                    StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    return new ChartTemplate(key);
                }               
            }

            // This is reached for files that do not exist and for files outside the folder. For
            // example, key "C:\T\sub\a.mwt" with repository "C:\T" compares "C:\T\sub" to "C:\T"
            // and fails.
            throw new KeyNotFoundException();
        }

        #endregion
        #region notify 
        public event EventHandler<ContentChangedEventArgs<ChartTemplate>> ContentUpdated;

        protected virtual void OnContentUpdated(ContentChangedEventArgs<ChartTemplate> e)
        {
            EventHandler<ContentChangedEventArgs<ChartTemplate>> handler = ContentUpdated;
            handler?.Invoke(this, e);
        }

        private void FileSystemWatcher_Renamed(object sender, RenamedEventArgs e)
        {
           // A rename is reported as removal of the old path followed by addition of the new path,
           // in two separate events.
           OnContentUpdated(new ContentChangedEventArgs<ChartTemplate>(new ChartTemplate[] { new ChartTemplate(e.OldFullPath) }, ContentChangeType.Remove));
           OnContentUpdated(new ContentChangedEventArgs<ChartTemplate>(new ChartTemplate[] { new ChartTemplate(e.FullPath) }, ContentChangeType.Add));           
        }

        private void FileSystemWatcher_Deleted(object sender, FileSystemEventArgs e)
        {
            OnContentUpdated(new ContentChangedEventArgs<ChartTemplate>(new ChartTemplate[] { new ChartTemplate(e.FullPath) }, ContentChangeType.Remove));
        }

        private void FileSystemWatcher_Created(object sender, FileSystemEventArgs e)
        {
            OnContentUpdated(new ContentChangedEventArgs<ChartTemplate>(new ChartTemplate[] { new ChartTemplate(e.FullPath) }, ContentChangeType.Add));
        }

        private void FileSystemWatcher_Changed(object sender, FileSystemEventArgs e)
        {
        }
        #endregion
    }
}

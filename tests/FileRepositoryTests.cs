/*
 * Exercises the chart template repositories and the expert reader as a caller would: saving
 * browsed templates and collecting the events, listing and looking up the templates of a folder,
 * receiving add and remove events once the folder is watched, and reading experts from a binary
 * file built by hand. Each test gets its own empty temporary folder from the constructor, and
 * Dispose deletes that folder with everything in it.
 */
namespace Security.Tests
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;

    using DALTAVO.Core.MetaStock.Model.Charting;
    using DALTAVO.Core.MetaStock.Model.Common;
    using DALTAVO.Core.PersistenceHelper;
    using DALTAVO.Infrastructure.FileRepository;
    using Xunit;

    /// <summary>
    /// The jobs of part 002 through the repositories as a caller uses them.
    /// </summary>
    public class FileRepositoryTests : IDisposable
    {
        /// <summary>
        /// Folder of templates, made anew for each test.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public FileRepositoryTests()
        {
            Directory.CreateDirectory(this.folder);
        }

        public void Dispose()
        {
            Directory.Delete(this.folder, true);
        }

        [Fact]
        public void BrowsedTemplatesAreSavedAndNotified()
        {
            var repository = new ChartTemplateBrowsedRepository();
            var changes = new List<ContentChangeType>();
            repository.ContentUpdated += (sender, e) => changes.Add(e.ChangeType);
            var daily = new ChartTemplate(@"C:\Templates\Daily.mwt");
            var dailyAgain = new ChartTemplate(@"c:\templates\DAILY.MWT");
            var weekly = new ChartTemplate(@"C:\Templates\Weekly.mwt");

            repository.Save(daily);
            repository.Save(dailyAgain);
            repository.Save(weekly);

            // The second template differs from the first only in the case of its path, and the
            // test expects it to replace the first as an Update rather than add a third entry.
            Assert.Equal(new List<ContentChangeType> { ContentChangeType.Add, ContentChangeType.Update, ContentChangeType.Add }, changes);
            Assert.Same(dailyAgain, repository.GetContent(daily.Key));
            Assert.Equal(new[] { dailyAgain, weekly }, repository.GetAllContent().OrderBy(t => t.Key));
            Assert.Throws<KeyNotFoundException>(() => repository.GetContent(@"C:\Templates\Monthly.mwt"));
        }

        [Fact]
        public void DefaultTemplatesComeFromTheFolder()
        {
            var daily = this.CreateFile("Daily.mwt");
            var weekly = this.CreateFile("Weekly.mwt");
            this.CreateFile("Notes.txt");
            var outside = Path.GetTempFileName();
            var repository = new ChartTemplateDefaultRepository(new ChartTemplateRepositoryConfig(this.folder));

            var templates = repository.GetAllContent().ToList();
            // The built-in template is expected first, ahead of the folder's files, so the files
            // are compared after skipping it; Notes.txt must not be among them.
            Assert.Same(ChartTemplate.Default, templates[0]);
            Assert.Equal(new[] { daily, weekly }, templates.Skip(1).Select(t => t.Key).OrderBy(k => k));
            Assert.Same(ChartTemplate.Default, repository.GetContent(null));
            Assert.Equal(daily, repository.GetContent(daily).Key);
            // A trailing separator on the folder path must not change how a file in that folder is
            // found.
            Assert.Equal(daily, new ChartTemplateDefaultRepository(new ChartTemplateRepositoryConfig(this.folder + Path.DirectorySeparatorChar)).GetContent(daily).Key);
            Assert.Throws<KeyNotFoundException>(() => repository.GetContent(outside));
            Assert.Throws<ArgumentException>(() => new ChartTemplateRepositoryConfig(string.Empty));
            File.Delete(outside);
        }

        [Fact]
        public void WatchedFolderReportsFilesAddedAndRemoved()
        {
            var repository = new ChartTemplateDefaultRepository(new ChartTemplateRepositoryConfig(this.folder));
            var changes = new BlockingCollection<ContentChangedEventArgs<ChartTemplate>>();
            var keys = new ConcurrentQueue<string>();
            // The events go into concurrent collections, and the test waits for them with a
            // timeout instead of reading them straight after each file change; the second handler
            // also relies, through Single, on each event carrying exactly one item.
            repository.ContentUpdated += (sender, e) => changes.Add(e);
            repository.ContentUpdated += (sender, e) => keys.Enqueue(e.ChangedItems.Single().Key);
            repository.Initialize();

            // The path of Notes.txt must never show up among the keys of any event raised while
            // the folder is watched.
            var notes = this.CreateFile("Notes.txt");
            var path = this.CreateFile("Created.mwt");
            Assert.True(WaitFor(changes, ContentChangeType.Add, path));
            File.Delete(path);
            Assert.True(WaitFor(changes, ContentChangeType.Remove, path));
            Assert.DoesNotContain(notes, keys);
        }

        [Fact]
        public void ExpertsAreReadFromTheirFileSortedByName()
        {
            new PersistenceHelper(new RegistryPersistence(new PersistenceConstants()));
            var path = PersistenceHelper.Instance.Constants.ExpertsFullPath;
            Directory.CreateDirectory(path.Substring(0, path.LastIndexOf('\\')));
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                // Only keys 0 and 2 are set, so of the three name records Zeta gets 5, Skipped
                // gets 0 and Alpha gets 7; the expected result drops the zero-key record and sorts
                // the rest by name.
                var keys = new short[1000];
                keys[0] = 5;
                keys[2] = 7;
                // The file written is a 16-bit count of 3, a table of 1000 16-bit keys, 40 zero
                // bytes, then three 179-byte records, each holding an ASCII name padded with zero
                // bytes.
                writer.Write((short)3);
                Array.ForEach(keys, writer.Write);
                writer.Write(new byte[40]);
                foreach (var name in new[] { "Zeta", "Skipped", "Alpha" })
                {
                    var record = new byte[179];
                    Encoding.ASCII.GetBytes(name).CopyTo(record, 0);
                    writer.Write(record);
                }
            }

            var reader = new ExpertMetadataReader(PersistenceHelper.Instance);
            Assert.Equal(new[] { "Alpha:7", "Zeta:5" }, reader.GetAllContent().Select(e => e.Name + ":" + e.Key));
            Assert.Equal("Zeta", reader.GetContent(5).Name);

            File.Delete(path);
            var error = new StringWriter();
            var standardError = Console.Error;
            // The missing file is expected to be reported on standard error, so standard error is
            // redirected to a writer and put back in finally, even if the assertion fails.
            Console.SetError(error);
            try
            {
                Assert.Empty(reader.GetAllContent());
            }
            finally
            {
                Console.SetError(standardError);
            }

            Assert.Contains("does not exist", error.ToString());
        }

        /// <summary>
        /// Waits a bounded time for a change of the given type to the given file.
        /// </summary>
        private static bool WaitFor(BlockingCollection<ContentChangedEventArgs<ChartTemplate>> changes, ContentChangeType changeType, string path)
        {
            ContentChangedEventArgs<ChartTemplate> change;
            // Each take waits up to 30 seconds, and changes of another type or file are dropped,
            // so the wait ends only on a match or after 30 seconds with no change at all.
            while (changes.TryTake(out change, TimeSpan.FromSeconds(30)))
            {
                if (change.ChangeType == changeType && change.ChangedItems.Single().Key == path)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Creates an empty file in the folder and returns its path.
        /// </summary>
        private string CreateFile(string name)
        {
            var path = Path.Combine(this.folder, name);
            File.WriteAllText(path, string.Empty);
            return path;
        }
    }
}

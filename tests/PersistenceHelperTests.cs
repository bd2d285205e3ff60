/*
 * xUnit tests that drive the persistence helper the way a caller does. Most tests build the
 * singleton through Helper, then write, read, delete or migrate registry values, mostly under the
 * shared Key. Tests reuse value names under that key, so a value left by one test stays visible to
 * the others. Each read names its own default to cover absent values. Object storage is checked
 * from DataContract serialization through compression, and the inflater is fed hand-built deflate
 * bit streams. The last test resolves type descriptions and checks which members the
 * TypeMatchBinder picks.
 */
namespace Security.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Text;

    using DALTAVO.Core.PersistenceHelper;
    using DALTAVO.Core.Utilities.Serialization;
    using Microsoft.Win32;
    using Xunit;

    /// <summary>
    /// The jobs of part 001 through the helper as a caller joins it.
    /// </summary>
    public class PersistenceHelperTests
    {
        /// <summary>
        /// Key, beneath the default space, that the tests write under.
        /// </summary>
        private const string Key = @"Tests\PersistenceHelper";

        [Fact]
        public void FolderPathsStartAtTheRealFolders()
        {
            var constants = Helper().Constants;
            var local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            // The expected directory is the full base path with trailing separators trimmed, so
            // C:\app\ must come back as C:\app and the sub-paths below join with one backslash.
            Assert.Equal(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory).TrimEnd(Path.DirectorySeparatorChar), constants.ExecutableDirectory);
            Assert.Equal(constants.ExecutableDirectory + @"\MetaStock Content", constants.MetaStockContentDirectory);
            // The backslash literals tie these expected paths to Windows.
            Assert.Equal(local + @"\Innovative Market Analysis\MetaStock\17.0\Formulas\Experts\Experts v170.fxb", constants.ExpertsFullPath);
            Assert.Equal(local + @"\Innovative Market Analysis\MetaStock\17.0\MS_SMART_CHARTS\ONLINE\", constants.SmartChartsForOnlineDirectory);
        }

        [Fact]
        public void SettingsAreWrittenReadAndDeleted()
        {
            var helper = Helper();
            helper.WriteDefaultDWord(Key, "DWord", 7);
            // 1L << 40 is 1,099,511,627,776, which needs more than 32 bits, so a QWord squeezed
            // through a 32-bit value would not round-trip.
            helper.WriteDefaultQWord(Key, "QWord", 1L << 40);
            helper.WriteDefaultString(Key, "String", "text");
            helper.WriteDefaultBinary(Key, "Binary", new byte[] { 1, 2 });

            Assert.Equal(7, helper.ReadDefaultDWord(Key, "DWord", 0));
            Assert.Equal(1L << 40, helper.ReadDefaultQWord(Key, "QWord", 0));
            Assert.Equal("text", helper.ReadDefaultString(Key, "String", null));
            Assert.Equal(new byte[] { 1, 2 }, helper.ReadDefaultBinary(Key, "Binary", new byte[0]));
            Assert.True(helper.KeyExistsInDefaultSpace(Key));
            // Key + "Absent" names a sibling key, Tests\PersistenceHelperAbsent, not a subkey of
            // Key, so it checks a key never written.
            Assert.False(helper.KeyExistsInDefaultSpace(Key + "Absent"));

            helper.DeleteValueFromDefaultLocation(Key, "String");
            // Once the value is deleted, the read falls back to the caller's default, as for a
            // value never written.
            Assert.Equal("absent", helper.ReadDefaultString(Key, "String", "absent"));
        }

        [Fact]
        public void AbsentSettingsGiveTheCallersDefault()
        {
            var helper = Helper();
            Assert.Equal(-1, helper.ReadDefaultDWord(Key, "Absent", -1));
            Assert.Equal(-1L, helper.ReadDefaultQWord(Key, "Absent", -1L));
            Assert.Equal("absent", helper.ReadDefaultString(Key, "Absent", "absent"));
            // Here the key is absent as well as the value, so a missing key also gives the
            // default.
            Assert.Equal(new byte[] { 9 }, helper.ReadDefaultBinary(Key + "Absent", "Absent", new byte[] { 9 }));
        }

        [Fact]
        public void LegacyEntriesAreMigratedThenDeleted()
        {
            var root = Registry.CurrentUser;
            // With false the delete does nothing when the tree is absent, and clearing it keeps
            // values from an earlier run out of the migration.
            root.DeleteSubKeyTree(@"Software\metastock", false);
            SetLegacyValue(@"Software\metastock\Settings\Instant Feedback\Panel", "Shown", 1);
            SetLegacyValue(@"Software\metastock\Settings\Output", "Lines", 5);
            SetLegacyValue(@"Software\metastock\MetaStock", "Old", 2);
            SetLegacyValue(@"Software\Innovative Market Analysis\MetaStock", "Old", 3);
            var helper = Helper();

            // With false, values are copied into the new layout: Settings\Instant Feedback\Panel
            // lands at Panel and Settings\Output at General\Output, while the old keys stay.
            helper.MigrateLegacyEntries(false);
            Assert.Equal(1, helper.ReadDefaultDWord("Panel", "Shown", 0));
            Assert.Equal(5, helper.ReadDefaultDWord(@"General\Output", "Lines", 0));
            Assert.NotNull(root.OpenSubKey(@"Software\Innovative Market Analysis\MetaStock"));

            // With true the legacy keys are removed, and the migrated value still reads back
            // afterwards.
            helper.MigrateLegacyEntries(true);
            Assert.Null(root.OpenSubKey(@"Software\Innovative Market Analysis\MetaStock"));
            Assert.Null(root.OpenSubKey(@"Software\metastock\MetaStock"));
            Assert.Equal(5, helper.ReadDefaultDWord(@"General\Output", "Lines", 0));
        }

        [Fact]
        public void ObjectsAreStoredCompressedAndReadBack()
        {
            var helper = Helper();
            // 3000 strings, item 0 through item 2999, give long repetitive XML that compresses
            // well.
            var items = Enumerable.Range(0, 3000).Select(i => "item " + i).ToList();
            var xml = new MemoryStream();
            new DataContractSerializer(typeof(List<string>)).WriteObject(xml, items);

            helper.WriteObjectToBytes(Key, "Object", items);
            Assert.Equal(items, helper.ReadObjectFromBytes(Key, "Object", new List<string>()));
            // The object's bytes read back as a plain binary value under the same name, and being
            // under half the XML length shows they were compressed.
            Assert.True(helper.ReadDefaultBinary(Key, "Object", null).Length < xml.Length / 2);
        }

        [Fact]
        public void ObjectsAbsentOrOfAnotherTypeGiveTheDefault()
        {
            var helper = Helper();
            var fallback = new List<string>();
            helper.WriteObjectToBytes(Key, "Number", 42);

            // Assert.Same proves the caller's own fallback instance comes back, both for the
            // absent value and for the int stored at Number.
            Assert.Same(fallback, helper.ReadObjectFromBytes(Key, "AbsentObject", fallback));
            Assert.Same(fallback, helper.ReadObjectFromBytes(Key, "Number", fallback));
        }

        [Fact]
        public void ObjectsAreReadFromStringsOrGiveTheDefault()
        {
            var helper = Helper();
            helper.WriteDefaultString(Key, "Number", "12");
            helper.WriteDefaultString(Key, "Word", "twelve");

            Assert.Equal(12, helper.ReadObjectFromString(Key, "Number", -1, int.Parse));
            // int.Parse throws FormatException on twelve, and the helper answers with the default
            // -1.
            Assert.Equal(-1, helper.ReadObjectFromString(Key, "Word", -1, int.Parse));
        }

        [Fact]
        public void InflaterReadsStoredBlocksAndRefusesDistancesOutsideTheWindow()
        {
            // Stored block: last flag and type 2 in the first byte, then the length masked with 0x4AD0.
            var xml = Encoding.UTF8.GetBytes("<string xmlns=\"http://schemas.microsoft.com/2003/10/Serialization/\">stored</string>");
            var length = xml.Length ^ 0x4AD0;
            // After the three header bytes the XML follows uncompressed, so inflating yields the
            // XML that is then deserialized.
            var stored = new byte[] { 0x05, (byte)length, (byte)(length >> 8) }.Concat(xml).ToArray();
            Assert.Equal("stored", DataContractByteSerializer.DeserializeObjectCompressed<string>(stored));

            // The same block from a stream that gives one byte a read.
            var output = new MemoryStream();
            // TrickleStream returns one byte per Read, so CopyTo must keep reading after short
            // reads; the output is the raw XML.
            Inflater.CopyTo(new TrickleStream(stored), output);
            Assert.Equal(xml, output.ToArray());

            // A stored block longer than the window, then a fixed block that repeats its last byte three times.
            var data = Enumerable.Range(0, 40000).Select(i => (byte)(i % 251)).ToArray();
            // After the same header bits as the block below, fixed-code length symbol 257 (length
            // 3), distance symbol 0 (distance 1) and end symbol 256 copy the last byte three
            // times.
            var tail = "1" + "100" + "0000001" + "00000" + "0000000";
            var longStored = new byte[] { 0x04, (byte)(data.Length ^ 0x4AD0), (byte)((data.Length ^ 0x4AD0) >> 8) }.Concat(data).Concat(Pack(tail)).ToArray();
            var buffer = new byte[data.Length + 3];
            // One Read must fill all 40003 bytes, output of both blocks.
            Assert.Equal(buffer.Length, new Inflater.InflateState(new MemoryStream(longStored)).Read(buffer, 0, buffer.Length));
            // The back reference reaches the stored block's final byte, 90, although more than a
            // window of output precedes it.
            Assert.Equal(new byte[] { 90, 90, 90 }, buffer.Skip(data.Length));

            // Fixed block: literal 'A', then length symbol 257 with distance symbol 30, which carries no distance.
            var outside = Pack("1" + "100" + "01110001" + "0000001" + "11110");
            // The bad distance surfaces from the deserializer as InvalidDataException.
            Assert.Throws<InvalidDataException>(() => DataContractByteSerializer.DeserializeObjectCompressed<string>(outside));
        }

        [Fact]
        public void TypeDescriptionsResolveAndTheBinderMatchesMembers()
        {
            var element = new TypeSpec(typeof(int).FullName) { Scope = new StringHolder(typeof(int).Assembly.FullName) };
            Assert.Equal(typeof(int[]), TypeResolver.ResolveType(new ArrayTypeSpec(element)));
            Assert.Equal(typeof(int).MakePointerType(), TypeResolver.ResolveType(new PointerTypeSpec(element)));

            var flags = BindingFlags.Public | BindingFlags.Static;
            object state;
            var binder = new TypeMatchBinder(typeof(bool));
            // The binder picks String.Empty whether the value offered is a string or null.
            Assert.Equal(typeof(string).GetField("Empty"), binder.BindToField(flags, typeof(string).GetFields(flags), "text", null));
            Assert.Equal(typeof(string).GetField("Empty"), binder.BindToField(flags, typeof(string).GetFields(flags), null, null));
            // Only the return type int, with no index types, selects Length among string's public
            // instance properties.
            Assert.Equal(typeof(string).GetProperty("Length"), binder.SelectProperty(flags, typeof(string).GetProperties(), typeof(int), Type.EmptyTypes, null));
            var args = new object[] { null };
            // The single candidate is bound for one null argument; its bool return matches the
            // binder's type.
            Assert.Equal(typeof(string).GetMethod("IsNullOrEmpty"), binder.BindToMethod(flags, new MethodBase[] { typeof(string).GetMethod("IsNullOrEmpty") }, ref args, null, null, null, out state));

            args = new object[] { "a", 2 };
            // Among all public static Enumerable methods, the return type, the string type
            // argument and the arguments ("a", 2) select Repeat closed over string.
            var repeat = new TypeMatchBinder(typeof(IEnumerable<string>), new[] { typeof(string) }).BindToMethod(flags, typeof(Enumerable).GetMethods(flags), ref args, null, null, null, out state);
            Assert.Equal(new[] { "a", "a" }, (IEnumerable<string>)repeat.Invoke(null, args));
        }

        /// <summary>
        /// Packs bits, given first to last as '0' and '1', into bytes from each byte's lowest bit.
        /// </summary>
        private static byte[] Pack(string bits)
        {
            // Rounds up to whole bytes: the 24 bits of the invalid-distance block and the 23 bits
            // of the tail both need 3, the spare bit left 0.
            var bytes = new byte[(bits.Length + 7) / 8];
            for (var i = 0; i < bits.Length; i++)
            {
                // Bit i lands in byte i / 8 at position i % 8, so bit 9 sets bit 1 of byte 1.
                bytes[i / 8] |= (byte)((bits[i] - '0') << (i % 8));
            }

            return bytes;
        }

        /// <summary>
        /// Sets a value and closes its key, so that the value is saved before the migration opens it.
        /// </summary>
        private static void SetLegacyValue(string key, string name, int value)
        {
            // CreateSubKey opens the key or creates it with missing parents; disposing closes it.
            using (var legacyKey = Registry.CurrentUser.CreateSubKey(key))
            {
                legacyKey.SetValue(name, value);
            }
        }

        /// <summary>
        /// Joins the helper as a caller does and returns the singleton.
        /// </summary>
        private static IPersistenceHelper Helper()
        {
            // The new instance is dropped; the tests rely on construction providing the helper
            // that Instance returns.
            new PersistenceHelper(new RegistryPersistence(new PersistenceConstants()));
            return PersistenceHelper.Instance;
        }

        /// <summary>
        /// Gives at most one byte a read, as a network stream may.
        /// </summary>
        private sealed class TrickleStream : MemoryStream
        {
            public TrickleStream(byte[] bytes)
                : base(bytes)
            {
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                // Capping count at 1 makes every read short, while a count of 0 still reads
                // nothing.
                return base.Read(buffer, offset, Math.Min(count, 1));
            }
        }
    }
}

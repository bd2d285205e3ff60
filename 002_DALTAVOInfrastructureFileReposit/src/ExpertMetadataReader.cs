/*
 * Reads the expert list from a fixed-layout binary file whose path comes from the persistence
 * helper's constants. The header struct is read first. For each slot with a positive key, the
 * stream seeks to that slot's fixed-size record and reads its name into an ExpertInfo. Results are
 * sorted by name. A missing file is logged and yields an empty list, and every call re-reads the
 * file.
 */
using DALTAVO.Core.MetaStock.Model.ExpertAdvisor;
using DALTAVO.Core.MetaStock.ServiceInterface.ExpertAdvisor;
using DALTAVO.Core.PersistenceHelper;
using DALTAVO.Core.ServicesCommon;
using DALTAVO.Core.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace DALTAVO.Infrastructure.FileRepository
{
    public class ExpertMetadataReader : IExpertContentReader
    {
        /// <summary>
        /// With Pack = 1 the header marshals to 2 + 1000*2 + 40 = 2042 bytes, the same value as
        /// HeaderOffset, so record slots begin right after it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct ExpertIndex
        {
            public Int16 EntryCount;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1000)]
            public Int16[] ExpertKeys;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
            public byte[] Reserved;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct ExpertRecord
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 41)]
            public string Name;
        }

        internal class FileLayout
        {
            public static int HeaderOffset { get { return 2042; } }
            public static int RecordSize { get { return 179; } }
        }

        private static ILogger logger = LoggerFactory.Current.GetLogger(typeof(ExpertMetadataReader));
        private IPersistenceHelper helper;

        public ExpertMetadataReader(IPersistenceHelper helper)
        {
            this.helper = helper;
        }

        public IEnumerable<ExpertInfo> GetAllContent()
        {
            string mstExpertsFile = helper.Constants.ExpertsFullPath;
            var experts = new List<ExpertInfo>();

            if (File.Exists(mstExpertsFile))
            {
                using (Stream stream = new FileStream(mstExpertsFile, FileMode.Open, FileAccess.Read))
                {
                    ExpertIndex header = ReadStruct<ExpertIndex>(stream);
                    for (int i = 0; i < header.EntryCount; i++)
                    {
                        if (header.ExpertKeys[i] > 0)
                        {
                            // Slot i starts at i*179 + 2042, so slot 3 starts at 2579. Only the
                            // first 41 bytes of each 179-byte slot, the name, are read.
                            int pos = i * FileLayout.RecordSize + FileLayout.HeaderOffset;
                            stream.Seek(pos, SeekOrigin.Begin);
                            ExpertRecord record = ReadStruct<ExpertRecord>(stream);
                            experts.Add(new ExpertInfo((ushort)header.ExpertKeys[i], record.Name));
                        }
                    }
                }
            }
            else logger.Error("MSTEXPRT.MET file does not exist !");

            return experts.OrderBy(j => j.Name).ToList();
        }

        public ExpertInfo GetContent(ushort key)
        {
            // The file is re-read on every call, and First throws InvalidOperationException when
            // no expert has the key, including when the file is missing.
            return GetAllContent().First(k => k.Key == key);
        }

        public static T ReadStruct<T>(Stream stream)
        {
            byte[] buffer = new byte[Marshal.SizeOf(typeof(T))];
            stream.Read(buffer, 0, Marshal.SizeOf(typeof(T)));
            // The buffer is pinned so its address stays fixed while PtrToStructure copies from it.
            GCHandle handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            T result = (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
            handle.Free();
            return result;
        }
    }
}

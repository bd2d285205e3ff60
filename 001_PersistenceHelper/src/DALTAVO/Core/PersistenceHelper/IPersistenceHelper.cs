/*
 * Declares a contract for typed values, each addressed by a key and a name within a default space,
 * plus access to directory constants; every read takes a fallback value of the same type as the
 * result.
 */
namespace DALTAVO.Core.PersistenceHelper
{
    public interface IPersistenceHelper
    {
        IPersistenceConstants Constants { get; }

        void WriteDefaultDWord(string key, string name, int value);

        void WriteDefaultString(string key, string name, string value);

        void WriteDefaultBinary(string key, string name, byte[] values);

        void WriteDefaultQWord(string key, string name, long value);

        int ReadDefaultDWord(string key, string name, int defaultValue);

        string ReadDefaultString(string key, string name, string defaultValue);

        byte[] ReadDefaultBinary(string key, string name, byte[] defaultValue);

        long ReadDefaultQWord(string key, string name, long defaultValue);

        bool KeyExistsInDefaultSpace(string key);

        /// <summary>
        /// The flag selects whether legacy entries are deleted during migration.
        /// </summary>
        void MigrateLegacyEntries(bool deleteLegacyEntries);

        void DeleteValueFromDefaultLocation(string key, string name);
    }
}

namespace DALTAVO.Core.PersistenceHelper
{
    using Microsoft.Win32;
    using System;

    /// <summary>
    /// Registry persistence helper to read and write data to the registry without worrying about where everything is located.
    /// </summary>
    public class RegistryPersistence : IPersistenceHelper
    {
        /// <summary>
        /// Constant string for where the default application settings are held
        /// </summary>
        private const string RegistryRoot = @"Software\metastock\Settings\";

        /// <summary>
        /// Constants instance
        /// </summary>
        private IPersistenceConstants constants;

        /// <summary>
        /// Initializes a new instance of the <see cref="RegistryPersistence"/> class.
        /// </summary>
        /// <param name="constants">Constants instantiation from Persistence Constants</param>
        public RegistryPersistence(IPersistenceConstants constants)
        {
            this.Constants = constants;
        }

        /// <see cref="IPersistenceHelper.Constants"/>
        public IPersistenceConstants Constants
        {
            get
            {
                return this.constants;
            }

            private set
            {
                this.constants = value;
            }
        }

        /// <see cref="IPersistenceHelper.WriteDefaultDWord"/>
        public void WriteDefaultDWord(string key, string name, int value)
        {
            this.Write(key, name, value, RegistryValueKind.DWord);
        }

        /// <see cref="IPersistenceHelper.WriteDefaultQWord"/>
        public void WriteDefaultQWord(string key, string name, long value)
        {
            this.Write(key, name, value, RegistryValueKind.QWord);
        }

        /// <see cref="IPersistenceHelper.WriteDefaultString"/>
        public void WriteDefaultString(string key, string name, string value)
        {
            this.Write(key, name, value, RegistryValueKind.String);
        }

        /// <see cref="IPersistenceHelper.WriteDefaultBinary"/>
        public void WriteDefaultBinary(string key, string name, byte[] values)
        {
            var writeKey = this.BuildDefaultLocationKey(RegistryRoot, key);

            var baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32);
            var subKeyWithValue = baseKey.CreateSubKey(writeKey);
            subKeyWithValue.SetValue(name, values, RegistryValueKind.Binary);
            subKeyWithValue.Close();
            baseKey.Close();
        }

        /// <see cref="IPersistenceHelper.ReadDefaultDWord"/>
        public int ReadDefaultDWord(string key, string name, int defaultValue)
        {
            var readValue = defaultValue;
            var readKey = this.BuildDefaultLocationKey(RegistryRoot, key);

            var baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32);
            try
            {
                var targetSubKey = baseKey.OpenSubKey(readKey);
                if (targetSubKey != null)
                {
                    readValue = (int)targetSubKey.GetValue(name, defaultValue);
                    targetSubKey.Close();
                }
            }
            catch
            {
                readValue = defaultValue;
            }

            return readValue;
        }

        /// <see cref="IPersistenceHelper.ReadDefaultQWord"/>
        public long ReadDefaultQWord(string key, string name, long defaultValue)
        {
            var readValue = defaultValue;
            var readKey = this.BuildDefaultLocationKey(RegistryRoot, key);

            var baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32);
            try
            {
                var targetSubKey = baseKey.OpenSubKey(readKey);
                if (targetSubKey != null)
                {
                    readValue = (long)targetSubKey.GetValue(name, defaultValue);
                    targetSubKey.Close();
                }
            }
            catch
            {
                readValue = defaultValue;
            }

            return readValue;
        }

        /// <see cref="IPersistenceHelper.ReadDefaultString"/>
        public string ReadDefaultString(string key, string name, string defaultValue)
        {
            var readValue = defaultValue;
            var readKey = this.BuildDefaultLocationKey(RegistryRoot, key);

            var baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32);
            try
            {
                var targetSubKey = baseKey.OpenSubKey(readKey);
                if (targetSubKey != null)
                {
                    readValue = (string)targetSubKey.GetValue(name, defaultValue);
                    targetSubKey.Close();
                }
            }
            catch
            {
                readValue = defaultValue;
            }

            if (string.IsNullOrEmpty(readValue))
            {
                readValue = defaultValue;
            }

            return readValue;
        }

        /// <see cref="IPersistenceHelper.ReadDefaultBinary"/>
        public byte[] ReadDefaultBinary(string key, string name, byte[] defaultValue)
        {
            byte[] readValue = null;
            var readKey = this.BuildDefaultLocationKey(RegistryRoot, key);

            var baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32);
            try
            {
                var targetSubKey = baseKey.OpenSubKey(readKey);
                if (targetSubKey != null)
                {
                    readValue = (byte[])targetSubKey.GetValue(name, defaultValue);
                    targetSubKey.Close();
                }
            }
            catch
            {
                readValue = null;
            }

            if (readValue == null)
            {
                readValue = new byte[defaultValue.Length];
                defaultValue.CopyTo(readValue, 0);
            }

            return readValue;
        }

        /// <see cref="IPersistenceHelper.KeyExistsInDefaultSpace"/>
        public bool KeyExistsInDefaultSpace(string key)
        {
            var readKey = this.BuildDefaultLocationKey(RegistryRoot, key);

            var baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32);
            try
            {
                var targetSubKey = baseKey.OpenSubKey(readKey);
                if (targetSubKey != null)
                {
                    targetSubKey.Close();
                    return true;
                }
            }
            catch
            {
                return false;
            }

            return false;
        }

        /// <see cref="IPersistenceHelper.MigrateLegacyEntries"/>
        public void MigrateLegacyEntries(bool deleteLegacyEntries)
        {
            var root = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32);

            var oldLocationInstantFeedback = @"Software\metastock\Settings\Instant Feedback\";
            this.MigrateValuesAndKeys(root, oldLocationInstantFeedback, root, this.DefaultSettingsLocation);

            var oldLocationOutput = @"Software\metastock\Settings\Output\";
            var newLocationOutput = this.DefaultSettingsLocation + @"General\Output\";
            this.MigrateValuesAndKeys(
                root, oldLocationOutput, root, newLocationOutput);

            if (deleteLegacyEntries)
            {
                var metastockApplicationKey = root.OpenSubKey(@"Software\Innovative Market Analysis", true);
                if (metastockApplicationKey != null)
                {
                    metastockApplicationKey.DeleteSubKeyTree(@"MetaStock", false);
                    metastockApplicationKey.Close();
                }

                var metastockLowerCaseKey = root.OpenSubKey(@"SOFTWARE\metastock", true);
                if (metastockLowerCaseKey != null)
                {
                    metastockLowerCaseKey.DeleteSubKeyTree(@"MetaStock", false);
                    metastockLowerCaseKey.Close();
                }
            }
        }

        /// <see cref="IPersistenceHelper.DeleteValueFromDefaultLocation"/>
        public void DeleteValueFromDefaultLocation(string key, string name)
        {
            using (var locationKey = Registry.CurrentUser.OpenSubKey(this.DefaultSettingsLocation + key, true))
            {
                if (locationKey == null)
                {
                    return;
                }

                try
                {
                    locationKey.DeleteValue(name);
                }
                catch (ArgumentException)
                {
                }
            }
        }

        /// <summary>
        /// Helper to return the root location where all default user settings are held
        /// </summary>
        private string DefaultSettingsLocation
        {
            get
            {
                return RegistryRoot;
            }
        }

        /// <summary>
        /// Recursively copies values and keys from one location to another
        /// </summary>
        /// <param name="sourceParentKey">Parent key where the source lies</param>
        /// <param name="sourceKey">Key to copy values and Keys from</param>
        /// <param name="targetParentKey">Parent key where the target lies</param>
        /// <param name="targetKey">Target key to write everything onto</param>
        private void MigrateValuesAndKeys(RegistryKey sourceParentKey, string sourceKey, RegistryKey targetParentKey, string targetKey)
        {
            var openSourceKey = sourceParentKey.OpenSubKey(sourceKey, true);
            if (openSourceKey == null)
            {
                return;
            }

            var writeTargetKey = targetParentKey.CreateSubKey(targetKey);
            this.CopyValuesAndKeys(openSourceKey, writeTargetKey);

            writeTargetKey.Close();

            openSourceKey.Close();
        }

        /// <summary>
        /// Copies values and keys
        /// </summary>
        /// <param name="source">Source key with values to copy</param>
        /// <param name="target">Target key to copy values to</param>
        private void CopyValuesAndKeys(RegistryKey source, RegistryKey target)
        {
            // First copy all value pair items from this key to the target key 
            var strings = source.GetValueNames();
            foreach (var valueName in strings)
            {
                var value = source.GetValue(valueName);
                var kind = source.GetValueKind(valueName);
                target.SetValue(valueName, value, kind);
            }

            // Next copy all sub Keys from this key to the target key
            var subKeys = source.GetSubKeyNames();
            foreach (var subKey in subKeys)
            {
                var sourceKey = source.OpenSubKey(subKey);
                var targetKey = target.CreateSubKey(subKey);
                this.CopyValuesAndKeys(sourceKey, targetKey);
                sourceKey.Close();

                targetKey.Close();
            }
        }

        /// <summary>
        /// Writes the key and value to the registry using implicit hive and view based on the k:v pair.
        /// </summary>
        /// <param name="key">Key to persist the name and value to</param>
        /// <param name="name">Name of the value to persist</param>
        /// <param name="value">Value to persist</param>
        /// <param name="valueKind">Value kind to set for the k:v pair</param>
        private void Write(string key, string name, object value, RegistryValueKind valueKind)
        {
            var writeKey = this.BuildDefaultLocationKey(RegistryRoot, key);

            var baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32);
            var subKeyWithValue = baseKey.CreateSubKey(writeKey);
            subKeyWithValue.SetValue(name, value, valueKind);
            subKeyWithValue.Close();
            baseKey.Close();
        }

        /// <summary>
        /// Builds the location to write to in the registry.
        /// </summary>
        /// <param name="rootLocation">Root key</param>
        /// <param name="subKey">SubKey under the root key</param>
        /// <returns>Concatinated string for where to write the key and value</returns>
        private string BuildDefaultLocationKey(string rootLocation, string subKey)
        {
            return TrailingSeparatorHelper.EnsureTrailingBackslash(rootLocation) + subKey;
        }
    }
}

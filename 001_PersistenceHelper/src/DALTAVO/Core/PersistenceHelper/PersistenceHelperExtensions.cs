namespace DALTAVO.Core.PersistenceHelper
{
    using System;
    using System.Runtime.Serialization;

    using DALTAVO.Core.Utilities.Serialization;

    /// <summary>
    /// Extended methods for the persistence helper that leverage our Data Contract Serializer
    /// </summary>
    public static class PersistenceHelperExtensions
    {
        /// <summary>
        /// Reads a binary value from the registry and deserializes it into an object.
        /// </summary>
        /// <typeparam name="T">Object type to unpersist and return</typeparam>
        /// <param name="persistenceHelper">Persistence helper to perform the work with</param>
        /// <param name="key">Registry key the data is stored under</param>
        /// <param name="name">Name of the registry value the data is persisted under</param>
        /// <param name="defaultValue">Default object value in case the registry doesn't exist or key/value pair doesn't exist or is empty</param>
        /// <returns>The unpersisted object</returns>
        public static T ReadObjectFromBytes<T>(this IPersistenceHelper persistenceHelper, string key, string name, T defaultValue)
        {
            var persistedObject = persistenceHelper.ReadDefaultBinary(key, name, new byte[] { });

            if ((persistedObject != null) && (persistedObject.Length > 0))
            {
                try
                {
                    return DataContractByteSerializer.DeserializeObjectCompressed<T>(persistedObject);
                }
                catch (SerializationException)
                {
                    // Do nothing but return the defaultValue object
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Serializes the object passed and persists it into the registry as a binary value.
        /// </summary>
        /// <typeparam name="T">Object type to persist</typeparam>
        /// <param name="persistenceHelper">Persistence helper to perform the work with</param>
        /// <param name="key">Registry key to store the data under</param>
        /// <param name="name">Name of the registry value to persist the data under</param>
        /// <param name="objectValue">Object to persist</param>
        public static void WriteObjectToBytes<T>(this IPersistenceHelper persistenceHelper, string key, string name, T objectValue)
        {
            var objectAsBytes = DataContractByteSerializer.SerializeObjectCompressed(objectValue);

            persistenceHelper.WriteDefaultBinary(key, name, objectAsBytes);
        }

        /// <summary>
        /// Pulls in a string and deserializes it into an object according to the method that was passed.
        /// </summary>
        /// <typeparam name="T">Return type</typeparam>
        /// <param name="persistenceHelper">Persistence Helper</param>
        /// <param name="key">Registry key</param>
        /// <param name="name">Registry item name/key</param>
        /// <param name="defaultValue">Default value</param>
        /// <param name="deserializer">Function used to deserialize or convert the string into the return object</param>
        /// <returns>Deserialized or converted object</returns>
        public static T ReadObjectFromString<T>(this IPersistenceHelper persistenceHelper, string key, string name, T defaultValue, Func<string, T> deserializer)
        {
            var deserializedObject = defaultValue;
            var stringValue = persistenceHelper.ReadDefaultString(key, name, null);
            if (!string.IsNullOrEmpty(stringValue))
            {
                try
                {
                    deserializedObject = deserializer(stringValue);
                }
                catch (Exception)
                {
                    // Do nothing but return the defaultValue object
                }
            }

            return deserializedObject;
        }
    }
}

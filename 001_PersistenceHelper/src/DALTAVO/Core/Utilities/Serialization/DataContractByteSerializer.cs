namespace DALTAVO.Core.Utilities.Serialization
{
    using System.IO;
    using System.Runtime.Serialization;

    /// <summary>
    /// Turns objects into compressed bytes with the data contract serializer, and back.
    /// </summary>
    public static class DataContractByteSerializer
    {
        /// <summary>
        /// Writes the object with the data contract serializer and compresses the result.
        /// </summary>
        /// <typeparam name="T">Type of the object</typeparam>
        /// <param name="objectValue">Object to serialize</param>
        /// <returns>The compressed bytes</returns>
        public static byte[] SerializeObjectCompressed<T>(T objectValue)
        {
            using (var stream = new MemoryStream())
            {
                new DataContractSerializer(typeof(T)).WriteObject(stream, objectValue);
                return Deflater.Compress(stream.ToArray());
            }
        }

        /// <summary>
        /// Inflates the bytes and reads the object from them with the data contract serializer.
        /// </summary>
        /// <typeparam name="T">Type of the object</typeparam>
        /// <param name="bytes">Compressed bytes</param>
        /// <returns>The object</returns>
        public static T DeserializeObjectCompressed<T>(byte[] bytes)
        {
            using (var input = new MemoryStream(bytes))
            using (var output = new MemoryStream())
            {
                Inflater.CopyTo(input, output);
                output.Position = 0;
                return (T)new DataContractSerializer(typeof(T)).ReadObject(output);
            }
        }
    }
}

using System.Collections.Generic;

/// <summary>
/// Compresses into the format that Inflater reads: one last block of fixed Huffman codes, with
/// back-references to the latest earlier place where the next three bytes occurred.
/// </summary>
internal sealed class Deflater
{
    /// <summary>
    /// Longest match that one length symbol carries.
    /// </summary>
    private const int MaxLength = 258;

    /// <summary>
    /// Farthest back that a distance reaches and the inflater's window still serves.
    /// </summary>
    private const int MaxDistance = 32768;

    /// <summary>
    /// Compresses the whole input into one block and returns its bytes.
    /// </summary>
    public static byte[] Compress(byte[] data)
    {
        Deflater.BitWriter writer = new Deflater.BitWriter();

        // Header: the last-block flag, then block type 1, fixed Huffman codes, in three bits.
        writer.WriteBits(1, 1);
        writer.WriteBits(1, 3);

        Dictionary<int, int> latest = new Dictionary<int, int>();
        int position = 0;
        while (position < data.Length)
        {
            int length = 0;
            int earlier;
            if (position + 2 < data.Length && latest.TryGetValue(Key(data, position), out earlier) && position - earlier <= MaxDistance)
            {
                while (length < MaxLength && position + length < data.Length && data[earlier + length] == data[position + length])
                    length++;

                WriteMatch(writer, length, position - earlier);
            }
            else
            {
                WriteCode(writer, InflateTables.FixedLiteralCodes[data[position]]);
                length = 1;
            }

            // Every position passed is recorded, so a later match reaches the nearest occurrence.
            for (int end = position + length; position < end; position++)
            {
                if (position + 2 < data.Length)
                    latest[Key(data, position)] = position;
            }
        }

        // Symbol 256 ends the block.
        WriteCode(writer, InflateTables.FixedLiteralCodes[256]);
        return writer.ToArray();
    }

    /// <summary>
    /// The three bytes at position as one number.
    /// </summary>
    private static int Key(byte[] data, int position)
    {
        return (data[position] << 16) | (data[position + 1] << 8) | data[position + 2];
    }

    /// <summary>
    /// Writes a back-reference: the length symbol and its extra bits, then the distance symbol and
    /// its extra bits.
    /// </summary>
    private static void WriteMatch(Deflater.BitWriter writer, int length, int distance)
    {
        int symbol = 285;
        int baseLength;
        int extraBits;
        InflateTables.GetLengthBase(symbol, out baseLength, out extraBits);
        while (baseLength > length)
            InflateTables.GetLengthBase(--symbol, out baseLength, out extraBits);

        WriteCode(writer, InflateTables.FixedLiteralCodes[symbol]);
        writer.WriteBits(length - baseLength, extraBits);

        // Symbol 29 is the last that carries a distance.
        symbol = 29;
        while (InflateTables.DistanceBase[symbol] > distance)
            symbol--;

        WriteCode(writer, InflateTables.FixedDistanceCodes[symbol]);
        writer.WriteBits(distance - InflateTables.DistanceBase[symbol], InflateTables.DistanceExtraBits[symbol]);
    }

    /// <summary>
    /// Writes a Huffman code most significant bit first, the order in which the tree is walked.
    /// </summary>
    private static void WriteCode(Deflater.BitWriter writer, HuffmanCode code)
    {
        for (int bit = code.Length - 1; bit >= 0; bit--)
            writer.WriteBits(code.Code >> bit, 1);
    }

    private sealed class BitWriter
    {
        private System.IO.MemoryStream stream = new System.IO.MemoryStream();
        private int bitBuffer;
        private int bitCount;

        /// <summary>
        /// Writes the low count bits of value, least significant bit first, as BitReader takes
        /// them.
        /// </summary>
        internal void WriteBits(int value, int count)
        {
            for (int i = 0; i < count; i++)
            {
                this.bitBuffer |= ((value >> i) & 1) << this.bitCount;
                if (++this.bitCount == 8)
                {
                    this.stream.WriteByte((byte)this.bitBuffer);
                    this.bitBuffer = this.bitCount = 0;
                }
            }
        }

        /// <summary>
        /// Writes out a partly filled last byte and returns all bytes written.
        /// </summary>
        internal byte[] ToArray()
        {
            if (this.bitCount > 0)
                this.stream.WriteByte((byte)this.bitBuffer);

            return this.stream.ToArray();
        }
    }
}

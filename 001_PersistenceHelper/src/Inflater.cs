/*
 * Decompresses a bit-packed stream made of blocks that are either stored bytes, Huffman-coded with
 * a fixed table, or Huffman-coded with tables sent in the block itself. CopyTo pumps chunks
 * through InflateState.Read, which reads a block header whenever no block is active and then hands
 * the block to ReadBlock until that returns zero. Bits come from BitReader, least significant bit
 * first. Every output byte is also written to OutputWindow, a ring buffer from which
 * back-references copy earlier output. A back-reference cut short by a full caller buffer is held
 * in pendingLength and distance and finished at the start of the next call.
 */
using System;

/// <summary>
/// A node of a binary decoding tree: inner nodes branch on one bit, and a leaf carries the decoded
/// symbol.
/// </summary>
internal sealed class HuffmanNode 
{
    internal bool IsLeaf;
    internal ushort Symbol;
    internal HuffmanNode ZeroChild;
    internal HuffmanNode OneChild;        
}
/// <summary>
/// Pairs the tree for literal, end and length symbols with the tree for distance symbols, as used
/// by one Huffman-coded block.
/// </summary>
internal sealed class HuffmanTable 
{
    internal HuffmanNode LiteralTree;
    internal HuffmanNode DistanceTree;
}
internal sealed class Inflater 
{
    /// <summary>
    /// Streams the whole decompressed output into output in chunks of up to 4096 bytes, stopping
    /// when Read returns zero; neither stream is closed here.
    /// </summary>
    public static void CopyTo(System.IO.Stream input, System.IO.Stream output)
    {
        byte[] buffer = new byte[4096];
        Inflater.InflateState state = new Inflater.InflateState(input);
        int read;
        while ((read = state.Read(buffer, 0, buffer.Length)) > 0)
            output.Write(buffer, 0, read);
    }

    public sealed class InflateState 
    {   
        /// <summary>
        /// With 32769 bytes, the check in ReadBlock allows back-reference distances of 1 to 32768.
        /// </summary>
        private Inflater.OutputWindow window = new Inflater.OutputWindow(32769);                
        private Inflater.BitReader reader;
        
        /// <summary>
        /// Type of the active block, or -1 when the next pass in Read must first read a header.
        /// </summary>
        private int blockType = -1;
        private int distance = -1;        
        
        private HuffmanTable table;

        private bool lastBlock;   
              
        private int storedRemaining;
        private long blockStart;
        private long blockEnd;

        private bool endOfStream;
        /// <summary>
        /// Bytes of a back-reference not yet copied because the caller's buffer filled up; distance
        /// keeps its offset for the next call.
        /// </summary>
        private int pendingLength;
        /// <summary>
        /// Set once symbol 256 is decoded, and always for stored blocks, so the Huffman branch of
        /// ReadBlock produces nothing more.
        /// </summary>
        private bool endOfBlock;

        public InflateState(System.IO.Stream input) 
        {
            reader = new Inflater.BitReader(input);            
        }

        /// <summary>
        /// Returns fewer than count bytes only once the final block is finished, and zero on every
        /// call after that.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count) 
        {            
            if (count == 0 || endOfStream)
                return 0;

            int total = 0;
            while (total < count) 
            {
                // A false header result means the last block was already done, which ends the
                // stream for good.
                while (blockType < 0 && !endOfStream)
                    endOfStream = !ReadBlockHeader();

                if (endOfStream)
                    break;

                int read = this.ReadBlock(buffer, offset + total, count - total);
                // A zero result means the block has no more output, so clearing blockType makes
                // the next pass read a new header.
                if (read > 0)
                    total += read;
                else
                    blockType = -1;
            }
                        
            return total;
        }

        /// <summary>
        /// Reads the 1-bit last-block flag and the 3-bit block type, returning false without
        /// reading when the previous header had the flag set; types other than 1, 2 and 3 change
        /// neither table nor endOfBlock.
        /// </summary>
        private bool ReadBlockHeader() 
        {                      
            if (lastBlock)
                return false;

            blockStart = reader.position;

            lastBlock = reader.ReadBits(1) > 0;
            blockType = reader.ReadBits(3);

            if (blockType == 2)
            {
                // stored block
                reader.AlignToByte();
                // Stored data starts on a byte boundary, and its 16-bit byte count is kept XORed
                // with a fixed mask, which this undoes.
                storedRemaining = reader.ReadBits(16) ^ 0x4AD0;
                table = null;
                // Keeps the Huffman branch out; ReadBlock ends the block by returning zero once
                // storedRemaining reaches zero, or at once if it starts at zero.
                endOfBlock = true;
            }
            else if (blockType == 1)
            {
                // fixed Huffman codes
                storedRemaining = 0;
                table = InflateTables.FixedTable;
                endOfBlock = false;
            }
            else if (blockType == 3)
            {
                // dynamic Huffman codes
                HuffmanCode[] literalCodes;
                HuffmanCode[] distanceCodes;
                this.ReadDynamicCodes(reader, out literalCodes, out distanceCodes);
                storedRemaining = 0;
                table = InflateTables.CreateTable(literalCodes, distanceCodes);
                endOfBlock = false;
            }

            blockEnd = reader.position;
            return true;
        }

        /// <summary>
        /// Writes up to count bytes of the active block into buffer and returns how many. For
        /// Huffman blocks the end symbol is noticed in one call and the zero comes from the next,
        /// because endOfBlock is then already set.
        /// </summary>
        private int ReadBlock(byte[] buffer, int offset, int count) 
        {
            int start = offset;
            if (blockType == 2)
            {
                // stored block
                if (storedRemaining > 0)
                {
                    int length = Math.Min(count, storedRemaining);
                    // ReadRaw may return fewer bytes than asked, so the window and counters use
                    // the real count; a zero from the stream makes this call return zero.
                    length = reader.ReadRaw(buffer, offset, length);
                    window.Write(buffer, offset, length);
                    storedRemaining -= length;
                    count -= length;
                    offset += length;
                }
            }
            else if (!endOfBlock)
            {
                // Finishes a back-reference left over from the previous call before any new symbol
                // is decoded.
                if (pendingLength > 0)
                    this.CopyPending(buffer, ref offset, ref count);

                while (count > 0) 
                {
                    int symbol = DecodeSymbol(reader, table.LiteralTree);
                    endOfBlock = symbol == 256;
                    if (endOfBlock) 
                        break;
                                    
                    if (symbol < 256)
                    {                     
                        // output a literal
                        buffer[offset++] = (byte)symbol;
                        window.WriteByte((byte)symbol);
                        --count;
                        continue;
                    }

                    // Symbols above 285 carry no length and are passed over.
                    if (symbol > 285)
                        continue;

                    int length = ReadLength(reader, symbol);    // read length

                    // read dist
                    int dist = ReadDistance(reader, table.DistanceTree);
                    // The distance must reach at least one byte back and stay inside the window.
                    if (dist <= 0 || dist >= window.size)
                        throw new System.IO.InvalidDataException("Invalid distance in compressed stream.");
                    distance = dist;
                    pendingLength = length;
                    this.CopyPending(buffer, ref offset, ref count);
                }
            }

            blockEnd = reader.position;
            return offset - start;
        }

        /// <summary>
        /// Copies min(pendingLength, count) bytes of the current back-reference and writes each
        /// piece back into the window so later distances stay right. When distance is shorter than
        /// the length, only distance bytes exist yet, so that run repeats: distance 2 and length 5
        /// after output "ab" give "ab", "ab", then "a", that is "ababa".
        /// </summary>
        private void CopyPending(byte[] buffer, ref int offset, ref int count) 
        {
            int length = Math.Min(pendingLength, count);
            // Asking for at most distance bytes keeps ReadRecent inside bytes already in the
            // window.
            byte[] recent = window.ReadRecent(distance, Math.Min(length, distance));
            count -= length;
            pendingLength -= length;

            while (length > recent.Length) 
            {
                Array.Copy(recent, 0, buffer, offset, recent.Length);
                offset += recent.Length;
                length -= recent.Length;
                window.Write(recent, 0, recent.Length);
            }                

            Array.Copy(recent, 0, buffer, offset, length);
            offset += length;
            window.Write(recent, 0, length);
        }

        /// <summary>
        /// Decompresses and discards up to count bytes in 1024-byte steps; returns true only if
        /// that many bytes were there, and at once for zero or negative count.
        /// </summary>
        public bool Skip(int count) 
        {            
            byte[] buffer = new byte[1024];
            while (count > 0) 
            {
                int read;
                if ((read = this.Read(buffer, 0, Math.Min(1024, count))) <= 0)
                    break;

                count -= read;
            }

            return count <= 0;
        }
        
        /// <summary>
        /// Decompresses and discards the rest of the stream, after which Read returns zero.
        /// </summary>
        public void DrainAll() 
        {
            byte[] buffer = new byte[1024];
            while (this.Read(buffer, 0, 1024) > 0) ;
        }

        /// <summary>
        /// Walks the tree one bit at a time, 1 to OneChild and 0 to ZeroChild, until a leaf; a
        /// missing branch or a null tree means the bits match no code, which throws.
        /// </summary>
        private static int DecodeSymbol(Inflater.BitReader reader, HuffmanNode node) 
        {
            while (node != null && !node.IsLeaf) 
            {               
                if (reader.ReadBits(1) > 0)
                    node = node.OneChild;
                else
                    node = node.ZeroChild;
            }

            if (node == null)
                throw new System.IO.InvalidDataException("Invalid Huffman code in compressed stream.");

            return node.Symbol;
        }

        /// <summary>
        /// The byte count is the base from InflateTables plus, when that symbol has extra bits, the
        /// value of those bits read next.
        /// </summary>
        private static int ReadLength(Inflater.BitReader reader, int symbol) 
        {
            int baseLength;
            int extraBits;
            InflateTables.GetLengthBase(symbol, out baseLength, out extraBits);
            if (extraBits > 0)
                return baseLength + reader.ReadBits(extraBits);

            return baseLength;
        }

        /// <summary>
        /// Same scheme as ReadLength, with base and extra-bit count indexed by the decoded distance
        /// symbol.
        /// </summary>
        private static int ReadDistance(Inflater.BitReader reader, HuffmanNode tree) 
        {
            int symbol = DecodeSymbol(reader, tree);
            int baseDistance = InflateTables.DistanceBase[symbol];
            int extraBits = InflateTables.DistanceExtraBits[symbol];
            if (extraBits <= 0) 
                return baseDistance;

            return baseDistance + reader.ReadBits(extraBits);
        }

        private void ReadDynamicCodes(Inflater.BitReader reader, out HuffmanCode[] literalCodes, out HuffmanCode[] distanceCodes) 
        {
            // Literal count is 257 to 288, distance count 1 to 32, and 4 to 19 code-length code
            // lengths follow, 3 bits each, in CodeLengthOrder.
            int literalCount = reader.ReadBits(5) + 257;
            int distanceCount = reader.ReadBits(5) + 1;
            int codeLengthCount = reader.ReadBits(4) + 4;
            int[] order = InflateTables.CodeLengthOrder;
            // Entries not listed stay zero, so those code-length symbols get no code.
            int[] codeLengths = new int[19];
            for (int i = 0; i < codeLengthCount; i++)
                codeLengths[order[i]] = reader.ReadBits(3);

            HuffmanNode codeLengthTree = InflateTables.BuildTree(InflateTables.CreateCodes(codeLengths));

            // Literal and distance lengths are read as one sequence, so a repeat run may cross
            // from one part into the other before the split below.
            int[] lengths = ReadCodeLengths(reader, codeLengthTree, literalCount + distanceCount);

            literalCodes = new HuffmanCode[literalCount];
            for (int i = 0; i < literalCount; i++)
                literalCodes[i].Length = lengths[i];
            InflateTables.AssignCodes(literalCodes);

            distanceCodes = new HuffmanCode[distanceCount];
            for (int i = 0; i < distanceCount; i++)
                distanceCodes[i].Length = lengths[i + literalCount];
            InflateTables.AssignCodes(distanceCodes);
        }

        /// <summary>
        /// Symbols 0 to 15 are lengths; 16 repeats the previous length 3 to 6 times; 17 and 18 give
        /// runs of 3 to 10 and 11 to 138 zeros. A run past count throws, as does 16 at the start.
        /// Zero runs only move index, since the array starts zeroed.
        /// </summary>
        private static int[] ReadCodeLengths(Inflater.BitReader reader, HuffmanNode tree, int count) 
        {
            int[] lengths = new int[count];
            int index = 0;
            while (index < count)
            {
                int symbol = DecodeSymbol(reader, tree);
                if (symbol < 16)
                {
                    lengths[index] = symbol;
                }
                else if (symbol == 16)
                {
                    int repeat = reader.ReadBits(2) + 3;
                    if (index == 0 || index + repeat > count)
                        throw new System.IO.InvalidDataException("Invalid code length repeat in compressed stream.");
                    for (int i = 0; i < repeat; i++)
                        lengths[index + i] = lengths[index - 1];
                    // The shared index++ below adds the last step: a repeat of 4 at index 5 fills
                    // 5 to 8 and leaves index at 9.
                    index += repeat - 1;
                }
                else if (symbol == 17)
                {
                    int zeros = reader.ReadBits(3) + 3;
                    if (index + zeros > count)
                        throw new System.IO.InvalidDataException("Invalid code length repeat in compressed stream.");
                    index += zeros - 1;
                }
                else if (symbol == 18)
                {
                    int zeros = reader.ReadBits(7) + 11;
                    if (index + zeros > count)
                        throw new System.IO.InvalidDataException("Invalid code length repeat in compressed stream.");
                    index += zeros - 1;
                }

                index++;
            }

            return lengths;
        }
    }
        
    /// <summary>
    /// Fewer than 8 unread bits are kept between calls, all from the last byte read; position
    /// counts bits consumed, including bits dropped by AlignToByte and 8 per raw byte.
    /// </summary>
    private sealed class BitReader 
    {           
        private uint bitBuffer;
        private int bitOffset;
        private int bitCount;

        private System.IO.Stream stream;
        internal long position;

        internal BitReader(System.IO.Stream stream) 
        {
            this.stream = stream;
        }

        /// <summary>
        /// New bytes go above the unread bits until count bits are there, and those bits become the
        /// low bits of the result. With byte 0xB4 loaded, ReadBits(3) returns 4 and the next
        /// ReadBits(1) returns 0. A stream ending early throws EndOfStreamException.
        /// </summary>
        internal int ReadBits(int count) 
        {                                              
            this.position += count;

            int needed = count - (bitCount - bitOffset);
            while (needed > 0) 
            {
                int next = this.stream.ReadByte();
                if (next < 0)
                    throw new System.IO.EndOfStreamException();
                bitBuffer |= checked((uint)next) << bitCount;
                bitCount += 8;
                needed -= 8;
            } 

            // mask the required number of bits
            int value = (int)(bitBuffer >> bitOffset) & ((1 << count) - 1);
            bitOffset += count;

            // Emptying the cache, or shifting out used bits once a whole byte is spent, keeps
            // bitOffset under 8; with reads of at most 16 bits here the buffer stays within 32
            // bits.
            if (bitCount == bitOffset) 
            {  
                // just used all the bits in the cache... clear the cache
                bitCount = bitOffset = 0;
                bitBuffer = 0;
            }
            else if (bitOffset >= 8) 
            {
                // discard the used bits
                bitBuffer >>= bitOffset;
                bitCount -= bitOffset;
                bitOffset = 0;
            }

            return value;
        }            

        /// <summary>
        /// Drops the unread tail of the current byte and counts it in position, so the next read
        /// starts on a byte boundary.
        /// </summary>
        internal void AlignToByte() 
        {
            if (bitCount != bitOffset)
                this.position += bitCount - bitOffset;
                
            bitCount = bitOffset = 0;
            bitBuffer = 0;             
        }

        /// <summary>
        /// Reads straight from the stream and is only valid after AlignToByte; fewer bytes than
        /// count may come back, and the number read is returned.
        /// </summary>
        internal int ReadRaw(byte[] buffer, int offset, int count) 
        {
            int read = this.stream.Read(buffer, offset, count);
                
            this.position += read << 3;
            return read;
        }
    }

    /// <summary>
    /// Ring buffer of the last size bytes written; position is the next write index and
    /// totalWritten counts every byte ever written.
    /// </summary>
    private sealed class OutputWindow 
    {            
        private byte[] buffer;
        private int position;
        internal int size;

        internal long totalWritten;

        internal OutputWindow(int size) 
        {
            this.size = size;
            buffer = new byte[size];
        }

        internal void WriteByte(byte value) 
        {
            buffer[position++] = value;

            if (position >= size)                
                position = 0;

            ++totalWritten;
        }
                        
        internal void Write(byte[] data, int offset, int count) 
        {
            totalWritten += count;

            // A write as long as the window keeps only its last size bytes and restarts at zero.
            if (count >= size)
            {
                Array.Copy(data, offset + count - size, buffer, 0, size);
                position = 0;
                return;
            }

            // Splits a write that runs past the end: with size 32769, position 32760 and count 20,
            // 9 bytes go at the end and 11 at the start, leaving position 11.
            if (position + count > size)
            {
                int first = size - position;
                int rest = position + count - size;
                Array.Copy(data, offset, buffer, position, first);
                Array.Copy(data, offset + first, buffer, 0, rest);
                position = rest;
                return;
            }

            Array.Copy(data, offset, buffer, position, count);
            position += count;

            // realign to the start
            if (position == size)
                position = 0;
        }

        // Gets the last bytes output so far, starting at the given distance back.
        internal byte[] ReadRecent(int distance, int length) 
        {
            byte[] result = new byte[length];

            // Callers pass length at most distance, so a straight copy from position - distance
            // never reaches position.
            if (position >= distance)
            {
                Array.Copy(buffer, position - distance, result, 0, length);
                return result;
            }

            // Otherwise the start lies wrapped bytes before the array's end: with position 10,
            // distance 20 and length 15, 10 bytes come from the end and 5 from the start.
            int wrapped = distance - position;
            if (wrapped < length)
            {
                Array.Copy(buffer, size - wrapped, result, 0, wrapped);
                Array.Copy(buffer, 0, result, wrapped, length - wrapped);
            }
            else
                Array.Copy(buffer, size - wrapped, result, 0, length);

            return result;
        }
    }
}

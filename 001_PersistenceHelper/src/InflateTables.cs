/// <summary>
/// The tables of standard Deflate that Inflater decodes with: the fixed codes, the code-length
/// order, the length and distance bases with their extra bits, and the building of canonical codes
/// and their trees.
/// </summary>
internal static class InflateTables
{
    /// <summary>
    /// Order in which a dynamic block sends the lengths of the code-length codes.
    /// </summary>
    internal static readonly int[] CodeLengthOrder = { 16, 17, 18, 0, 8, 7, 9, 6, 10, 5, 11, 4, 12, 3, 13, 2, 14, 1, 15 };

    /// <summary>
    /// Shortest match of each length symbol from 257 to 285.
    /// </summary>
    private static readonly int[] LengthBase = { 3, 4, 5, 6, 7, 8, 9, 10, 11, 13, 15, 17, 19, 23, 27, 31, 35, 43, 51, 59, 67, 83, 99, 115, 131, 163, 195, 227, 258 };

    /// <summary>
    /// Extra bits after each length symbol from 257 to 285.
    /// </summary>
    private static readonly int[] LengthExtraBits = { 0, 0, 0, 0, 0, 0, 0, 0, 1, 1, 1, 1, 2, 2, 2, 2, 3, 3, 3, 3, 4, 4, 4, 4, 5, 5, 5, 5, 0 };

    /// <summary>
    /// Shortest distance of each distance symbol. Symbols 30 and 31 exist in the fixed tree but
    /// carry no distance, so their zero fails the distance check in ReadBlock.
    /// </summary>
    internal static readonly int[] DistanceBase = { 1, 2, 3, 4, 5, 7, 9, 13, 17, 25, 33, 49, 65, 97, 129, 193, 257, 385, 513, 769, 1025, 1537, 2049, 3073, 4097, 6145, 8193, 12289, 16385, 24577, 0, 0 };

    /// <summary>
    /// Extra bits after each distance symbol.
    /// </summary>
    internal static readonly int[] DistanceExtraBits = { 0, 0, 0, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 8, 8, 9, 9, 10, 10, 11, 11, 12, 12, 13, 13, 0, 0 };

    /// <summary>
    /// Fixed literal and length codes: 8 bits for 0 to 143, 9 for 144 to 255, 7 for 256 to 279
    /// and 8 for 280 to 287.
    /// </summary>
    internal static readonly HuffmanCode[] FixedLiteralCodes = CreateCodes(FixedLengths(144, 8, 256, 9, 280, 7, 288, 8));

    /// <summary>
    /// Fixed distance codes: 5 bits for each of the 32 symbols.
    /// </summary>
    internal static readonly HuffmanCode[] FixedDistanceCodes = CreateCodes(FixedLengths(32, 5));

    /// <summary>
    /// Trees of the fixed codes, shared by every fixed block.
    /// </summary>
    internal static readonly HuffmanTable FixedTable = CreateTable(FixedLiteralCodes, FixedDistanceCodes);

    /// <summary>
    /// Gives the shortest match and the number of extra bits of a length symbol from 257 to 285.
    /// </summary>
    internal static void GetLengthBase(int symbol, out int baseLength, out int extraBits)
    {
        baseLength = LengthBase[symbol - 257];
        extraBits = LengthExtraBits[symbol - 257];
    }

    /// <summary>
    /// Builds the literal and distance trees of a block.
    /// </summary>
    internal static HuffmanTable CreateTable(HuffmanCode[] literalCodes, HuffmanCode[] distanceCodes)
    {
        HuffmanTable table = new HuffmanTable();
        table.LiteralTree = BuildTree(literalCodes);
        table.DistanceTree = BuildTree(distanceCodes);
        return table;
    }

    /// <summary>
    /// Makes canonical codes of the given lengths, one for each symbol.
    /// </summary>
    internal static HuffmanCode[] CreateCodes(int[] lengths)
    {
        HuffmanCode[] codes = new HuffmanCode[lengths.Length];
        for (int i = 0; i < lengths.Length; i++)
            codes[i].Length = lengths[i];

        AssignCodes(codes);
        return codes;
    }

    /// <summary>
    /// Assigns canonical codes from the lengths already set: shorter codes first, and within one
    /// length in symbol order, each code one more than the last.
    /// </summary>
    internal static void AssignCodes(HuffmanCode[] codes)
    {
        int[] lengthCount = new int[16];
        foreach (HuffmanCode code in codes)
            lengthCount[code.Length]++;

        lengthCount[0] = 0;
        int[] nextCode = new int[16];
        for (int length = 1; length < 16; length++)
            nextCode[length] = (nextCode[length - 1] + lengthCount[length - 1]) << 1;

        for (int i = 0; i < codes.Length; i++)
        {
            if (codes[i].Length > 0)
                codes[i].Code = nextCode[codes[i].Length]++;
        }
    }

    /// <summary>
    /// Builds a tree that is walked one bit per level from the root, the code's most significant
    /// bit first; symbols without a code have no leaf.
    /// </summary>
    internal static HuffmanNode BuildTree(HuffmanCode[] codes)
    {
        HuffmanNode root = new HuffmanNode();
        for (int symbol = 0; symbol < codes.Length; symbol++)
        {
            HuffmanNode node = root;
            for (int bit = codes[symbol].Length - 1; bit >= 0; bit--)
            {
                if (((codes[symbol].Code >> bit) & 1) > 0)
                    node = node.OneChild ?? (node.OneChild = new HuffmanNode());
                else
                    node = node.ZeroChild ?? (node.ZeroChild = new HuffmanNode());
            }

            if (node != root)
            {
                node.IsLeaf = true;
                node.Symbol = (ushort)symbol;
            }
        }

        return root;
    }

    /// <summary>
    /// Gives code lengths from pairs of an end symbol and the length of the symbols before it;
    /// the last end symbol is the number of symbols.
    /// </summary>
    private static int[] FixedLengths(params int[] ranges)
    {
        int[] lengths = new int[ranges[ranges.Length - 2]];
        int symbol = 0;
        for (int i = 0; i < ranges.Length; i += 2)
        {
            for (; symbol < ranges[i]; symbol++)
                lengths[symbol] = ranges[i + 1];
        }

        return lengths;
    }
}

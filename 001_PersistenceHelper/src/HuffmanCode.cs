/// <summary>
/// The Huffman code of one symbol, the symbol being its index in the code array; a length of zero
/// means the symbol has no code.
/// </summary>
internal struct HuffmanCode
{
    /// <summary>
    /// Number of bits in the code.
    /// </summary>
    internal int Length;

    /// <summary>
    /// The code, sent most significant bit first.
    /// </summary>
    internal int Code;
}

using System;

/// <summary>
/// Class to convert to/from big-endian and little-endian encoding and uint
/// </summary>
internal sealed class EndianConverter
{
    /// <summary>
    /// All members are static, so the private constructor keeps the class from being instantiated.
    /// </summary>
    private EndianConverter() { }

    /// <summary>
    /// Converts the given uint to a 4-byte array in big-endian format
    /// </summary>
    /// <param name="x">The uint to convert</param>
    /// <param name="buffer">The byte buffer to fill (must be >=4 bytes long)</param>
    /// <param name="startIndex">The start index in the buffer to fill</param>
    internal static void WriteUInt32BigEndian(uint x, byte[] buffer, Int32 startIndex)
    {
        // Writes exactly the four bytes startIndex..startIndex+3, most significant first;
        // 0x12345678 becomes 12 34 56 78. The Byte cast keeps only the low 8 bits of each shifted
        // value.
        buffer[startIndex] = (Byte)(x >> 24);
        buffer[startIndex + 1] = (Byte)(x >> 16);
        buffer[startIndex + 2] = (Byte)(x >> 8);
        buffer[startIndex + 3] = (Byte)x;
    }

    /// <summary>
    /// Creates a uint from the given big-endian byte array/offset
    /// </summary>
    /// <param name="x">The byte buffer (at least 4 bytes long from given offset)</param>
    /// <param name="offset">The offset to read from</param>
    /// <returns>The uint</returns>
    internal static uint ReadUInt32BigEndian(Byte[] x, Int32 offset)
    {
        // Each byte is widened to uint before shifting, so 0x80 << 24 yields 0x80000000 rather
        // than a negative int. Shifts bind tighter than |, so no parentheses are needed.
        return (uint)x[offset] << 24 |
            (uint)x[offset + 1] << 16 |
            (uint)x[offset + 2] << 8 |
            (uint)x[offset + 3];
    }

    /// <summary>
    /// Converts the given uint to a 4-byte array in little-endian format
    /// </summary>
    /// <param name="x">The uint to convert</param>
    /// <param name="buffer">The byte buffer to fill (must be >=4 bytes long)</param>
    /// <param name="startIndex">The start index in the buffer to fill</param>
    internal static void WriteUInt32LittleEndian(uint x, byte[] buffer, Int32 startIndex)
    {
        // Least significant byte first; 0x12345678 becomes 78 56 34 12.
        buffer[startIndex] = (Byte)x;
        buffer[startIndex + 1] = (Byte)(x >> 8);
        buffer[startIndex + 2] = (Byte)(x >> 16);
        buffer[startIndex + 3] = (Byte)(x >> 24);
    }

    /// <summary>
    /// Serializes the given uint[] into an array of bytes in little-endian
    /// </summary>
    /// <param name="x">The uint[] to serialize</param>
    /// <param name="buffer">The byte buffer to fill (must be 4*size of uint[])</param>
    /// <param name="startIndex">The start index in the buffer to fill</param>
    internal static void WriteUInt32sLittleEndian(uint[] x, byte[] buffer, Int32 startIndex)
    {
        // The buffer needs startIndex + 4 * x.Length bytes; for example, three uints from index 2
        // fill bytes 2..13. An empty array writes nothing.
        for (int i = 0; i < x.Length; ++i)
        {
            WriteUInt32LittleEndian(x[i], buffer, startIndex);
            startIndex += 4;
        }
    }

    /// <summary>
    /// Creates a uint from the given little-endian byte array/offset
    /// </summary>
    /// <param name="x">The byte buffer (at least 4 bytes long from given offset)</param>
    /// <param name="offset">The offset to read from</param>
    /// <returns>The uint</returns>
    internal static uint ReadUInt32LittleEndian(Byte[] x, Int32 offset)
    {
        return (uint)x[offset] |
            (uint)x[offset + 1] << 8 |
            (uint)x[offset + 2] << 16 |
            (uint)x[offset + 3] << 24;
    }

    /// <summary>
    /// Fills the given uint[] from the given little-endian byte array/offset
    /// </summary>
    /// <param name="x">The byte buffer</param>
    /// <param name="offset">The offset to read from</param>
    /// <param name="buffer">The uint[] to fill completely</param>
    internal static void ReadUInt32sLittleEndian(Byte[] x, Int32 offset, uint[] buffer)
    {
        // The length of buffer sets the count, so 4 * buffer.Length bytes are read starting at
        // offset.
        for (int i = 0; i < buffer.Length; ++i)
        {
            buffer[i] = ReadUInt32LittleEndian(x, offset);
            offset += 4;
        }
    }

    /// <summary>
    /// Fills part of the given uint[] from the given little-endian byte array/offset
    /// </summary>
    /// <param name="x">The byte buffer</param>
    /// <param name="offset">The offset to read from</param>
    /// <param name="buffer">The uint[] to fill</param>
    /// <param name="bufferOffset">The first index in the uint[] to fill</param>
    /// <param name="count">Number of uints to read</param>
    internal static void ReadUInt32sLittleEndianRange(Byte[] x, Int32 offset, uint[] buffer, Int32 bufferOffset, Int32 count)
    {
        // A count of zero or less reads nothing.
        for (int i = 0; i < count; ++i)
        {
            buffer[bufferOffset + i] = ReadUInt32LittleEndian(x, offset);
            offset += 4;
        }
    }

    /// <summary>
    /// Creates a uint[] from the given little-endian byte array/offset
    /// </summary>
    /// <param name="x">The byte buffer</param>
    /// <param name="offset">The offset to read from</param>
    /// <param name="size">Number of uints to read</param>
    /// <returns>The uint[]</returns>
    internal static uint[] ReadUInt32Array(Byte[] x, Int32 offset, Int32 size)
    {
        // A negative size throws OverflowException; zero returns an empty array.
        uint[] buffer = new uint[size];

        for (int i = 0; i < size; ++i)
        {
            buffer[i] = EndianConverter.ReadUInt32LittleEndian(x, offset);
            offset += 4;
        }
        return buffer;
    }
}

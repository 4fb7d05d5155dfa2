/*
 * Decompresses a block-structured, Huffman-coded stream: Decompress pulls 4096-byte chunks from
 * InflateEngine.Read and writes each chunk out until Read returns zero. The engine reads block
 * headers and codes through BitReader, emits literal bytes, and resolves length/distance
 * back-references by copying from OutputWindow, a circular history of everything already emitted.
 * Block type, remaining stored bytes and any half-finished copy live in engine fields, so one
 * block can span many Read calls and a copy can be split across caller buffers.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Security.Cryptography;

internal sealed class Inflate
{
    public static void Decompress(Stream input, Stream output)
    {
        byte[] buffer = new byte[4096];
        InflateEngine engine = new InflateEngine(input);
        for (; ; )
        {
            // Read
            int read = engine.Read(buffer, 0, buffer.Length);

            // Exit loop on zero
            if (read <= 0)
                break;

            // Write
            output.Write(buffer, 0, read);
        }
    }

    /// <summary>
    /// Read, SkipBytes and Drain all advance the same bit position and window, so mixing them
    /// continues from wherever the previous call stopped.
    /// </summary>
    public sealed class InflateEngine
    {
        // object to read bits from input stream
        private BitReader bitReader;

        /// <summary>
        /// Trees for the current Huffman block; set to null for a stored block (type 5).
        /// </summary>
        private HuffmanCodes codes;

        /// <summary>
        /// Once a header sets this, the next ReadBlockHeader call returns false, which ends the
        /// stream.
        /// </summary>
        private bool isFinalBlock;

        /// <summary>
        /// Bytes of the current stored block not yet copied; InflateBlock lowers it by what ReadRaw
        /// actually delivered.
        /// </summary>
        private int storedRemaining;

        private long blockStart;

        private long position;

        private bool endOfStream;

        /// <summary>
        /// Part of a back-reference left over because the caller's buffer filled; InflateBlock
        /// finishes it before decoding new symbols.
        /// </summary>
        private int copyLength;

        /// <summary>
        /// Set at a stored-block header so only the stored branch of InflateBlock runs; for Huffman
        /// blocks it becomes true at symbol 256.
        /// </summary>
        private bool blockFinished;

        /// <summary>
        /// Every byte given to the caller is also written here so later back-references can copy
        /// it.
        /// </summary>
        private OutputWindow window = new OutputWindow(32769);

        /// <summary>
        /// Negative means a new block header must be read before more output.
        /// </summary>
        private int blockType = -1;

        private int copyDistance = -1;

        public InflateEngine(Stream stream)
        {
            this.bitReader = new BitReader(stream);
        }

        /// <summary>
        /// Returns fewer than len bytes only when the stream has ended; returns 0 when len is 0 or
        /// after the end. Example: if a block ends after 10 of 100 requested bytes, InflateBlock
        /// returns 10, the next pass returns 0, blockType is reset, and decoding continues in the
        /// next block.
        /// </summary>
        public int Read(byte[] buf, int off, int len)
        {
            if (len == 0 || this.endOfStream)
                return 0;

            int decoded = 0;
            while (decoded < len)
            {
                while (this.blockType < 0 && !this.endOfStream)
                    this.endOfStream = !this.ReadBlockHeader();

                if (this.endOfStream)
                    break;

                int count = this.InflateBlock(buf, off + decoded, len - decoded);
                // Zero output means the block is exhausted (stored bytes used up or end-of-block
                // seen), so the next pass reads a new header.
                if (count <= 0)
                {
                    this.blockType = -1;
                    continue;
                }

                decoded += count;
            }

            return decoded;
        }

        /// <summary>
        /// Reads one final-flag bit and a 3-bit block type and prepares codes for that type;
        /// returns false only when the previous block was final.
        /// </summary>
        private bool ReadBlockHeader()
        {
            if (this.isFinalBlock)
                return false;

            this.blockStart = this.bitReader.position;
            this.isFinalBlock = this.bitReader.ReadBits(1) > 0;
            this.blockType = this.bitReader.ReadBits(3);
            if (this.blockType == 5)
            {
                // stored block
                this.bitReader.AlignToByte();
                // The 16 bits are read only after alignment and XORed with a fixed constant to
                // give the stored byte count.
                this.storedRemaining = this.bitReader.ReadBits(16) ^ 0xAE7C;
                this.codes = null;
                this.blockFinished = true;
            }
            else if (this.blockType == 1)
            {
                // fixed Huffman codes
                this.storedRemaining = 0;
                // Fixed blocks read no tables from the stream; codes come from hr.bde.
                this.codes = hr.bde;
                this.blockFinished = false;
            }
            else if (this.blockType == 2)
            {
                // dynamic Huffman codes
                LicenseVersion[] lengthTable;
                LicenseVersion[] distanceTable;
                // Dynamic blocks read their code lengths from the stream before hr.bdo builds the
                // codes.
                this.ReadDynamicCodes(this.bitReader, out lengthTable, out distanceTable);
                this.storedRemaining = 0;
                this.codes = hr.bdo(lengthTable, distanceTable);
                this.blockFinished = false;
            }

            this.position = this.bitReader.position;
            return true;
        }

        /// <summary>
        /// Writes up to count bytes of the current block at buf[pos] and returns how many; 0 tells
        /// Read the block is done.
        /// </summary>
        private int InflateBlock(byte[] buf, int pos, int count)
        {
            int start = pos;
            if (this.blockType == 5)
            {
                if (this.storedRemaining > 0)
                {
                    // Example: with 5000 stored bytes left and count 4096, 4096 are copied now and
                    // 904 remain for the next call.
                    int length = Math.Min(count, this.storedRemaining);
                    length = this.bitReader.ReadRaw(buf, pos, length);
                    this.window.Write(buf, pos, length);
                    this.storedRemaining -= length;
                    count -= length;
                    pos += length;
                }
            }
            else if (!this.blockFinished)
            {
                // A copy cut short by the previous call must finish first, or output would come
                // out of order.
                if (this.copyLength > 0)
                    this.CopyFromWindow(buf, ref pos, ref count);

                while (count > 0)
                {
                    int symbol = DecodeSymbol(this.bitReader, this.codes.lengthCodes);
                    this.blockFinished = symbol == 256;
                    if (this.blockFinished)
                        break;

                    // Literals go to both the caller and the window so later copies can reach
                    // them.
                    if (symbol < 256)
                    {
                        buf[pos++] = (byte)symbol;
                        this.window.WriteByte((byte)symbol);
                        count--;
                    }
                    else if (symbol <= 285)
                    {
                        // Length and distance encoding
                        int length = DecodeLength(this.bitReader, symbol);
                        this.copyDistance = DecodeDistance(this.bitReader, this.codes.distanceCodes);
                        this.copyLength = length;
                        // If count runs out mid-copy, copyLength keeps the rest for the next call.
                        this.CopyFromWindow(buf, ref pos, ref count);
                    }
                }
            }

            this.position = this.bitReader.position;
            return pos - start;
        }

        /// <summary>
        /// Fetches at most copyDistance bytes, since only those exist yet, and repeats them for
        /// longer copies. Example: window ending "ab", distance 2, length 5: chunk is "ab", the
        /// loop emits "ab" twice and the final copy emits "a", giving "ababa". A resumed copy still
        /// lines up because emitted bytes were already written to the window.
        /// </summary>
        private void CopyFromWindow(byte[] buf, ref int pos, ref int count)
        {
            int length = Math.Min(this.copyLength, count);
            byte[] chunk = this.window.GetLastBytes(this.copyDistance, Math.Min(length, this.copyDistance));
            count -= length;
            this.copyLength -= length;

            // The copied sequence repeats when it is longer than its distance
            while (length > chunk.Length)
            {
                System.Array.Copy(chunk, 0, buf, pos, chunk.Length);
                pos += chunk.Length;
                length -= chunk.Length;
                this.window.Write(chunk, 0, chunk.Length);
            }

            System.Array.Copy(chunk, 0, buf, pos, length);
            pos += length;
            this.window.Write(chunk, 0, length);
        }

        /// <summary>
        /// Decodes and discards in pieces of at most 1024 bytes; returns false if the stream ended
        /// before numback bytes were skipped.
        /// </summary>
        public bool SkipBytes(int numback)
        {
            byte[] data = new byte[1024];
            while (numback > 0)
            {
                int read = this.Read(data, 0, Math.Min(1024, numback));
                if (read <= 0)
                    break;

                numback -= read;
            }

            return numback <= 0;
        }

        /// <summary>
        /// Decodes and discards everything up to the end of the stream.
        /// </summary>
        public void Drain()
        {
            byte[] data = new byte[1024];
            int result;
            do
            {
                result = Read(data, 0, 1024);
            } while (result > 0);
        }

        /// <summary>
        /// Reads one bit per tree level until a leaf; a null tree or child reaches the return as
        /// null and throws NullReferenceException.
        /// </summary>
        private static int DecodeSymbol(BitReader istream, HuffmanNode f_a)
        {
            while (f_a != null && !f_a.isLeaf)
            {
                if (istream.ReadBits(1) > 0)
                    f_a = f_a.right;
                else
                    f_a = f_a.left;
            }

            return f_a.symbol;
        }

        /// <summary>
        /// hr.bdr yields a base value and a count of extra bits; the extra bits read from the
        /// stream are added to the base.
        /// </summary>
        private static int DecodeLength(BitReader istream, int symbol)
        {
            int length;
            int extraBits;
            hr.bdr(symbol, out length, out extraBits);
            if (extraBits > 0)
                return length + istream.ReadBits(extraBits);

            return length;
        }

        /// <summary>
        /// The decoded symbol indexes hr.bdi for a base and hr.bdj for how many extra bits to read
        /// and add.
        /// </summary>
        private static int DecodeDistance(BitReader istream, HuffmanNode f_a)
        {
            int code = DecodeSymbol(istream, f_a);
            int i, j, k;
            i = hr.bdi[code];
            k = hr.bdj[code];
            if (k > 0)
                j = istream.ReadBits(k);
            else
                j = 0;
            return i + j;
        }

        /// <summary>
        /// Header counts: 5 bits plus 257 literal/length codes, 5 bits plus 1 distance codes, 4
        /// bits plus 4 code-length codes (4 to 19). Each code-length code's length is 3 bits,
        /// stored at the index hr.bdf gives; unread slots stay 0. Both tables' lengths come as one
        /// run: with 260 and 5, the first 260 fill the length table and the last 5 the distance
        /// table.
        /// </summary>
        private void ReadDynamicCodes(BitReader istream, out LicenseVersion[] length_code_table, out LicenseVersion[] distance_code_table)
        {
            int dyn_code_crntcnt = istream.ReadBits(5) + 257,
                dist_code_crntcnt = istream.ReadBits(5) + 1;

            int nblen = istream.ReadBits(4) + 4;
            int[] order = hr.bdf;
            int[] code_lengths = new int[19];
            for (int i = 0; i < nblen; i++)
                code_lengths[order[i]] = istream.ReadBits(3);
            HuffmanNode bl_tree = hr.bdp(hr.bdm(code_lengths));
            int[] total_code_lengths = ReadCodeLengths(istream, bl_tree, dyn_code_crntcnt + dist_code_crntcnt);

            /* literal table */
            length_code_table = new LicenseVersion[dyn_code_crntcnt];
            int c;
            for (c = 0; c < dyn_code_crntcnt; c++)
                length_code_table[c].Minor = total_code_lengths[c];

            hr.bdn(length_code_table);
            /* distance table */
            distance_code_table = new LicenseVersion[dist_code_crntcnt];
            for (c = 0; c < dist_code_crntcnt; c++)
                distance_code_table[c].Minor = total_code_lengths[c + dyn_code_crntcnt];

            hr.bdn(distance_code_table);
        }

        /// <summary>
        /// Symbols 0-15 are lengths; 16 repeats the previous length 3-6 times; 17 and 18 leave 3-10
        /// and 11-138 entries at the array's default 0. Example: 17 with extra bits 2 skips 5
        /// entries, since loop_count - 1 plus the final total++ is 5. Symbol 16 as the first entry,
        /// or a run of 16 past size, throws IndexOutOfRangeException.
        /// </summary>
        private static int[] ReadCodeLengths(BitReader f_a, HuffmanNode blcodetree, int size)
        {
            int j, total = 0, loop_count;
            int[] lit_length_table = new int[size];
            while (total < size)
            {
                int code = DecodeSymbol(f_a, blcodetree);
                /* decode the code length */
                if (code < 16)
                {
                    lit_length_table[total] = code;
                }
                else if (code == 16)
                {
                    loop_count = f_a.ReadBits(2) + 3;
                    for (j = 0; j < loop_count; j++)
                    {
                        lit_length_table[total + j] = lit_length_table[total - 1];
                    }

                    total += loop_count - 1;
                }
                else if (code == 17)
                {
                    loop_count = f_a.ReadBits(3) + 3;
                    total += loop_count - 1;
                }
                else if (code == 18)
                {
                    loop_count = f_a.ReadBits(7) + 11;
                    total += loop_count - 1;
                }

                total++;
            }

            return lit_length_table;
        }
    }

    /// <summary>
    /// Serves bits least-significant first from a uint filled one byte at a time; position counts
    /// every bit consumed, including bits skipped by AlignToByte and bytes taken by ReadRaw.
    /// </summary>
    private sealed class BitReader
    {
        private uint bitBuffer;
        private int bitsUsed;
        private int bitsLoaded;
        private Stream stream;

        internal long position;

        // Stream to read from
        internal BitReader(Stream istream)
        {
            stream = istream;
        }

        /// <summary>
        /// Example: with 8 bits loaded, 5 used and cnt 7, one more byte is loaded at shift 8, the
        /// result is (buffer &gt;&gt; 5) &amp; 0x7F, and the buffer is then compacted to 4 loaded
        /// bits and 0 used.
        /// </summary>
        internal int ReadBits(int cnt)
        {
            position += cnt;
            int more_req = cnt - (bitsLoaded - bitsUsed);
            while (more_req > 0)
            {
                // At end of input ReadByte returns -1, and the checked cast to uint throws
                // OverflowException.
                bitBuffer |= checked((uint)stream.ReadByte()) << bitsLoaded;
                bitsLoaded += 8;
                more_req -= 8;
            }

            int result1 = (int)(bitBuffer >> bitsUsed) & ((1 << cnt) - 1);
            bitsUsed += cnt;
            /* Wait till we have produced all bits */
            if (bitsLoaded == bitsUsed)
            {
                bitsLoaded = bitsUsed = 0;
                bitBuffer = 0;
                return result1;
            }

            /* Clear off the consumed bytes */
            if (bitsUsed >= 8)
            {
                bitBuffer >>= bitsUsed;
                bitsLoaded -= bitsUsed;
                bitsUsed = 0;
            }

            return result1;
        }

        internal void AlignToByte()
        {
            // Skip the remaining bits of the current byte
            if (bitsLoaded != bitsUsed)
                position += (bitsLoaded - bitsUsed);
            // ReadBits loads a byte only when it needs it, so fewer than 8 bits are buffered here
            // and ReadRaw continues at the next stream byte.
            bitsLoaded = bitsUsed = 0;
            bitBuffer = 0;
        }

        /// <summary>
        /// Bypasses the bit buffer, so it must follow AlignToByte. Returns the bytes read, which a
        /// short read makes fewer than len.
        /// </summary>
        internal int ReadRaw(byte[] block, int off, int len)
        {
            int bytes_read = stream.Read(block, off, len);
            // Bytes are converted to bits by shifting left by 3.
            position += bytes_read << 3;
            return bytes_read;
        }
    }

    /// <summary>
    /// Circular history: writePosition is the next slot to overwrite, and totalWritten counts every
    /// byte ever written.
    /// </summary>
    private sealed class OutputWindow
    {
        private byte[] data;
        private int writePosition;

        internal int size;
        internal long totalWritten;

        internal OutputWindow(int windowSz)
        {
            size = windowSz;
            data = new byte[windowSz];
        }

        internal void WriteByte(byte b)
        {
            data[writePosition++] = b;
            if (writePosition >= size)
                writePosition = 0;

            totalWritten++;
        }

        internal void Write(byte[] buf, int off, int len)
        {
            totalWritten += len;

            // Only the last bytes fit into the window
            if (len >= size)
            {
                // Only the last size bytes are kept; writePosition 0 makes index 0 the oldest
                // byte.
                System.Array.Copy(buf, off + len - size, data, 0, size);
                writePosition = 0;
                return;
            }

            // If the copy goes over the end of the window, it wraps around to the start
            if (writePosition + len > size)
            {
                // Example: size 10, writePosition 8, len 5: 2 bytes go to slots 8-9, 3 to slots
                // 0-2, and writePosition becomes 3.
                int szCpy = size - writePosition;
                int rest = writePosition + len - size;
                System.Array.Copy(buf, off, data, writePosition, szCpy);
                System.Array.Copy(buf, off + szCpy, data, 0, rest);
                writePosition = rest;
                return;
            }

            // Or the data will fit in our window...
            System.Array.Copy(buf, off, data, writePosition, len);
            writePosition += len;

            // Reset if we have reached the expected size
            if (writePosition == size)
                writePosition = 0;
        }

        /* Returns the bytes that lie the given distance back in the window */
        internal byte[] GetLastBytes(int dist, int len)
        {
            byte[] buf = new byte[len];
            if (writePosition >= dist)
            {
                System.Array.Copy(data, writePosition - dist, buf, 0, len);
                return buf;
            }

            // The requested bytes start before the wrap-around point of the window
            int sbytes = dist - writePosition;
            if (sbytes < len)
            {
                System.Array.Copy(data, size - sbytes, buf, 0, sbytes);
                System.Array.Copy(data, 0, buf, sbytes, len - sbytes);
            }
            else
                System.Array.Copy(data, size - sbytes, buf, 0, len);

            return buf;
        }
    }
}

/*
 * Bounds checks throwing Bouncy Castle length exceptions for input and output buffers.
 */
using Org.BouncyCastle.Crypto;
internal sealed class LengthValidator
{
    internal static void CheckDataLength(byte[] buffer, int offset, int length, string message)
    {
        // Same as offset + length > buffer.Length; buffer 16, offset 10, length 8 throws.
        if (offset > buffer.Length - length)
        {
            throw new DataLengthException(message);
        }
    }

    internal static void CheckOutputLength(byte[] buffer, int offset, int length, string message)
    {
        if (offset > buffer.Length - length)
        {
            throw new OutputLengthException(message);
        }
    }
}

/// <summary>
/// Converts text to bytes with the ASCII encoding.
/// </summary>
internal abstract class AsciiUtilities
{
    public static byte[] GetAsciiBytes(string text)
    {
        return System.Text.Encoding.ASCII.GetBytes(text);
    }
}

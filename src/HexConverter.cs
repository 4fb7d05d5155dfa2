/*
 * Builds lowercase hex with the last byte first, because each pair is inserted at the front:
 * {0x12, 0xAB} gives "ab12".
 */
using System.Linq;
using System.Text;

internal static class HexConverter
{
    public static string ToHexString(byte[] array)
    {
        return array.Aggregate(new StringBuilder(), (sb, v) => sb.Insert(0, string.Format("{0:x2}", v))).ToString();
    }
}

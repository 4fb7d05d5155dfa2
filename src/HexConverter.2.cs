/*
 * Turns bytes into lowercase hex with the byte order reversed.
 */
using System.Linq;
using System.Text;

internal static class HexConverter
{	public static string ToHexString(byte[] input)
	{
		var array = input;

		var result = new StringBuilder();

		// Inserting at 0 reverses order, so {0x01, 0xAB} gives "ab01".
		return array.Aggregate(result, (current, v) => 
			current.Insert(0, $"{v:x2}")).ToString();
	}
}

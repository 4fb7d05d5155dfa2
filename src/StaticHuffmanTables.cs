/*
 * Builds the static tables for DEFLATE-style Huffman decoding: the fixed literal/length and
 * distance codes, the base values and extra-bit counts for lengths and distances, and the order of
 * code-length codes. GenerateCodes and AssignCodes turn a list of bit lengths into canonical
 * codes, stored in acf with the length in acg. BuildTrees and BuildTree then turn those codes into
 * a binary tree. The static constructor fills every table before FixedTrees is built from the
 * fixed codes.
 */
using System;

internal sealed class StaticHuffmanTables
{
	/// <summary>
	/// Pairs a code with its symbol index, so the index survives after unused symbols are filtered
	/// out.
	/// </summary>
	private struct SymbolNode
	{
		internal CodeEntry Entry;
		internal ushort Symbol;
	}

	internal static CodeEntry[] FixedLiteralCodes;
	internal static CodeEntry[] FixedDistanceCodes;
	internal static NodePair FixedTrees;
	internal static readonly int[] CodeLengthOrder;
	internal static readonly int[] LengthBase;
	internal static readonly int[] LengthExtraBits;
	internal static readonly int[] DistanceBase;
	internal static readonly int[] DistanceExtraBits;

	static StaticHuffmanTables()
	{
		CodeLengthOrder = new int[19]
		{
			16, 17, 18, 0, 8, 7, 9, 6, 10, 5,
			11, 4, 12, 3, 13, 2, 14, 1, 15
		};
		FixedLiteralCodes = new CodeEntry[288];
		FixedDistanceCodes = new CodeEntry[32];
		LengthBase = new int[29]
		{
			3, 4, 5, 6, 7, 8, 9, 10, 11, 13,
			15, 17, 19, 23, 27, 31, 35, 43, 51, 59,
			67, 83, 99, 115, 131, 163, 195, 227, 258
		};

		LengthExtraBits = new int[29];
		// Indices 0-7 and 28 stay 0; 8-11 get 1, 12-15 get 2, and so on up to 24-27, which get 5.
		int extraBits = 0;
		for (int i = 8; i < 28; i++)
		{
			if (i % 4 == 0)
			{
				extraBits++;
			}
			LengthExtraBits[i] = extraBits;
		}

		DistanceBase = new int[30]
		{
			1, 2, 3, 4, 5, 7, 9, 13, 17, 25,
			33, 49, 65, 97, 129, 193, 257, 385, 513, 769,
			1025, 1537, 2049, 3073, 4097, 6145, 8193, 12289, 16385, 24577
		};

		DistanceExtraBits = new int[30];
		extraBits = 0;
		// Pairs of indices share a count: 4-5 get 1, and 28-29 get 13.
		for (int i = 4; i < 30; i++)
		{
			if (i % 2 == 0)
			{
				extraBits++;
			}
			DistanceExtraBits[i] = extraBits;
		}

		// Symbol 0 gets code 48 in 8 bits, and 144 gets 400 in 9 bits, so each range continues the
		// canonical order.
		for (int i = 0; i <= 143; i++)
		{
			FixedLiteralCodes[i].acf = 48 + i;
			FixedLiteralCodes[i].acg = 8;
		}
		for (int i = 144; i <= 255; i++)
		{
			FixedLiteralCodes[i].acf = 400 + i - 144;
			FixedLiteralCodes[i].acg = 9;
		}
		for (int i = 256; i <= 279; i++)
		{
			FixedLiteralCodes[i].acf = i - 256;
			FixedLiteralCodes[i].acg = 7;
		}
		for (int i = 280; i <= 287; i++)
		{
			FixedLiteralCodes[i].acf = 192 + i - 280;
			FixedLiteralCodes[i].acg = 8;
		}
		for (int i = 0; i <= 31; i++)
		{
			FixedDistanceCodes[i].acf = i;
			FixedDistanceCodes[i].acg = 5;
		}

		FixedTrees = BuildTrees(FixedLiteralCodes, FixedDistanceCodes);
	}

	internal static CodeEntry[] GenerateCodes(int[] lengths)
	{
		CodeEntry[] codes = new CodeEntry[lengths.Length];
		for (int i = 0; i < lengths.Length; i++)
		{
			codes[i].acg = lengths[i];
		}
		AssignCodes(codes);
		return codes;
	}

	internal static void AssignCodes(CodeEntry[] codes)
	{
		// Throws on an empty array.
		int maxLength = codes[0].acg;
		for (int i = 1; i < codes.Length; i++)
		{
			if (maxLength < codes[i].acg)
			{
				maxLength = codes[i].acg;
			}
		}

		int[] lengthCounts = new int[maxLength + 1];
		for (int i = 0; i < codes.Length; i++)
		{
			lengthCounts[codes[i].acg]++;
		}

		int[] nextCode = new int[maxLength + 1];
		int code = 0;
		// Unused symbols have length 0 and must not push the first real code upward.
		lengthCounts[0] = 0;
		for (int bits = 1; bits <= maxLength; bits++)
		{
			// For lengths {2,1,3,3}: nextCode[1]=0, nextCode[2]=(0+1)<<1=2,
			// nextCode[3]=(2+1)<<1=6, giving codes 2, 0, 6 and 7.
			code = (code + lengthCounts[bits - 1]) << 1;
			nextCode[bits] = code;
		}

		for (int i = 0; i < codes.Length; i++)
		{
			int length = codes[i].acg;
			if (length != 0)
			{
				codes[i].acf = nextCode[length];
				nextCode[length]++;
			}
		}
	}

	internal static NodePair BuildTrees(CodeEntry[] literalCodes, CodeEntry[] distanceCodes)
	{
		return new NodePair
		{
			First = BuildTree(literalCodes),
			Second = BuildTree(distanceCodes)
		};
	}

	/// <summary>
	/// Symbols of length 0 are left out, so they get no leaf.
	/// </summary>
	internal static CacheNode BuildTree(CodeEntry[] codes)
	{
		SymbolNode[] symbols = new SymbolNode[codes.Length];
		int count = 0;
		for (int i = 0; i < codes.Length; i++)
		{
			if (codes[i].acg > 0)
			{
				SymbolNode node = default(SymbolNode);
				node.Entry = codes[i];
				node.Symbol = (ushort)i;
				symbols[count++] = node;
			}
		}
		return BuildNode(symbols, count, 0, 0);
	}

	/// <summary>
	/// Next holds the 0 branch and Previous the 1 branch. IsDirty marks a leaf, whose symbol is in
	/// Version.
	/// </summary>
	private static CacheNode BuildNode(SymbolNode[] symbols, int count, int prefix, int depth)
	{
		SymbolNode[] zeroBranch = new SymbolNode[count];
		int zeroCount = 0;
		int oneCount = 0;
		SymbolNode[] oneBranch = new SymbolNode[count];
		CacheNode node = new CacheNode();
		node.IsDirty = false;

		for (int i = 0; i < count; i++)
		{
			SymbolNode symbol = symbols[i];
			// A symbol whose code is fully matched ends the recursion, and any other symbols in
			// this group are dropped.
			if (symbol.Entry.acg == depth && symbol.Entry.acf == prefix)
			{
				node.IsDirty = true;
				node.Version = symbol.Symbol;
			}
			else if (((symbol.Entry.acf >> (symbol.Entry.acg - depth - 1)) & 1) != 0)
			{
				oneBranch[oneCount++] = symbol;
			}
			else
			{
				zeroBranch[zeroCount++] = symbol;
			}
		}

		if (node.IsDirty)
		{
			return node;
		}
		if (zeroCount > 0)
		{
			node.Next = BuildNode(zeroBranch, zeroCount, prefix << 1, depth + 1);
		}
		if (oneCount > 0)
		{
			node.Previous = BuildNode(oneBranch, oneCount, (prefix << 1) | 1, depth + 1);
		}
		return node;
	}

	/// <summary>
	/// Length symbols 257-285 map to indices 0-28; for example, 266 gives base 13 with 1 extra bit.
	/// </summary>
	internal static void GetLengthInfo(int symbol, out int baseLength, out int extraBits)
	{
		baseLength = LengthBase[symbol - 257];
		extraBits = LengthExtraBits[symbol - 257];
	}
}

/// <summary>
/// Builds the fixed DEFLATE Huffman codes, the length and distance base and extra-bit tables, and
/// decoding trees from code lengths. BuildCodes passes lengths to AssignCodes, which puts canonical
/// code bits in each entry's acg and the bit length in ach. BuildTree then splits symbols into a
/// binary tree, reading each code from its most significant bit, with symbol numbers in the leaves.
/// The static constructor fills all tables before it builds FixedTrees.
/// </summary>
internal sealed class DeflateTables
{
	internal static HuffmanCode[] FixedLiteralCodes;

	internal static HuffmanCode[] FixedDistanceCodes;

	internal static NodePair FixedTrees;

	internal static readonly int[] CodeLengthOrder;

	internal static readonly int[] LengthBase;

	internal static readonly int[] LengthExtraBits;

	internal static readonly int[] DistanceBase;

	internal static readonly int[] DistanceExtraBits;

	static DeflateTables()
	{
		CodeLengthOrder = new int[19]
		{
			16, 17, 18, 0, 8, 7, 9, 6, 10, 5,
			11, 4, 12, 3, 13, 2, 14, 1, 15
		};
		LengthBase = new int[29]
		{
			3, 4, 5, 6, 7, 8, 9, 10, 11, 13,
			15, 17, 19, 23, 27, 31, 35, 43, 51, 59,
			67, 83, 99, 115, 131, 163, 195, 227, 258
		};
		LengthExtraBits = new int[29];
		int lengthExtra = 0;
		// Entries 0–7 and 28 keep zero extra bits; the count rises at each multiple of four, so
		// 8–11 get 1 and 24–27 get 5.
		for (int i = 8; i < 28; i++)
		{
			if (i % 4 == 0)
			{
				lengthExtra++;
			}
			LengthExtraBits[i] = lengthExtra;
		}
		FixedLiteralCodes = new HuffmanCode[288];
		FixedDistanceCodes = new HuffmanCode[32];
		DistanceBase = new int[30]
		{
			1, 2, 3, 4, 5, 7, 9, 13, 17, 25,
			33, 49, 65, 97, 129, 193, 257, 385, 513, 769,
			1025, 1537, 2049, 3073, 4097, 6145, 8193, 12289, 16385, 24577
		};
		DistanceExtraBits = new int[30];
		int distanceExtra = 0;
		// Entries 0–3 keep zero; the count rises at every even index, so 4–5 get 1 and 28–29 get
		// 13.
		for (int i = 4; i < 30; i++)
		{
			if (i % 2 == 0)
			{
				distanceExtra++;
			}
			DistanceExtraBits[i] = distanceExtra;
		}
		for (int i = 0; i <= 143; i++)
		{
			FixedLiteralCodes[i].acg = 48 + i;
			FixedLiteralCodes[i].ach = 8;
		}
		for (int i = 144; i <= 255; i++)
		{
			FixedLiteralCodes[i].acg = 400 + i - 144;
			FixedLiteralCodes[i].ach = 9;
		}
		for (int i = 256; i <= 279; i++)
		{
			FixedLiteralCodes[i].acg = i - 256;
			FixedLiteralCodes[i].ach = 7;
		}
		for (int i = 280; i <= 287; i++)
		{
			FixedLiteralCodes[i].acg = 192 + i - 280;
			FixedLiteralCodes[i].ach = 8;
		}
		for (int i = 0; i <= 31; i++)
		{
			FixedDistanceCodes[i].acg = i;
			FixedDistanceCodes[i].ach = 5;
		}
		// This must follow the loops above, because the trees are built from the acg and ach
		// values they set.
		FixedTrees = CreateTrees(FixedLiteralCodes, FixedDistanceCodes);
	}

	internal static HuffmanCode[] BuildCodes(int[] lengths)
	{
		HuffmanCode[] codes = new HuffmanCode[lengths.Length];
		for (int i = 0; i < lengths.Length; i++)
		{
			codes[i].ach = lengths[i];
		}
		AssignCodes(codes);
		return codes;
	}

	internal static void AssignCodes(HuffmanCode[] codes)
	{
		int maxLength = codes[0].ach;
		for (int i = 1; i < codes.Length; i++)
		{
			if (maxLength < codes[i].ach)
			{
				maxLength = codes[i].ach;
			}
		}
		int[] lengthCounts = new int[maxLength + 1];
		for (int i = 0; i < codes.Length; i++)
		{
			lengthCounts[codes[i].ach]++;
		}
		int[] nextCodes = new int[maxLength + 1];
		int code = 0;
		// Zero-length entries mark unused symbols, and clearing their count keeps them from
		// shifting the first code of every length.
		lengthCounts[0] = 0;
		for (int bits = 1; bits <= maxLength; bits++)
		{
			// Shift binds looser than addition, so this is (code + count) << 1. With lengths 2, 1,
			// 3, 3 the first codes for lengths 1, 2 and 3 are 0, 2 and 6, so the symbols get 10,
			// 0, 110 and 111.
			code = code + lengthCounts[bits - 1] << 1;
			nextCodes[bits] = code;
		}
		for (int i = 0; i < codes.Length; i++)
		{
			int length = codes[i].ach;
			if (length != 0)
			{
				// Symbols of equal length get consecutive codes in symbol order.
				codes[i].acg = nextCodes[length];
				nextCodes[length]++;
			}
		}
	}

	internal static NodePair CreateTrees(HuffmanCode[] literalCodes, HuffmanCode[] distanceCodes)
	{
		NodePair pair = new NodePair();
		pair.First = BuildTree(literalCodes);
		pair.Second = BuildTree(distanceCodes);
		return pair;
	}

	internal static TreeNode BuildTree(HuffmanCode[] codes)
	{
		int count = 0;
		SymbolEntry[] entries = new SymbolEntry[codes.Length];
		for (int i = 0; i < codes.Length; i++)
		{
			// Zero-length symbols get no leaf; Symbol keeps the original array index.
			if (codes[i].ach > 0)
			{
				SymbolEntry entry = default(SymbolEntry);
				entry.Code = codes[i];
				entry.Symbol = (ushort)i;
				entries[count++] = entry;
			}
		}
		return BuildSubtree(entries, count, 0, 0);
	}

	private static TreeNode BuildSubtree(SymbolEntry[] entries, int count, int prefix, int depth)
	{
		SymbolEntry[] left = new SymbolEntry[count];
		int leftCount = 0;
		int rightCount = 0;
		TreeNode node = new TreeNode();
		node.IsActive = false;
		SymbolEntry[] right = new SymbolEntry[count];
		for (int i = 0; i < count; i++)
		{
			SymbolEntry entry = entries[i];
			// A leaf is an entry whose whole code has been consumed and equals the path prefix;
			// the node returns at once with no children.
			if (entry.Code.ach == depth && entry.Code.acg == prefix)
			{
				node.IsActive = true;
				node.Priority = entry.Symbol;
			}
			else if (((entry.Code.acg >> (entry.Code.ach - depth - 1)) & 1) != 0)
			{
				// The bit tested is the code's bit at this depth, counted from its most
				// significant end; a 1 sends the entry right.
				right[rightCount++] = entry;
			}
			else
			{
				left[leftCount++] = entry;
			}
		}
		if (node.IsActive)
		{
			return node;
		}
		// A side with no entries keeps a null child.
		if (leftCount > 0)
		{
			node.Left = BuildSubtree(left, leftCount, prefix << 1, depth + 1);
		}
		if (rightCount > 0)
		{
			node.Right = BuildSubtree(right, rightCount, (prefix << 1) | 1, depth + 1);
		}
		return node;
	}

	internal static void GetLengthInfo(int code, out int baseLength, out int extraBits)
	{
		// Length symbols start at 257, so symbol 265 maps to index 8, giving base 11 with 1 extra
		// bit for lengths 11–12.
		baseLength = LengthBase[code - 257];
		extraBits = LengthExtraBits[code - 257];
	}

	private struct SymbolEntry
	{
		internal HuffmanCode Code;

		internal ushort Symbol;
	}
}

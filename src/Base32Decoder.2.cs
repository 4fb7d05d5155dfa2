/*
 * Decodes an uppercase Base32 string (A–Z, 2–7) into bytes. CharToValue maps each character to 5
 * bits, and Decode packs those bits into bytes, most significant first, dropping a trailing
 * partial byte.
 */
using System;
using System.Collections.Generic;

internal sealed class Base32Decoder
{
	public byte[] Decode(string licenseKey)
	{
		if (licenseKey == (string) null)
			throw new ArgumentNullException("pHumanReadableLicenseKey");
		else
		{
			List<byte> result = new List<byte>();
			byte current = 0;
			// bitsRemaining counts the free low bits in current; 8 means the byte is still empty.
			byte bitsRemaining = 8;
			for (int index = 0; index < licenseKey.Length; index += 1)
			{
				int value = CharToValue(licenseKey[index]);
				int mask;
				// Example: after the first character, 3 bits are free. The next value's top 3 bits
				// complete the byte and its low 2 bits start a new byte, leaving 6 free.
				if (bitsRemaining <= (byte) 5)
				{
					mask = value >> (5 - bitsRemaining);
					current = (byte) (current | mask);
					result.Add(current);
					current = (byte) (value << (3 + bitsRemaining));
					bitsRemaining += (byte) 3;
				}
				else
				{
					mask = value << (bitsRemaining - 5);
					current = (byte) (current | mask);
					bitsRemaining -= (byte) 5;
				}
			}
			return result.ToArray();
		}
	}

	static private int CharToValue(char letter)
	{
		if (letter >= 'A' && letter <= 'Z')
		{
			return letter - 'A';
		}
		else
		{
			if (letter >= '2' && letter <= '7')
			{
				// '2' (50) maps to 26 and '7' (55) maps to 31.
				return letter - 24;
			}
			else
			{
				throw new ArgumentException("Character is not a Base32 character.", "pLetter");
			}
		}
	}
}

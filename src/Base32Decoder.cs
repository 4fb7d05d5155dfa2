/*
 * Turns an uppercase Base32 string into bytes, packing each character's 5-bit value most
 * significant bit first; bits left over that do not fill a whole byte are dropped, so empty input
 * gives an empty array.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class Base32Decoder
{
    public byte[] DecodeKey(string pHumanReadableLicenseKey)
    {
        if (pHumanReadableLicenseKey == null)
        {
            throw new ArgumentNullException(
                nameof(pHumanReadableLicenseKey));
        }

        var bytes = new List<Byte>();
        var currentByte = (byte)0;
        // Counts the bits still free in currentByte, so 8 means empty.
        byte currentByteBitCounter = 8;

        foreach (var character in pHumanReadableLicenseKey)
        {
            var currentCharacter = ConvertFromBase32Character(character);

            if (currentByteBitCounter > (5))
            {
                var mask = currentCharacter << (currentByteBitCounter - 5);
                currentByte |= (byte) mask;
                currentByteBitCounter -= 5;
            }
            else
            {
                // With 5 or fewer free bits the value spans two bytes, e.g. with 3 free its top 3
                // bits finish this byte and its low 2 start the next.
                var mask = currentCharacter >> (5 - currentByteBitCounter);
                currentByte |= (byte) mask;

                bytes.Add(currentByte);
                currentByte = (byte)(currentCharacter << (3 + currentByteBitCounter));
                currentByteBitCounter += 3;
            }
        } // foreach

        return bytes.ToArray();
    }

    static int ConvertFromBase32Character(char pLetter)
    {
        if (pLetter >= 'A' && pLetter <= 'Z')
            return pLetter - 'A';

        // '2' through '7' map to 26 through 31.
        if (pLetter >= '2' && pLetter <= '7')
            return pLetter - (24);

        throw new ArgumentException(
            "Character is not a Base32 character.",
            nameof(pLetter));
    }
}

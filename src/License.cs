/*
 * Decodes license fields from a raw byte array kept alongside the key text and a portable flag.
 * Every property re-reads fixed offsets on each access.
 */
using System;
using System.Linq;

internal sealed class License : ILicenseSummary
{
	private readonly byte[] licenseData;

	private readonly bool isPortable;

	private readonly string licenseKey;

	public bool IsPortable
	{
		get { return isPortable; }
	}

	public string LicenseKey
	{
		get { return licenseKey; }
	}

	/// <summary>
	/// The first five characters of the key, enough for a user to recognise it.
	/// </summary>
	public string ShortLicenseKey
	{
		get { return new string(licenseKey.Take(5).ToArray()); }
	}

	public int CustomerID
	{
		get
		{
			int licenseInfo = 0;

			// Only bits 0 to 19 are summed, counting from bit 0 of byte 0 upward. Bytes 0x01,
			// 0x02, 0x03 give 1 + 512 + 65536 + 131072 = 197121.
			var customerIDBits = new System.Collections.BitArray(licenseData.Take(5).ToArray());

			int i = 0;
			while (i < 20)
			{
				if (customerIDBits.Get(i))
				{
					licenseInfo += 1 << i;
				}

				i++;
			}

			return licenseInfo;
		}
	}

	public int FeatureFlags
	{
		get { return BitConverter.ToUInt16(licenseData.Skip(5).Take(2).ToArray(), 0); }
	}

	public int InstanceCount
	{
		// Single throws if the data has fewer than eight bytes.
		get { return licenseData.Skip(7).Take(1).Single(); }
	}

	public int NumericalValue
	{
		get { return BitConverter.ToUInt16(licenseData.Skip(8).Take(2).ToArray(), 0); }
	}

	public License(byte[] pLicenseData, string pLicenseKey, bool pIsPortable)
	{
		licenseData = pLicenseData;
		isPortable = pIsPortable;
		licenseKey = pLicenseKey;
	}
}

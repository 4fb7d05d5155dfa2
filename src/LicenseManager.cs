using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Linq;

#pragma warning disable CS1591

// Manages the license of a product
[ComVisible(true)]
internal sealed class LicenseManager : LicenseBase
{
	private IBlacklist Blacklist { get; set; }

	private byte[] Signature { get; set; }

	private byte[] PublicKey { get; set; }

	private string ProductName { get; set; }

	private decimal Version { get; set; }

	private int Seed { get; set; }

	// Raised before a license key is stored; handlers may cancel it
	public event EventHandler<CancellableEventArgs> Rejected;

	// Raised after a license key has been stored
	public event EventHandler<ResultEventArgs> Accepted;

	// Returns true if a license key is stored
	public bool IsStored => new LicenseStorage(ProductName, Version).sp();

	/// <summary>
	/// Initializes itself from the given serialized string
	/// </summary>
	/// <param name="s"></param>
	public void LoadLicense(string s)
	{
		var document = XDocument.Parse(s);

		var productname = document.Root.Element("productname");
		var productName = productname?.Value ?? string.Empty;

		var version = document.Root.Element("version");
		var versionText = version?.Value ?? string.Empty;

		var publickey = document.Root.Element("publickey");
		var publicKey = publickey?.Value ?? string.Empty;

		var signature = document.Root.Element("signature");
		var signatureText = signature?.Value ?? string.Empty;

		var seed = document.Root.Element("seed");
		var seedText = seed?.Value ?? string.Empty;

		var blacklist = document.Root.Element("blacklist");
		// Blacklist entries go through the same normalization as keys, so lookups compare like
		// with like.
		var entries = (blacklist == null) ? null : from element in blacklist.Elements("entry") select NormalizeKey(element.Value);

		Signature = Convert.FromBase64String(signatureText);
		PublicKey = Convert.FromBase64String(publicKey);
		ProductName = productName;
		// Invariant culture makes "1.5" parse the same under any locale.
		Version = decimal.Parse(versionText, CultureInfo.InvariantCulture);
		Seed = int.Parse(seedText, CultureInfo.InvariantCulture);
		Blacklist = new Blacklist(entries);
	}

	// Tests whether the license key is valid
	public bool IsKeyValid(string s)
	{
		var licenseKey = NormalizeKey(s);

		if (Blacklist.qt(licenseKey) == false)
		{
			var payload = DecodeKey(licenseKey);

			return VerifyPayload(payload);
		}

		return false;
	}

	byte[] DecodeKey(string licenseKey)
	{
		var parser = new LicenseKeyParser(Seed);

		return parser.ParseKey(licenseKey);
	}

	// Verifies the payload matches the components
	bool VerifyPayload(byte[] data)
	{
		// Takes the 16 payload bytes at offsets 10–25, appends the stored signature, and verifies
		// them against the UTF-16 bytes of the product name.
		var data2 = (from element in data.Skip(10).Take(16).Concat(Signature) select element).ToArray();

		var verifier = new SignatureVerifier(PublicKey);

		return verifier.Verify(Encoding.Unicode.GetBytes(ProductName), data2);
	}

	/// <summary>
	/// Maps typed keys to one form: uppercase, dashes dropped, and 0→O, 1→I, 8→B, so "ab-18"
	/// becomes "ABIB". Trim runs last, so an all-space key becomes empty.
	/// </summary>
	static string NormalizeKey(string s)
	{
		return s != null ? s.ToUpperInvariant().Replace("-", string.Empty).Replace("0", "O").Replace("1", "I").Replace("8", "B").Trim() : string.Empty;
	}

	// Activates and stores the license key
	// 0 - license is good
	// 1 - license key is missing or bad
	// 2 - license key is blacklisted
	// 4 - license key was rejected by a handler
	public int Activate(string s)
	{
		var licenseKey = NormalizeKey(s);

		// Test if no license
		if (string.IsNullOrEmpty(licenseKey))
		{
			// Empty keys fail before the blacklist is consulted.
			return 1;
		}

		// Test if blacklisted
		if (Blacklist.qt(licenseKey))
		{
			return 2;
		}

		byte[] data;

		try
		{
			data = DecodeKey(licenseKey);

			if (VerifySignature(data) == false)
			{
				return 1;
			}
		}
		catch (ArgumentException)
		{
			return 1;
		}

		var license = new License(data, licenseKey, false);
		var args = new CancellableEventArgs(license);

		// Let handlers reject the license
		Rejected?.Invoke(this, args);

		// Stop if cancelled
		if (args.IsCancelled())
		{
			return 4;
		}

		var storage = new LicenseStorage(ProductName, Version);

		try
		{
			storage.sq(licenseKey);
		}
		catch (Exception exception)
		{
			Console.WriteLine(exception);
			// A storage failure is logged and rethrown, so Accepted is not raised.
			throw;
		}

		// Fire good license event
		Accepted?.Invoke(this, new ResultEventArgs(license));

		return 0;
	}

	// Verifies the payload matches the components
	bool VerifySignature(byte[] data)
	{
		var data2 = (from element in data.Skip(10).Take(16).Concat(Signature) select element).ToArray();

		var verifier = new SignatureVerifier(PublicKey);

		return verifier.Verify(Encoding.Unicode.GetBytes(ProductName), data2);
	}

	// Loads the stored or portable license
	// 0 - license is good
	// 1 - license is bad
	// 2 - license key is blacklisted
	public int Load(out License license)
	{
		var storage = new LicenseStorage(ProductName, Version);
		var portable = new PortableLicenseWriter(ProductName, Version);
		int result;

		try
		{
			// A portable license takes precedence over the stored one.
			var licenseKey = portable.sa() ? portable.sf() : storage.sr();
			var data = DecodeKey(licenseKey);

			license = new License(data, licenseKey, portable.sa());

			// The blacklist is checked before the signature, so a blacklisted key returns 2
			// whether or not it verifies.
			if (Blacklist.qt(NormalizeKey(license.LicenseKey)))
			{
				return 2;
			}

			result = VerifyPayload(data) ? 0 : 1;
		}
		catch (Exception)
		{
			// Any failure returns 1 with a null license.
			license = null;
			result = 1;
		}

		return result;
	}

	// Returns true if license is good
	public bool HasValidLicense()
	{
		License license;

		return (Load(out license) == 0);
	}

	// Returns true if the license loads and its key is listed in the blacklist
	public bool CheckLicense()
	{
		License license;

		return ((Load(out license) == 0) && Blacklist.qt(license.LicenseKey));
	}

	// Deletes the stored license
	public void DeleteStored()
	{
		var storage = new LicenseStorage(ProductName, Version);

		try
		{
			storage.ss();
		}
		catch (Exception exception)
		{
			// Delete failures are only logged, never thrown.
			Console.WriteLine(exception);
		}
	}

	// Deploys the license as portable
	public void Deploy(string filename)
	{
		License license;

		if (Load(out license) != 0)
		{
			throw new InvalidOperationException(@"Cannot deploy invalid license as portable.");
		}

		var licenseKey = new LicenseStorage(ProductName, Version).sr();

		// True when the license lacks the Portable flag.
		var notPortable = !license.FeatureFlags.HasFlag(FeatureFlags.Portable);

		new PortableLicenseWriter(ProductName, Version).sg(licenseKey, filename, notPortable);
	}
}

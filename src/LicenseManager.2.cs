/*
 * Loads licensing parameters from an XML document, then checks, activates, loads and exports
 * license keys for one product and version. LoadFromXml must run first, because it fills the
 * signature, public key, product, version, seed and blacklist-based validator that the other
 * members read. Keys are normalised by StripLicenseKey, decoded by a LicenseKeyReader seeded from
 * the XML, and checked by verifying the product name against a slice of the decoded key plus the
 * stored signature. Activate stores a verified key in a MachineContext and raises Validated, which
 * can cancel, then Activated. TryLoad reads a key back, preferring a LicenseFileStore over the
 * machine context.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Linq;

[ComVisible(true)]
internal sealed class LicenseManager : LicenseBase
{
    private byte[] _signature;

    private byte[] _publicKey;

    private string _product;

    private decimal _version;

    private int _seed;

    private KeyValidator _keyValidator { get; set; }

    public event EventHandler<CancellableContextEventArgs> Validated;

    public event EventHandler<ContextEventArgs> Activated;

    /// <summary>
    /// Only checks that a key is stored for this product and version; the stored key is not decoded
    /// or verified here.
    /// </summary>
    public bool IsLicensed
    {
        get
        {
            return new MachineContext(this._product, this._version).IsStored();
        }
    }

    public void LoadFromXml(string licenseData)
    {
        XDocument xDocument = XDocument.Parse(licenseData);
        // Each missing element becomes an empty string; for version and seed the later Parse calls
        // then throw FormatException, while an empty base64 string decodes to an empty array.
        string text = ((xDocument.Root.Element("productname") != null) ? xDocument.Root.Element("productname").Value : null) ?? string.Empty;
        string text2 = ((xDocument.Root.Element("version") != null) ? xDocument.Root.Element("version").Value : null) ?? string.Empty;
        string text3 = ((xDocument.Root.Element("publickey") != null) ? xDocument.Root.Element("publickey").Value : null) ?? string.Empty;
        string text4 = ((xDocument.Root.Element("signature") != null) ? xDocument.Root.Element("signature").Value : null) ?? string.Empty;
        string seedValue = ((xDocument.Root.Element("seed") != null) ? xDocument.Root.Element("seed").Value : null) ?? string.Empty;
        // Blacklist entries are normalised the same way as incoming keys so comparisons line up;
        // without a blacklist element the validator receives null.
        IEnumerable<string> entries = ((xDocument.Root.Element("blacklist") != null) ? xDocument.Root.Element("blacklist").Elements("entry").Select((XElement n) => LicenseManager.StripLicenseKey(n.Value)) : null);
        this._signature = Convert.FromBase64String(text4);
        this._publicKey = Convert.FromBase64String(text3);
        this._product = text;
        this._version = decimal.Parse(text2, NumberFormatInfo.InvariantInfo);
        this._seed = int.Parse(seedValue, NumberFormatInfo.InvariantInfo);
        this._keyValidator = new StringKeyValidator(entries);
    }

    public bool ValidateKey(string licenseKey)
    {
        string text = StripLicenseKey(licenseKey);
        // A key the validator accepts is refused here, and Activate and TryLoad report the same
        // case as code 2.
        if (this._keyValidator.Accepts(text))
        {
            return false;
        }
        byte[] lhs = BuildLicenseKey(text);
        return VerifyLicenseKeyIntegrity(lhs);
    }

    private byte[] BuildLicenseKey(string key)
    {
        return new LicenseKeyReader(this._seed).ReadKey(key);
    }

    private bool VerifyLicenseKeyIntegrity(byte[] licBody)
    {
        // The verifier input is bytes 10 to 25 of the decoded key followed by the signature; a
        // body shorter than 26 bytes contributes fewer bytes, and one of 10 or fewer contributes
        // none.
        byte[] hash = Enumerable.ToArray<byte>(Enumerable.Concat<byte>(Enumerable.Take<byte>(Enumerable.Skip<byte>((IEnumerable<byte>)licBody, 10), 16), (IEnumerable<byte>)this._signature));
        SignatureVerifier verifier = new SignatureVerifier(this._publicKey);
        // The signed message is the product name in UTF-16, so a key only verifies for the product
        // named in the XML.
        return verifier.Verify(Encoding.Unicode.GetBytes(this._product), hash);
    }

    private static string StripLicenseKey(string key)
    {
        return ((key == null) ? null : key.ToUpperInvariant().Replace("-", string.Empty).Replace("0", "O").Replace("1", "I")
            .Trim()) ?? string.Empty;
    }

    /// <summary>
    /// Returns 0 on success, 1 for an empty, undecodable or unverified key, 2 for a key the
    /// validator accepts, and 4 when a Validated handler cancels.
    /// </summary>
    public int Activate(string licenseKey)
    {
        string text = StripLicenseKey(licenseKey);
        if (string.IsNullOrEmpty(text))
        {
            return 1;
        }
        if (this._keyValidator.Accepts(text))
        {
            return 2;
        }
        byte[] array;
        try
        {
            array = BuildLicenseKey(text);
            if (!VerifyLicenseKeyContent(array))
            {
                return 1;
            }
        }
        catch (ArgumentException)
        {
            return 1;
        }
        License license = new License(array, text, false);
        CancellableContextEventArgs arg = new CancellableContextEventArgs(license);
        // Handlers run before anything is stored, so cancelling leaves storage unchanged.
        this.Validated?.Invoke(this, arg);
        if (arg.IsCancelled())
        {
            return 4;
        }
        MachineContext context = new MachineContext(this._product, this._version);
        try
        {
            context.Store(text);
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
            // A storage failure is rethrown after logging, so Activated is not raised.
            throw;
        }
        this.Activated?.Invoke(this, new ContextEventArgs(license));
        return 0;
    }

    private bool VerifyLicenseKeyContent(byte[] licBody)
    {
        byte[] hash = Enumerable.ToArray<byte>(Enumerable.Concat<byte>(Enumerable.Take<byte>(Enumerable.Skip<byte>((IEnumerable<byte>)licBody, 10), 16), (IEnumerable<byte>)this._signature));
        SignatureVerifier verifier = new SignatureVerifier(this._publicKey);
        return verifier.Verify(Encoding.Unicode.GetBytes(this._product), hash);
    }

    /// <summary>
    /// Codes 0, 1 and 2 mean the same as in Activate; license stays set when a check fails, and is
    /// null only when an exception was caught.
    /// </summary>
    public int TryLoad(out License license)
    {
        MachineContext context = new MachineContext(this._product, this._version);
        LicenseFileStore store = new LicenseFileStore(this._product, this._version);
        try
        {
            bool result = store.Exists();
            // A license file takes precedence over the key held in the machine context.
            string text2 = result ? store.Read() : context.Read();
            byte[] data = BuildLicenseKey(text2);
            license = new License(data, text2, store.Exists());
            string text = StripLicenseKey(license.LicenseKey);
            if (this._keyValidator.Accepts(text))
            {
                return 2;
            }
            bool flag = VerifyLicenseKeyIntegrity(data);
            if (!flag)
            {
                return 1;
            }
        }
        catch (Exception)
        {
            license = null;
            return 1;
        }
        return 0;
    }

    public bool CheckLicense()
    {
        License license;
        return TryLoad(out license) == 0;
    }

    public bool IsLicenseValid()
    {
        License license;
        return TryLoad(out license) == 0 && this._keyValidator.Accepts(license.LicenseKey);
    }

    public void ClearStorage()
    {
        MachineContext context = new MachineContext(this._product, this._version);
        try
        {
            context.Delete();
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
        }
    }

    public void DeployPortable(string target)
    {
        License license;
        int result = TryLoad(out license);
        if (result != 0)
        {
            throw new InvalidOperationException("Cannot deploy invalid license as portable.");
        }
        // The key written out comes from the machine context, even when TryLoad loaded it from a
        // license file.
        string key = new MachineContext(this._product, this._version).Read();
        // The file is marked portable only when the license lacks the time-based activation flag.
        bool portable = !((ProductLicenseFeatureFlags)license.FeatureFlags).HasFlag(ProductLicenseFeatureFlags.SupportsTimeBasedActivation);
        new LicenseFileStore(this._product, this._version).Write(key, target, portable);
    }
}

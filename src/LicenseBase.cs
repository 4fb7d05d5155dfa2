#pragma warning disable CS1591
using System;

[global::System.Runtime.InteropServices.Guid("592208af-f3dd-4871-9313-33f2cb43214d")]
[global::System.Runtime.InteropServices.ComVisible(true)]
internal interface LicenseBase
{
    bool IsLicensed
    {
        get;
    }

    /// <summary>
    /// Handlers receive cancellable arguments before work starts. Activated gets plain context
    /// arguments.
    /// </summary>
    event EventHandler<CancellableContextEventArgs> Validated;

    event EventHandler<ContextEventArgs> Activated;

    void LoadFromXml(string licenseData);

    bool ValidateKey(string licenseKey);

    int Activate(string licenseKey);

    void DeployPortable(string target);

    /// <summary>
    /// The int return is separate from the License handed back through the out parameter.
    /// </summary>
    int TryLoad(out License info);

    bool CheckLicense();

    bool IsLicenseValid();

    void ClearStorage();
}

internal interface IHeaderCodec
{
    bool TryDecode(byte[] encryptedData, out Cysaren.Licensing.NetworkCheck.MachineIdentity identity);

    byte[] Encode(Cysaren.Licensing.NetworkCheck.MachineIdentity identity);
}

internal interface KeyValidator
{
    bool Accepts(string key);
}

internal interface IHashComparer
{
    bool Verify(byte[] data, byte[] signature);
}

internal interface KeyDerivationBase
{
    byte[] Derive(byte[] seed);
}

internal interface ILicenseReader
{
    byte[] ReadKey(string licenseKey);
}

internal interface IArrayPermuter
{
    System.Collections.Generic.IList<TValue> Convert<TValue>(System.Collections.Generic.IList<TValue> list);
}

internal interface ILinkedItem
{
    ILinkedItem Clone();

    void Link(ILinkedItem source);
}
#pragma warning restore CS1591

#pragma warning disable CS1591
using System;

/// <summary>
/// COM-visible with a fixed Guid. Changing the Guid or the member order changes the interface COM
/// clients bind to.
/// </summary>
[global::System.Runtime.InteropServices.Guid("592208af-f3dd-4871-9313-33f2cb43214d")]
[global::System.Runtime.InteropServices.ComVisible(true)]
internal interface LicenseBase
{
    bool IsLicensed
    {
        get;
    }

    /// <summary>
    /// Handlers receive cancellable arguments before work starts. Finished gets plain context
    /// arguments.
    /// </summary>
    event EventHandler<CancellableContextEventArgs> Validated;

    event EventHandler<ContextEventArgs> Activated;

    void LoadFromXml(string featureName);

    bool ValidateKey(string featureName);

    int Activate(string featureName);

    void DeployPortable(string featureName);

    int TryLoad(out License info);

    bool CheckLicense();

    bool IsLicenseValid();

    void ClearStorage();
}

internal interface IHeaderCodec
{
    bool TryDecode(byte[] encryptedData, out Cysaren.Licensing.NetworkCheck.MachineIdentity decryptedData);

    byte[] Encode(Cysaren.Licensing.NetworkCheck.MachineIdentity file);
}

internal interface KeyValidator
{
    bool Accepts(string hasSupport);
}

internal interface IHashComparer
{
    bool Verify(byte[] headerByteMatch, byte[] length);
}

internal interface KeyDerivationBase
{
    byte[] Derive(byte[] bytesToSend);
}

internal interface ILicenseReader
{
    byte[] ReadKey(string hostUrl);
}

internal interface IArrayPermuter
{
    System.Collections.Generic.IList<TValue> Convert<TValue>(System.Collections.Generic.IList<TValue> shuffleOrder);
}

internal interface ILinkedItem
{
    ILinkedItem Clone();

    void Link(ILinkedItem source);
}
#pragma warning restore CS1591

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
    bool IsComplete
    {
        get;
    }

    /// <summary>
    /// Handlers receive cancellable arguments before work starts. Finished gets plain context
    /// arguments.
    /// </summary>
    event EventHandler<CancellableContextEventArgs> Started;

    event EventHandler<ContextEventArgs> Finished;

    void Open(string featureName);

    bool Exists(string featureName);

    int IndexOf(string featureName);

    void Remove(string featureName);

    int Read(out License info);

    bool MoveNext();

    bool IsEmpty();

    void Close();
}

internal interface IHeaderCodec
{
    bool TryDecode(byte[] encryptedData, out au decryptedData);

    byte[] Encode(au file);
}

internal interface KeyValidator
{
    bool Accepts(string hasSupport);
}

internal interface IHashComparer
{
    bool AreEqual(byte[] headerByteMatch, byte[] length);
}

internal interface KeyDerivationBase
{
    byte[] Transform(byte[] bytesToSend);
}

internal interface ILicenseReader
{
    byte[] Load(string hostUrl);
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

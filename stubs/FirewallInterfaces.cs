// Stand-in declarations for types of the Windows Firewall's helper library, which these machines
// lack: the COM objects that _Decompiled.cs's interfaces pass around, and the address type that
// IpSubnet is one of.
internal interface IComObjectHandle
{
}

internal interface IComSubObject
{
}

internal interface IAddress
{
}

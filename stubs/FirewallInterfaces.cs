// Stand-in declarations for types of the Windows Firewall's helper library, which these machines
// lack: the COM objects that the interfaces in src/Cysaren/Licensing/Interfaces.cs pass around,
// and the address type that IpSubnet is one of.
internal interface IComObjectHandle
{
}

internal interface IComSubObject
{
}

internal interface IAddress
{
}

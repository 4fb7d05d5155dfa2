/*
 * Declares the contracts and native layouts that the licensing code shares. The COM-imported
 * interfaces (`IVariantCollection`, `IComLicenseEntry`, `IComItemList`) are called through
 * runtime-supplied stubs. The COM-visible interfaces expose license management, license events and
 * network checks to unmanaged callers. The trust structs and the `wintrust.dll` import carry data
 * to native signature verification. A few managed interfaces (`ISignerInfo`, `ILicenseManager`,
 * `ILicenseSummary`) mirror those COM shapes for .NET callers, with small differences in return
 * types.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Windows.Forms;
using Cysaren.Licensing;
using Cysaren.Licensing.Com;

/// <summary>
/// Imported COM interface with no managed body. Calls go through the runtime to the COM object, and
/// each `DispId` fixes the member's identity for late-bound callers, so changing one breaks those
/// clients.
/// </summary>
[ComImport]
[Guid("9C4C6277-5027-441E-AFAE-CA1F542DA009")]
internal interface IVariantCollection : IEnumerable
{
	[DispId(1)]
	int Count
	{
		// `InternalCall` leaves the accessor bodiless so the runtime can supply the COM call.
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1)]
		get;
	}

	/// <summary>
	/// `UnmanagedType.Interface` passes a raw COM interface pointer, and `BStr` marshals strings as
	/// COM `BSTR`s.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(2)]
	void AddItem([In][MarshalAs(UnmanagedType.Interface)] IComObjectHandle p0);

	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(3)]
	void RemoveByName([In][MarshalAs(UnmanagedType.BStr)] string p0);

	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(4)]
	[return: MarshalAs(UnmanagedType.Interface)]
	IComObjectHandle FindItem([In][MarshalAs(UnmanagedType.BStr)] string p0);

	/// <summary>
	/// `DispId` -4 is the standard COM new-enumerator slot that `For Each` style clients ask for.
	/// Together with the `IEnumerable` base it lets the collection be enumerated.
	/// </summary>
	[DispId(-4)]
	System.Runtime.InteropServices.ComTypes.IEnumVARIANT GetVariantEnumerator();
}
/// <summary>
/// Name, Id and IsEnabled are read-only here, while Priority, Status, Description and IsActive can
/// also be written back to the COM object.
/// </summary>
[ComImport]
[Guid("79FD57C8-908E-4A36-9888-D5B3F0A444CF")]
internal interface IComLicenseEntry
{
	[DispId(1)]
	string Name
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1)]
		[return: MarshalAs(UnmanagedType.BStr)]
		get;
	}

	[DispId(2)]
	int Id
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(2)]
		get;
	}

	[DispId(3)]
	bool IsEnabled
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(3)]
		get;
	}

	[DispId(4)]
	int Priority
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(4)]
		get;
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(4)]
		[param: In]
		set;
	}

	[DispId(5)]
	int Status
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(5)]
		get;
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(5)]
		[param: In]
		set;
	}

	[DispId(6)]
	string Description
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(6)]
		[return: MarshalAs(UnmanagedType.BStr)]
		get;
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(6)]
		[param: In]
		[param: MarshalAs(UnmanagedType.BStr)]
		set;
	}

	[DispId(7)]
	bool IsActive
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(7)]
		get;
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(7)]
		[param: In]
		set;
	}

	[DispId(8)]
	IComSubObject Owner
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(8)]
		[return: MarshalAs(UnmanagedType.Interface)]
		get;
	}
}
/// <summary>
/// Exposes a length plus indexed access through `ItemAt`, alongside the standard enumerator slot.
/// </summary>
[ComImport]
[Guid("79649BB4-903E-421B-94C9-79848E79F6EE")]
internal interface IComItemList : IEnumerable
{
	[DispId(1)]
	int Length
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1)]
		get;
	}

	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(2)]
	[return: MarshalAs(UnmanagedType.Interface)]
	IComLicenseEntry ItemAt([In] int p0);

	[DispId(-4)]
	System.Runtime.InteropServices.ComTypes.IEnumVARIANT GetVariantEnumerator();
}
/// <summary>
/// `GetCounterSignatures` returns the same interface type, so countersignatures can nest to any
/// depth and a walker must recurse.
/// </summary>
internal interface ISignerInfo
{
	Oid SignatureAlgorithm
	{
		get;
	}

	Oid DigestAlgorithm
	{
		get;
	}

	IReadOnlyList<CryptographicAttributeObject> SignedAttributes
	{
		get;
	}

	IReadOnlyList<CryptographicAttributeObject> UnsignedAttributes
	{
		get;
	}

	X509Certificate2 Certificate
	{
		get;
	}

	IReadOnlyList<ISignerInfo> GetCounterSignatures();

	int Version
	{
		get;
	}

	X509Certificate2Collection CertificateChain
	{
		get;
	}

	HashAlgorithmName HashAlgorithm
	{
		get;
	}

	byte[] Signature
	{
		get;
	}

	byte[] EncodedData
	{
		get;
	}
}
/// <summary>
/// Flags-and-handle pair reused inside several of the trust structs below.
/// </summary>
internal struct TrustHandleInfo
{
	public uint Flags;

	public IntPtr Handle;
}
internal struct TrustFileInfo
{
	public string FilePath;

	public TrustHandleInfo HandleInfo;
}
/// <summary>
/// Structs use sequential layout by default, so field order here is memory order and must not be
/// rearranged.
/// </summary>
internal struct TrustDataBlock
{
	public uint Size;

	public TrustHandleInfo FileInfo;

	public TrustHandleInfo SubjectInfo;

	public TrustFileInfo FileData;

	public TrustFileInfo CatalogData;

	public TrustHandleInfo PolicyInfo;

	public TrustSubjectRef StateRef;

	public TrustSubjectRef SignerRef;
}
internal struct TrustSubjectRef
{
	public uint Flags;

	public IntPtr Handle;
}
/// <summary>
/// `FirstMember` and `LastMember` are raw pointers, so the struct is only usable in unsafe code.
/// `Name` is marshaled as a wide-character string pointer.
/// </summary>
internal unsafe struct CatalogInfoBlock
{
	[MarshalAs(UnmanagedType.LPWStr)]
	public string Name;

	public CatalogMember* FirstMember;

	public CatalogMember* LastMember;
}
internal struct CatalogMember
{
	public uint Count;

	public TrustUnionValue Union;
}
/// <summary>
/// All three fields start at offset 0 and overlap. `Handle` and `Pointer` read the same bits, and
/// writing `Holder` overwrites both. The union's size is that of `Holder`, its largest member.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
internal struct TrustUnionValue
{
	[FieldOffset(0)]
	public IntPtr Handle;

	[FieldOffset(0)]
	public TrustUnionHolder Holder;

	[FieldOffset(0)]
	public IntPtr Pointer;
}
internal unsafe struct TrustUnionHolder
{
	/// <summary>
	/// Inline 16-byte fixed buffer, so `HandleInfo` starts at byte offset 16 within the holder.
	/// </summary>
	public fixed byte Padding[16];

	public TrustHandleInfo HandleInfo;
}
internal struct TrustCertInfo
{
	public string Name;

	public uint Flags;

	public IntPtr Handle;
}
internal struct TrustPolicyRef
{
	public uint Size;

	public IntPtr Handle;
}
internal struct TrustStateRef
{
	public uint Size;

	public IntPtr Handle;
}
internal struct TrustSignerRef
{
	public string Name;

	public uint Flags;

	public TrustHandleInfo HandleInfo;
}
internal static class TrustVerifier
{
	/// <summary>
	/// `LPStruct` on a `Guid` passes a pointer to the GUID rather than the value. The native 32-bit
	/// result comes back as an `int` for the caller to test.
	/// </summary>
	[DllImport("wintrust.dll", EntryPoint = "WinVerifyTrustEx")]
	[return: MarshalAs(UnmanagedType.I4)]
	public static extern unsafe int WinVerifyTrustEx([In][MarshalAs(UnmanagedType.SysInt)] IntPtr p0, [In][MarshalAs(UnmanagedType.LPStruct)] Guid p1, [In] TrustVerifyData* p2);
}
/// <summary>
/// Contains only integers, `IntPtr`s and a pointer union, so it is blittable. The pointer handed to
/// the native call then addresses this memory directly, and field order and widths must match the
/// native layout.
/// </summary>
internal struct TrustVerifyData
{
	public uint Size;

	public IntPtr Handle;

	public IntPtr ExtraHandle;

	public uint Flags;

	public uint StateAction;

	public uint StateData;

	public TrustDataUnion Union;

	public uint Context;

	public IntPtr Pointer;

	public IntPtr Pointer2;

	public uint Flags2;

	public uint Flags3;

	public IntPtr Pointer3;
}
/// <summary>
/// Single-member explicit union. `CatalogPointer` occupies offset 0.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
internal unsafe struct TrustDataUnion
{
	[FieldOffset(0)]
	public TrustCatalogContext* CatalogPointer;
}
internal struct TrustCatalogContext
{
	public uint Size;

	public IntPtr Handle;

	public IntPtr Handle2;

	public IntPtr Handle3;
}
internal interface ILicenseRegistration
{
	void Deregister();

	bool Register();

	bool RegisterOrQuery();
}
/// <summary>
/// Carries the same seven properties as `IComLicenseInformation` in a different order. That order
/// matters only for the COM interface.
/// </summary>
public interface ILicenseSummary
{
	int CustomerID
	{
		get;
	}

	int InstanceCount
	{
		get;
	}

	int FeatureFlags
	{
		get;
	}

	bool IsPortable
	{
		get;
	}

	string LicenseKey
	{
		get;
	}

	int NumericalValue
	{
		get;
	}

	string ShortLicenseKey
	{
		get;
	}
}
/// <summary>
/// The COM counterpart `IComLicenseManagement` returns `void` from `InstallLicenseKey` and a plain
/// `bool` from `OpenLicenseKeyDialog`. Code bridging the two must map the `int` and the nullable
/// result.
/// </summary>
public interface ILicenseManager
{
	event EventHandler<ContextEventArgs> KeyChanged;

	event EventHandler<CancellableContextEventArgs> KeyChanging;

	void CreatePortableLicense(string pLicensePath);

	int InstallLicenseKey(string pLicenseKey);

	bool? OpenLicenseKeyDialog();

	void UninstallLicenseKey();

	int Validate();
}
public interface ILicenseInfoProvider
{
	Task<FilterSettings> GetLicenseInfoAsync();
}
/// <summary>
/// `IUnknown`-only COM interfaces bind by vtable slot, so member order here and in the interfaces
/// below defines the slot order. Reordering or inserting members breaks compiled COM clients.
/// </summary>
[ComVisible(true)]
[Guid("e524460f-1705-49c0-9715-c904ecf64517")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface INetworkCheckServer : IDisposable
{
	void Start();

	void Stop();
}
internal struct LicenseVersion
{
	public int Major;

	public int Minor;
}
namespace Cysaren.Licensing
{
	[ComVisible(true)]
	[Guid("f40ccf7c-b31b-415e-a2eb-cc8abb958be7")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IComLicenseFactory
	{
		IComLicense CreateLicense();
	}
	[ComVisible(true)]
	[Guid("e9098def-9406-46cd-84ff-d358fb0b56e1")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IComNetworkCheckFactory
	{
		IComNetworkCheckClient CreateClient();

		INetworkCheckServer CreateServer();

		/// <summary>
		/// The WinForms `DialogResult` crosses to COM as its underlying integer value.
		/// </summary>
		DialogResult OpenCheckFailedDialog(IComNetworkCheckResult pNetworkCheckResult, int pArticleNumber);
	}
}
namespace Cysaren.Licensing.Com
{
	/// <summary>
	/// Callback interface a COM client supplies through `IComLicenseManagement.Events` to receive
	/// key-change notifications.
	/// </summary>
	[ComVisible(true)]
	[Guid("c254e85d-348c-46a6-bc4c-e2d2f04b688a")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IComLicenseEvents
	{
		void KeyChanged(IComLicenseKeyChangedEvent evt);

		void KeyChanging(IComLicenseKeyChangingEvent evt);
	}
	[ComVisible(true)]
	[Guid("4a2195ca-fd2c-4808-927f-9b62ec407575")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IComLicenseInformation
	{
		int CustomerID
		{
			get;
		}

		int InstanceCount
		{
			get;
		}

		int FeatureFlags
		{
			get;
		}

		string LicenseKey
		{
			get;
		}

		int NumericalValue
		{
			get;
		}

		string ShortLicenseKey
		{
			get;
		}

		bool IsPortable
		{
			get;
		}
	}
	[ComVisible(true)]
	[Guid("c3cc9b2e-5f2e-447a-9d71-8fcd6d631175")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IComLicenseKeyChangedEvent
	{
		IComLicenseInformation LicenseInformation
		{
			get;
		}
	}
	[ComVisible(true)]
	[Guid("d7c527d9-742e-43a7-925c-88d981b682ca")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IComLicenseKeyChangingEvent
	{
		IComLicenseInformation LicenseInformation
		{
			get;
		}

		/// <summary>
		/// `IsCanceled` is the only writable member of the event objects, so it is the one value a
		/// handler can pass back.
		/// </summary>
		bool IsCanceled
		{
			get;
			set;
		}
	}
	[ComVisible(true)]
	[Guid("23801b1b-1636-4ce6-9197-b4773cac0030")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IComLicenseManagement
	{
		/// <summary>
		/// Settable, so a client can attach or replace its event sink after obtaining the
		/// management object.
		/// </summary>
		IComLicenseEvents Events
		{
			get;
			set;
		}

		void InstallLicenseKey(string pLicenseKey);

		bool OpenLicenseKeyDialog();

		void UninstallLicenseKey();

		int Validate();

		void CreatePortableLicense(string pLicensePath);
	}
	[ComVisible(true)]
	[Guid("5244c5c5-40fb-4fd6-a94f-66c6e78ba4a3")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IComNetworkCheckClient
	{
		IComNetworkCheckResult Check();
	}
	[ComVisible(true)]
	[Guid("83ef563d-9bca-4a7b-9aac-76613ea08fe1")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IComNetworkCheckResult
	{
		/// <summary>
		/// Hosts is returned as a single string, not a collection.
		/// </summary>
		string Hosts
		{
			get;
		}

		bool IsLicenseViolated
		{
			get;
		}
	}
}
namespace WindowsFirewallHelper
{
	/// <summary>
	/// Bit flags that combine with bitwise OR. For example, `Domain | Public` is 1 + 4 = 5, and
	/// testing for `Private` is `(value &amp; 2) != 0`.
	/// </summary>
	[Flags]
	internal enum FirewallProfiles
	{
		Domain = 0x1,
		Private = 0x2,
		Public = 0x4
	}
}

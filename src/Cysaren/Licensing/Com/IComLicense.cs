using System.Runtime.InteropServices;

namespace Cysaren.Licensing.Com
{
	/// <summary>
	/// What IComLicenseFactory.CreateLicense hands a COM client: the license's figures and its
	/// management in one interface.
	/// </summary>
	[ComVisible(true)]
	[Guid("42689f7d-5a87-438d-aa62-9bb9986ab183")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IComLicense : IComLicenseInformation, IComLicenseManagement
	{
	}
}

/*
 * Builds a trust-verification request for a path in stack memory and passes it to a native
 * verifier, returning its int result. The path is copied to unmanaged memory and freed in finally
 * even if the call throws.
 */
using System;
using System.Runtime.InteropServices;

internal static unsafe class NativeInterop
{
	public static int RunNativeQuery(string path, int mode)
	{
		var buffer = Marshal.StringToHGlobalUni(path);

		var result = default(int);
		try
		{
			var completionRoutineFlags = 0U;
			var commandFlags = 0U;

			// Mode 0 sets only flag 16; mode 1 adds 4096 to 64 and state flag 1; other modes get
			// 64 and 1.
			switch (mode)
			{
				case 0:
					commandFlags |= 16U;
					break;
				case 1:
					commandFlags |= 4096U;
					commandFlags |= 64U;
					completionRoutineFlags |= 1U;
					break;
				default:
					commandFlags |= 64U;
					completionRoutineFlags |= 1U;
					break;
			}

			// Stack memory lasts only until this method returns, so these pointers must not
			// outlive the call.
			TrustVerifyData* data = stackalloc TrustVerifyData[1];
			TrustCatalogContext* catalog = stackalloc TrustCatalogContext[1];

			data->Size = (uint)Marshal.SizeOf<TrustVerifyData>();
			data->Flags2 = commandFlags;
			data->Context = 0U;
			data->Flags = 2U;
			data->Flags3 = 0U;
			data->StateData = 1U;
			data->StateAction = completionRoutineFlags;
			data->Union = new TrustDataUnion { CatalogPointer = catalog };
			data->Union.CatalogPointer->Size = (uint)Marshal.SizeOf<TrustCatalogContext>();
			data->Union.CatalogPointer->Handle = buffer;

			result = TrustVerifier.WinVerifyTrustEx(new IntPtr(-1), IdentifierProvider.GetIdentifier(), data);
		}
		finally
		{
			Marshal.FreeHGlobal(buffer);
		}
		return result;
	}
}

/*
 * Copies the path into unmanaged UTF-16 memory and points a gw at it. It then links that gw into a
 * gu filled with sizes and flags, passes the gu to gt.bar with handle -1 and a fixed GUID, and
 * returns the call's integer result.
 */
using System;
using System.Runtime.InteropServices;

internal static class NativeQuery
{
    public unsafe static int ExecuteNativeQuery(string path, int devFlag)
    {
        int result;
        IntPtr pathPointer = Marshal.StringToHGlobalUni(path);
        try
        {
            // A devFlag of 0 maps to 16, 1 maps to 4160, and any other value maps to 64.
            uint providerFlags = (uint)((devFlag != 0) ? ((devFlag != 1) ? 64 : 4160) : 16);
            uint flags = devFlag != 0 ? 1u : 0u;
            gu data = new gu();
            gw fileInfo = new gw();
            data.bas = (uint)Marshal.SizeOf<gu>();
            data.bav = 2u;
            data.baw = flags;
            data.bax = 1u;
            // fileInfo lives on the stack, so this pointer is valid only while this method runs.
            data.bay.bbf = &fileInfo;
            fileInfo.bbg = (uint)Marshal.SizeOf<gw>();
            fileInfo.bbh = pathPointer;
            data.baz = 0u;
            data.bbc = providerFlags;
            data.bbd = 0u;
            result = gt.bar(new IntPtr(-1), ProviderIds.GetProviderId(), &data);
        }
        finally
        {
            // Runs whether or not the call throws, and only after gt.bar has finished with the
            // string.
            Marshal.FreeHGlobal(pathPointer);
        }
        return result;
    }
}

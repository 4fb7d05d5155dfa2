using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using Microsoft.Win32.SafeHandles;

internal sealed class SafeLocalMemoryHandle : SafeHandleZeroOrMinusOneIsInvalid
{
    public SafeLocalMemoryHandle(bool ownsHandle)
        : base(ownsHandle)
    {
    }

    public SafeLocalMemoryHandle()
        : this(true)
    {
    }

    public static SafeLocalMemoryHandle CreateEmpty()
    {
        SafeLocalMemoryHandle invalidHandleInstance = new SafeLocalMemoryHandle(true);
        invalidHandleInstance.SetHandle(IntPtr.Zero);

        return invalidHandleInstance;
    }

    public static SafeLocalMemoryHandle Allocate(IntPtr length)
    {
        SafeLocalMemoryHandle safeAllocHandleInstance = new SafeLocalMemoryHandle(true);
        IntPtr newHandle = LocalAlloc(0, length);

        safeAllocHandleInstance.SetHandle(newHandle);

        return safeAllocHandleInstance;
    }

    public static SafeLocalMemoryHandle AllocateBytes(long length)
    {
        return Allocate(new IntPtr(length));
    }

    protected override bool ReleaseHandle()
    {
        return IntPtr.Zero == LocalFree(this.handle);
    }

    [DllImport("kernel32.dll", EntryPoint = "LocalFree", ExactSpelling = true)]
    [return: MarshalAs(UnmanagedType.SysInt)]
    private static extern IntPtr LocalFree([In, MarshalAs(UnmanagedType.SysInt)] IntPtr ptr);

    [DllImport("kernel32.dll", EntryPoint = "LocalAlloc", ExactSpelling = true)]
    [return: MarshalAs(UnmanagedType.SysInt)]
    private static extern IntPtr LocalAlloc([In, MarshalAs(UnmanagedType.U2)] ushort uFlags, [In, MarshalAs(UnmanagedType.SysInt)] IntPtr sizetdwBytes);
}

internal sealed class SafeNativeHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid
{
    private static readonly SafeNativeHandle invalidHandle;

    static SafeNativeHandle()
    {
        invalidHandle = new SafeNativeHandle(true);
        GetInvalid().SetHandleAsInvalid();
    }

    public SafeNativeHandle(bool ownsHandle)
        : base(ownsHandle)
    {
    }

    public SafeNativeHandle()
        : base(true)
    {
    }

    public static SafeNativeHandle GetInvalid()
    {
        return invalidHandle;
    }

    protected override bool ReleaseHandle()
    {
        return UnsafeNativeMethods.CryptMsgClose(this.handle);
    }
}

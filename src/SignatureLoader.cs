using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;

internal static class SignatureLoader
{
    private const uint CertQueryObjectFile = 1;

    private const uint CertQueryContentFlagPkcs7SignedEmbed = 1024;

    private const uint CertQueryFormatFlagBinary = 2;

    private const uint MessageContentParam = 2;

    private const uint MessageSignerCountParam = 5;

    private const uint MessageSignerInfoParam = 6;

    private const int NoMatchError = -2146885623;

    public static IReadOnlyList<ISignerInfo> ReadFileSignatures(string fileName)
    {
        SafeNativeHandle messageHandle = SafeNativeHandle.GetInvalid();
        var success = UnsafeNativeMethods.CryptQueryObject(
                CertQueryObjectFile,
                fileName,
                CertQueryContentFlagPkcs7SignedEmbed,
                CertQueryFormatFlagBinary,
                0,
                out _,
                out _,
                out _,
                IntPtr.Zero,
                out messageHandle,
                IntPtr.Zero);
        if (!success)
        {
            int error = Marshal.GetLastWin32Error();
            if (error == NoMatchError)
            {
                // The file carries no embedded signature.
                return Array.Empty<ISignerInfo>();
            }

            throw new Win32Exception(error, "Failed to extract signature.");
        }

        using (messageHandle)
        {
            if (messageHandle.IsInvalid || messageHandle.IsClosed)
            {
                return Array.Empty<ISignerInfo>();
            }

            return ReadSigners(messageHandle);
        }
    }

    private static IReadOnlyList<ISignerInfo> ReadSigners(SafeNativeHandle messageHandle)
    {
        uint countSize = 0;
        if (!UnsafeNativeMethods.CryptMsgGetParam(messageHandle, MessageSignerCountParam, 0, SafeLocalMemoryHandle.CreateEmpty(), ref countSize))
        {
            return Array.Empty<ISignerInfo>();
        }

        uint signerCount;
        using (SafeLocalMemoryHandle countBuffer = SafeLocalMemoryHandle.AllocateBytes(countSize))
        {
            if (!UnsafeNativeMethods.CryptMsgGetParam(messageHandle, MessageSignerCountParam, 0, countBuffer, ref countSize))
            {
                return Array.Empty<ISignerInfo>();
            }

            signerCount = (uint)Marshal.ReadInt32(countBuffer.DangerousGetHandle());
        }

        var signers = new List<ISignerInfo>();

        uint contentSize = 0;
        byte[] content = null;
        if (UnsafeNativeMethods.CryptMsgGetParam(messageHandle, MessageContentParam, 0, SafeLocalMemoryHandle.CreateEmpty(), ref contentSize))
        {
            using (SafeLocalMemoryHandle contentBuffer = SafeLocalMemoryHandle.AllocateBytes(contentSize))
            {
                if (UnsafeNativeMethods.CryptMsgGetParam(messageHandle, MessageContentParam, 0, contentBuffer, ref contentSize))
                {
                    content = new byte[(int)contentSize];
                    Marshal.Copy(contentBuffer.DangerousGetHandle(), content, 0, (int)contentSize);
                }
            }
        }

        for (uint index = 0; index < signerCount; index++)
        {
            uint signerSize = 0;
            if (!UnsafeNativeMethods.CryptMsgGetParam(messageHandle, MessageSignerInfoParam, index, SafeLocalMemoryHandle.CreateEmpty(), ref signerSize))
            {
                continue;
            }

            using (SafeLocalMemoryHandle signerBuffer = SafeLocalMemoryHandle.AllocateBytes(signerSize))
            {
                if (!UnsafeNativeMethods.CryptMsgGetParam(messageHandle, MessageSignerInfoParam, index, signerBuffer, ref signerSize))
                {
                    continue;
                }

                signers.Add(new SignerInfo(2, messageHandle, signerBuffer, content));
            }
        }

        return signers.AsReadOnly();
    }
}

/*
 * Holds one fixed GUID, created once when the type is initialized, which NativeQuery passes to the
 * native call.
 */
using System;

internal static class ProviderIds
{
    public static Guid GetProviderId()
    {
        return providerId;
    }

    private static readonly Guid providerId = new Guid(0x00AAC56B, unchecked((short)0xCD44), 0x11D0, 0x8C, 0xC2, 0x00, 0xC0, 0x4F, 0xC2, 0x95, 0xEE);
}

/// <summary>
/// The bits of License.FeatureFlags.
/// </summary>
[System.Flags]
internal enum ProductLicenseFeatureFlags
{
    None = 0x0,
    SupportsTimeBasedActivation = 0x1
}

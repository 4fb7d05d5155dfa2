namespace Cysaren.Licensing.NetworkCheck
{
  internal static class InstanceCoordinationFactory
  {
    public static INetworkCheckServer CreateCoordinator(ILicense pLicense)
    {
      // Both factories use the same check, so the coordinator and the tracker either both
      // coordinate or both do nothing.
      return InstanceCoordinationFactory.ShouldCoordinateInstances(pLicense) ?
        (INetworkCheckServer)new InstanceCoordinator(new MachineIdentity(InstanceCoordinationFactory.HashLicenseKey(pLicense.LicenseKey))) :
        new NullInstanceCoordinator();
    }

    public static ILicenseInfoProvider CreateInstanceTracker(ILicense pLicense)
    {
      return InstanceCoordinationFactory.ShouldCoordinateInstances(pLicense) ?
        new InstanceTracker(new MachineIdentity(InstanceCoordinationFactory.HashLicenseKey(pLicense.LicenseKey)), pLicense.InstanceCount) :
        (ILicenseInfoProvider)new NullInstanceTracker();
    }

    /// <summary>
    /// Encodes the key as UTF-16 (Encoding.Unicode) before hashing, giving a 32-byte digest; the
    /// same key yields the same bytes on every machine, so instances of one license share an
    /// identity key.
    /// </summary>
    private static byte[] HashLicenseKey(string pLicenseKey)
    {
      using (System.Security.Cryptography.SHA256 sha256 = System.Security.Cryptography.SHA256.Create())
        return sha256.ComputeHash(System.Text.Encoding.Unicode.GetBytes(pLicenseKey));
    }

    private static bool ShouldCoordinateInstances(ILicense pLicense)
    {
      var instanceCount = pLicense.InstanceCount;
      // The limit is inclusive: InstanceCount 25 still coordinates, 26 does not.
      if (instanceCount > 25 || pLicense.Validate() != 0)
        return false;
      // For a location like C:\app\x.dll the root is C:\; a null or empty root skips the file
      // check and coordination goes ahead.
      var folderPath = System.IO.Path.GetPathRoot(System.Reflection.Assembly.GetExecutingAssembly().Location);
      if (!string.IsNullOrEmpty(folderPath) && LicenseFileStore.Exists(folderPath))
        return false;

      return true;
    }
  }
}

namespace LicenseManager
{
  internal static class LicenseFactory2
  {
    public static NetworkCheckServer CreateValidator(hb pLicense)
    {
      // Both factories use the same check, so the validator and the tracker either both coordinate
      // or both do nothing.
      return LicenseFactory2.ShouldCoordinateInstances(pLicense) ?
        (NetworkCheckServer)new InstanceCoordinator(new MachineIdentity(LicenseFactory2.HashLicenseKey(pLicense.LicenseKey))) :
        (NetworkCheckServer)new NullInstanceCoordinator();
    }

    public static NetworkCheckClient CreateInstanceTracker(hb pLicense)
    {
      return LicenseFactory2.ShouldCoordinateInstances(pLicense) ?
        new an(new MachineIdentity(LicenseFactory2.HashLicenseKey(pLicense.LicenseKey)), pLicense.InstanceCount) :
        (NetworkCheckClient)new at();
    }

    private static byte[] HashLicenseKey(string pLicenseKey)
    {
      // UTF-16 encoding is part of the hash; changing it gives a different 32-byte identity key.
      using (System.Security.Cryptography.SHA256 cryptographyShA256 = System.Security.Cryptography.SHA256.Create())
        return cryptographyShA256.ComputeHash(System.Text.Encoding.Unicode.GetBytes(pLicenseKey));
    }

    private static bool ShouldCoordinateInstances(hb pLicense)
    {
      var instanceCount = pLicense.InstanceCount;
      // More than 25 instances skips coordination.
      if (instanceCount > 25 || hp.bcu(pLicense))
        return false;
      var folderPath = System.IO.Path.GetPathRoot(System.Reflection.Assembly.GetExecutingAssembly().Location);
      // An empty path root skips the drive check.
      if (!string.IsNullOrEmpty(folderPath) && PortableLicenseWriter.se(folderPath))
        return false;

      return true;
    }
  }
}

using System.Globalization;
using Microsoft.Win32;

/// <summary>
/// The activated license key, machine-wide: value LicenseKey under
/// HKEY_LOCAL_MACHINE\SOFTWARE\product\version. Mono keeps that key in files.
/// </summary>
internal sealed class MachineContext
{
    private const string ValueName = "LicenseKey";

    private readonly string keyPath;

    public MachineContext(string product, decimal version)
    {
        this.keyPath = @"SOFTWARE\" + product + @"\" + version.ToString(CultureInfo.InvariantCulture);
    }

    public bool IsStored()
    {
        return this.Read() != null;
    }

    public void Store(string licenseKey)
    {
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(this.keyPath))
        {
            key.SetValue(ValueName, licenseKey);
        }
    }

    /// <summary>
    /// Null when no key is stored.
    /// </summary>
    public string Read()
    {
        using (RegistryKey key = Registry.LocalMachine.OpenSubKey(this.keyPath))
        {
            return key?.GetValue(ValueName) as string;
        }
    }

    public void Delete()
    {
        using (RegistryKey key = Registry.LocalMachine.OpenSubKey(this.keyPath, true))
        {
            key?.DeleteValue(ValueName, false);
        }
    }
}

using System.IO;
using System.Reflection;

/// <summary>
/// The portable license: a file named after the product, in the root folder of the drive the
/// program runs from. Its first line is the key and its second the flag it was written with.
/// </summary>
internal sealed class LicenseFileStore
{
    private const string FileName = "Cysaren.lic";

    private readonly string path;

    /// <summary>
    /// One product is licensed here, so the file name does not depend on product or version.
    /// </summary>
    public LicenseFileStore(string product, decimal version)
    {
        this.path = Path.Combine(Path.GetPathRoot(Assembly.GetExecutingAssembly().Location), FileName);
    }

    /// <summary>
    /// Whether the given root folder holds a portable license.
    /// </summary>
    public static bool Exists(string root)
    {
        return File.Exists(Path.Combine(root, FileName));
    }

    public bool Exists()
    {
        return File.Exists(this.path);
    }

    public string Read()
    {
        return File.ReadAllLines(this.path)[0];
    }

    /// <summary>
    /// Writes the portable license into the target folder.
    /// </summary>
    public void Write(string licenseKey, string targetFolder, bool flag)
    {
        File.WriteAllLines(Path.Combine(targetFolder, FileName), new[] { licenseKey, flag.ToString() });
    }
}

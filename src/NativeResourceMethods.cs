/*
 * Resolves indirect resource strings that begin with "@" into their text through native Windows
 * calls, and returns any other input unchanged. ResolveIndirectString first tries
 * SHLoadIndirectString. When that fails, it splits the string itself into a library path and a
 * resource id, then loads the string with LoadLibrary and LoadString.
 */
using System.Runtime.InteropServices;

sealed class NativeResourceMethods {
  [DllImport("shlwapi", EntryPoint = "SHLoadIndirectString",
  CharSet = CharSet.Auto, SetLastError = true, BestFitMapping = false,
  ThrowOnUnmappableChar = true)]
  public extern static int LoadIndirectString(string source,
  System.Text.StringBuilder buffer, int bufferSize, System.IntPtr reserved);

  [DllImport("kernel32.dll", EntryPoint = "FreeLibrary")]
  private extern static int FreeLibrary(System.IntPtr module);

  [DllImport("kernel32.dll", EntryPoint = "LoadLibrary", CharSet =
  CharSet.Auto, SetLastError = true, BestFitMapping = false,
  ThrowOnUnmappableChar = true)]
  private extern static System.IntPtr LoadLibrary(string fileName);

  [DllImport("user32", EntryPoint = "LoadString", CharSet = CharSet.Auto,
  SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar =
  true)]
  private extern static int LoadString(System.IntPtr instance, uint id,
  System.Text.StringBuilder buffer, int bufferSize);

  public static string ResolveIndirectString(string text) {
    if (text == null || !text.StartsWith("@"))
      return text;
    try {
      System.Text.StringBuilder buffer = new System.Text.StringBuilder(8192);
      int result = LoadIndirectString(System.Environment.ExpandEnvironmentVariables(text),
                                      buffer, buffer.Capacity, System.IntPtr.Zero);
      // A zero result means success, so the buffer holds the resolved text.
      if (result == 0) {
        text = buffer.ToString();
      } else {
        int separator = text.LastIndexOf(",",
                                         System.StringComparison.InvariantCulture);
        // For "@%SystemRoot%\a.dll,-101", the library is the expanded path and the id is 101; a
        // separator at index 1 or less leaves no library name, so the text is kept as it is.
        if (separator > 1) {
          string idText = text.Substring(separator + 1);
          string library = System.Environment.ExpandEnvironmentVariables(
                             text.Substring(1, separator - 1));
          uint id = (uint)System.Math.Abs(int.Parse(idText));
          System.IntPtr module = LoadLibrary(library);
          if (LoadString(module, id, buffer, buffer.Capacity) > 0) {
            text = buffer.ToString();
          }
          FreeLibrary(module);
        }
      }
    } catch {
    }
    return text;
  }
}

/// <summary>
/// Converts between comma-separated text and arrays of ComValue tokens, and picks the larger or
/// smaller of two IP addresses. ParseCsv tries each token type's TryParse in a fixed order, while
/// ToCsv joins each value's ToString. A value therefore comes back unchanged only when its text
/// parses again as the same type.
/// </summary>
static class CsvAndAddressHelpers {
  public static string ToCsv(ComValue[] values) {
    System.Collections.Generic.List<string>
    parts = new System.Collections.Generic.List<string>();
    foreach (ComValue value in values) {
      // When FlagToken.Empty2's Equals matches a value, all earlier parts are discarded and later
      // values are skipped: for A, B, match, C, the result is only the matching value's text.
      if (((object)FlagToken.Empty2).Equals(value)) {
        parts.Clear();
        parts.Add(value.ToString());
        break;
      }
      parts.Add(value.ToString());
    }
    return string.Join(",", parts.ToArray());
  }
  public static System.Net.IPAddress Max(System.Net.IPAddress first, System.Net.IPAddress second) {
    System.Net.Sockets.AddressFamily firstFamily = first.AddressFamily;
    System.Net.Sockets.AddressFamily secondFamily = second.AddressFamily;
    if (firstFamily != secondFamily)
      throw new System.ArgumentException
      ("Addresses of different family can not be compared.");
    byte[] firstBytes = first.GetAddressBytes();
    byte[] secondBytes = second.GetAddressBytes();
    for (int index = 0; index < firstBytes.Length; index++) {
      if (firstBytes[index] > secondBytes[index])
        return first;
      if (secondBytes[index] > firstBytes[index])
        return second;
    }
    return first;
  }
  /// <summary>
  /// Works like Max with the comparisons reversed; equal addresses again return first.
  /// </summary>
  public static System.Net.IPAddress Min(System.Net.IPAddress first, System.Net.IPAddress second) {
    System.Net.Sockets.AddressFamily firstFamily = first.AddressFamily;
    System.Net.Sockets.AddressFamily secondFamily = second.AddressFamily;
    if (firstFamily != secondFamily)
      throw new System.ArgumentException
      ("Addresses of different family can not be compared.");
    byte[] firstBytes = first.GetAddressBytes();
    byte[] secondBytes = second.GetAddressBytes();
    for (int index = 0; index < firstBytes.Length; index++) {
      if (firstBytes[index] < secondBytes[index])
        return first;
      if (secondBytes[index] < firstBytes[index])
        return second;
    }
    return first;
  }
  public static ComValue[] ParseCsv(string text) {
    System.Collections.Generic.List<ComValue> values = new
    System.Collections.Generic.List<ComValue>();
    string[] parts = text.Split(new char[] { ',' });
    foreach (string part in parts) {
      ValueToken valueToken;
      IntegerToken integerToken;
      LongToken longToken;
      DoubleToken doubleToken;
      ShortToken shortToken;
      ByteToken byteToken;
      FlagToken flagToken;
      EnumToken enumToken;
      // The first TryParse that succeeds wins, so earlier types take precedence; a part that no
      // type accepts is dropped, which leaves the result shorter than the number of
      // comma-separated parts.
      if (ValueToken.TryParse(part, out valueToken))
        values.Add((ComValue)valueToken);
      else if (IntegerToken.TryParse(part, out integerToken))
        values.Add((ComValue)integerToken);
      else if (LongToken.TryParse(part, out longToken))
        values.Add((ComValue)longToken);
      else if (DoubleToken.TryParse(part, out doubleToken))
        values.Add((ComValue)doubleToken);
      else if (ShortToken.TryParse(part, out shortToken))
        values.Add((ComValue)shortToken);
      else if (ByteToken.TryParse(part, out byteToken))
        values.Add((ComValue)byteToken);
      else if (FlagToken.TryParse(part, out flagToken))
        values.Add((ComValue)flagToken);
      else if (EnumToken.TryParse(part, out enumToken))
        values.Add((ComValue)enumToken);
    }
    return values.ToArray();
  }
}

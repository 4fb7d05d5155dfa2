/// <summary>
/// Joins each address's text with commas, and returns null rather than an empty string when the
/// array is empty.
/// </summary>
static class ElementJoiner {
  public static string ToJoinedString(IAddress[] items) {
    int index = 0;
    string[] texts = new string[items.Length];
    for (index = 0; index < items.Length; index++)
      texts[index] = items[index].ToString();
    if (texts.Length != 0)
      return string.Join(",", texts);
    return null;
  }
}

/// <summary>
/// Tests whether an enum value contains every bit of a flags value by unboxing both to the enum's
/// underlying integer type, as reported by Convert.GetTypeCode. Signed underlying types are
/// reinterpreted as unsigned values of the same width before masking. Type codes without a case
/// fall back to Equals.
/// </summary>
static class EnumFlagHelpers {
  public static bool HasFlags<T>(T value, T flags) where T: System.IConvertible {
    if (!typeof(T).IsEnum)
      throw new System.ArgumentException
      ("T must be of enumerable type");
    System.TypeCode typeCode = System.Convert.GetTypeCode(value);
    switch (typeCode) {
      case System.TypeCode.Boolean:
        return (bool)(object)value == (bool)(object)flags;
      case System.TypeCode.Char:
        if ((char)(object)value != '\0')
          return ((char)(object)flags & (char)(object)value) == (char)(object)flags;
        return (char)(object)flags == '\0';
      case System.TypeCode.SByte:
        if ((byte)(sbyte)(object)value != 0)
          return ((byte)(sbyte)(object)flags & (byte)(sbyte)(object)value) == (byte)(sbyte)(object)flags;
        return (byte)(sbyte)(object)flags == 0;
      case System.TypeCode.Byte:
        if ((byte)(object)value != 0)
          return ((byte)(object)flags & (byte)(object)value) == (byte)(object)flags;
        return (byte)(object)flags == 0;
      case System.TypeCode.Int16:
        if ((ushort)(short)(object)value != 0)
          return ((ushort)(short)(object)flags & (ushort)(short)(object)value) == (ushort)(short)(object)flags;
        return (ushort)(short)(object)flags == 0;
      case System.TypeCode.UInt16:
        if ((ushort)(object)value != 0)
          return ((ushort)(object)flags & (ushort)(object)value) == (ushort)(object)flags;
        return (ushort)(object)flags == 0;
      case System.TypeCode.Int32:
        // For value 6 (0110) and flags 4 (0100), 4 & 6 is 4, so the result is true; flags 5 also
        // gives 4, which is not 5, so the result is false. A flags of 0 always yields true.
        if ((int)(object)value != 0)
          return ((int)(object)flags & (int)(object)value) == (int)(object)flags;
        // A zero value contains only a zero flags value, which is the same answer the mask test
        // would give.
        return (int)(object)flags == 0;
      case System.TypeCode.UInt32:
        if ((uint)(object)value != 0u)
          return ((uint)(object)flags & (uint)(object)value) == (uint)(object)flags;
        return (uint)(object)flags == 0u;
      case System.TypeCode.Int64:
        if ((long)(object)value != 0L)
          return ((long)(object)flags & (long)(object)value) == (long)(object)flags;
        return (long)(object)flags == 0L;
      case System.TypeCode.UInt64:
        if ((ulong)(object)value != 0ul)
          return ((ulong)(object)flags & (ulong)(object)value) == (ulong)(object)flags;
        return (ulong)(object)flags == 0ul;
      default:
        return value.Equals(flags);
    }
  }
}

using System.Linq;

internal static class RangeCodec
{
    /// <summary>
    /// ushort 값을 범위로 변환
    /// 
    /// 3, 4, 5, 7, 8, 10
    /// ==>
    /// 3-5,7,8,10
    /// 
    /// 하나만일 때는 3만 
    /// ==> 3
    /// </summary>
    public static string FormatRanges(ushort[] values)
    {
        // After sorting and removing duplicates, a value minus its index stays the same across a
        // run of consecutive numbers. For example, 3,4,5,7,8,10 gives 3,3,3,4,4,5, so each run
        // forms one group. Runs shorter than three are written as single values.
        return string.Join(",", values.Distinct()
            .OrderBy(v => v)
            .Select((v, i) => new ValueDelta<ushort, int>(v, v - i))
            .GroupBy(p => p.GroupId())
            .Select(g => g.Count() < 3 ?
                          string.Join(",", g.Select(p => p.PortNumber().ToString("")).ToArray()) :
                          g.First().PortNumber() + "-" + g.Last().PortNumber()).ToArray());
    }

    /// <summary>
    /// 범위 문자열
    /// 
    /// 3-5,7,8,10
    /// 을 다시 
    /// 
    /// 3, 4, 5, 7, 8, 10으로 변환한다.
    /// </summary>
    public static ushort[] ParseRanges(string text)
    {
        // Null, empty or whitespace-only input returns an empty array.
        return string.IsNullOrEmpty(text?.Trim()) == false ?
            text.Trim().Split(',')
                    .SelectMany(token =>
                    {
                        /// 콤마로 나누어진 요소에 - 이가 포함될 수 있다.
                        var bounds = token.Trim().Split('-');

                        if (bounds.Length == 2)
                        {
                            if (ushort.TryParse(bounds[0].Trim(), out var first) &&
                                ushort.TryParse(bounds[1].Trim(), out var last) && first <= last)
                            {
                                return Enumerable.Range(first, last - first + 1)
                                                 .Select(n => (ushort)n);
                            }
                        }

                        if (bounds.Length == 1)
                        {
                            if (ushort.TryParse(token.Trim(), out var single))
                            {
                                return new ushort[] { single };
                            }
                        }

                        // Tokens that do not parse, such as "a" or "1-2-3", and reversed ranges such
                        // as "5-3" add nothing and are dropped without an error.
                        return new ushort[] { };
                    })
                    .Distinct()
                    .OrderBy(v => v)
                    .ToArray() : new ushort[] { };
    }
}

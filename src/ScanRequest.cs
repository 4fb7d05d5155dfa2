/// <summary>
/// Holds key, value and struct type strings; GetPattern returns the key.
/// </summary>
internal sealed class ScanRequest
{	private readonly string _key;
	private readonly string _value;
	private readonly string _structType;
	public string GetPattern()
	{
		return _key;
	}
}

namespace Org.BouncyCastle.Crypto
{
  /// <summary>
  /// OutputLengthException derives from this, so handlers here catch it too.
  /// </summary>
  [System.Serializable]
  internal class DataLengthException : CryptoException
  {
    public DataLengthException()
    {
    }

    public DataLengthException(string message)
      : base(message)
    {
    }
  }
}

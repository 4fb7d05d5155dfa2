namespace Org.BouncyCastle.Crypto
{
  /// <summary>
  /// Handlers for DataLengthException or CryptoException also catch this.
  /// </summary>
  [System.Serializable]
  internal sealed class OutputLengthException : DataLengthException
  {
    public OutputLengthException()
    {
    }

    public OutputLengthException(string message)
      : base(message)
    {
    }
  }
}

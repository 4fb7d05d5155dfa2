namespace Org.BouncyCastle.Crypto
{
  /// <summary>
  /// Derives directly from CryptoException, not from DataLengthException.
  /// </summary>
  [System.Serializable]
  internal sealed class MaxBytesExceededException : CryptoException
  {
    public MaxBytesExceededException()
    {
    }

    public MaxBytesExceededException(string message)
      : base(message)
    {
    }
  }
}

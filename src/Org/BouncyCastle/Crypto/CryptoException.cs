namespace Org.BouncyCastle.Crypto
{
  /// <summary>
  /// Catching this also catches the data-length and max-bytes exceptions.
  /// </summary>
  [System.Serializable]
  internal class CryptoException : System.Exception
  {
    public CryptoException()
    {
    }

    public CryptoException(string message)
      : base(message)
    {
    }
  }
}

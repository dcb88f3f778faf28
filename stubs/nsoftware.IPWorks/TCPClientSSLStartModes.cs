// Stand-in for IPWorks' TCPClientSSLStartModes.
namespace nsoftware.IPWorks
{
  public enum TCPClientSSLStartModes
  {
    sslAutomatic = 0,
    sslImplicit = 1,
    sslExplicit = 2,
    sslNone = 3
  }
}

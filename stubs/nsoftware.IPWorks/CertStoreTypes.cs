// Stand-in for IPWorks' CertStoreTypes (only the values the suite uses).
namespace nsoftware.IPWorks
{
  public enum CertStoreTypes
  {
    cstUser = 0,
    cstMachine = 1
  }
}

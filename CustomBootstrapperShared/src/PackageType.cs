/*
 * Enumerates package formats: EXE, MSI, MSP and MSU, in that order.
 */
namespace CustomBootstrapperShared
{
    public enum PackageType
    {
        EXE,
        MSI,
        MSP,
        MSU
    }
}

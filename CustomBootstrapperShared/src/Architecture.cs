/*
 * Enumerates the two processor architectures, x64 and x86, as named values.
 */
namespace CustomBootstrapperShared
{
    public enum Architecture
    {
        x64,
        x86
    }
}

/*
 * Enumerates four install kinds: Commercial, Enterprise, Custom and Complete.
 */
namespace CustomBootstrapperShared
{
    public enum InstallType
    {
        Commercial,
        Enterprise,
        Custom,
        Complete
    }
}

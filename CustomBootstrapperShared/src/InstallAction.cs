/*
 * Lists installer actions; Install is an alias sharing New's underlying value.
 */
namespace CustomBootstrapperShared
{
    public enum InstallAction
    {
        None,
        New,
        Upgrade,
        Install = New,
        Modify,
        Uninstall
    }
}

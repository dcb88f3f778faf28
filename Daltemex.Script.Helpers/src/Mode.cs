/*
 * Selects find-only or find-and-create; Create (3) includes Find's bit.
 */
namespace Daltemex.Script.Helpers
{
    public enum Mode
    {
        Find = (1 << 0),
        Create = (1 << 1) | Find
    }
}

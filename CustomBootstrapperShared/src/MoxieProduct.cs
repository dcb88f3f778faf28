/*
 * Names the three products as enum values: Studio, Player and Moxie.
 */
namespace CustomBootstrapperShared
{
    public enum MoxieProduct
    {
        Studio,
        Player,
        Moxie
    }
}

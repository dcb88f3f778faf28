/*
 * Declares GroupTypeEnum, an internal class with no members, in Daltemex.Backbone.
 */
namespace Daltemex.Backbone
{
    class GroupTypeEnum
    {
    }
}

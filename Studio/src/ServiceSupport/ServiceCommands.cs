/*
 * Declares an empty ServiceCommands class with no members.
 */
namespace Daltemex.Studio.ServiceSupport
{

    public class ServiceCommands
    {

    }
}

/*
 * Declares an abstract base class that has no members.
 */
namespace DorsaTia.Core.Services
{
    public abstract class UserInteractionExServiceBase
    {
    }
}

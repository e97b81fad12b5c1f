/*
 * Declares no members, so any class can implement it.
 */
namespace DorsaTia.Core.Services
{
    public interface IUserInteractionExService
    {
    }
}

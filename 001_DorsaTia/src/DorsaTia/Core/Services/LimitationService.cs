/*
 * Empty implementation of ILimitationService; it has no members.
 */
namespace DorsaTia.Core.Services
{
    public class LimitationService : ILimitationService
    {
    }
}

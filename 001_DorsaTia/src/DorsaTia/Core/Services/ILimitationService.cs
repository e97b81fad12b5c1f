namespace DorsaTia.Core.Services
{
    /// <summary>
    /// The free edition's limits. Callers only take it as a dependency so far.
    /// </summary>
    public interface ILimitationService
    {
    }
}

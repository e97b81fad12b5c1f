/*
 * A single read-write flag telling whether auto start is on.
 */
namespace DorsaTia.Core.Services
{
    public interface IAutoStartService
    {
        bool IsEnabled { get; set; }
    }
}

/*
 * A single async step that requests a linked account for a cloud service.
 */
using System.Threading.Tasks;

namespace DorsaTia.Core.Services
{
    public interface ICloudServiceLinker
    {
        Task RequestLinkedAccountAsync(ICloudService cloudService);
    }
}

/*
 * Checks, links and unlinks a cloud account asynchronously, with a separate
 * FinishLinkingAccountAsync step and a CloudConnectionChanged event.
 */
using System;
using System.Threading.Tasks;

namespace DorsaTia.Core.Services
{
    public interface ICloudService
    {
        event EventHandler<CloudConnectionChangedEventArgs> CloudConnectionChanged;

        Task<bool> HasLinkedAccountAsync();
        Task LinkAccountAsync(ICloudServiceLinker cloudServiceLinker);
        Task UnlinkAccountAsync();
        Task FinishLinkingAccountAsync();
    }
}

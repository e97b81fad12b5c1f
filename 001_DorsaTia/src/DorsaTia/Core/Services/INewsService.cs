/*
 * Exposes a news item's title, message and follow-up URL; CheckForNewsAsync returns whether there
 * is news, and MarkAsRead and Postpone act on it.
 */
using System.Threading.Tasks;

namespace DorsaTia.Core.Services
{
    public interface INewsService
    {
        string Title { get; }
        string Message { get; }
        string FollowUpUrl { get; }
        bool IsItToEarlyToShowNews { get; }

        Task<bool> CheckForNewsAsync();
        void MarkAsRead();
        void Postpone();
    }
}

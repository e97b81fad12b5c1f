/*
 * Base for news services: derived classes fill Title, Message and FollowUpUrl through their
 * protected setters and implement the check, read and postpone steps.
 */
using System.Threading.Tasks;

namespace DorsaTia.Core.Services
{
    public abstract class NewsServiceBase
    {
        public string Title { get; protected set; }
        public string Message { get; protected set; }
        public string FollowUpUrl { get; protected set; }

        public abstract bool IsItToEarlyToShowNews { get; }

        public abstract Task<bool> CheckForNewsAsync();
        public abstract void MarkAsRead();
        public abstract void Postpone();
    }
}

/*
 * Wraps a NewsReceiver, created with the application version, behind the news service base. The
 * early-check property, mark-as-read and postpone calls pass straight to the receiver. After each
 * check, the receiver's title, message and follow-up link are copied into the base properties. The
 * explicit interface properties read those base values, so they show only what the last completed
 * check copied.
 */
using DorsaTia.Core.Services;
using DorsaTia.UI.Common.News;
using System.Threading.Tasks;

namespace DorsaTia.Windows.Desktop.Services
{
	public class NewsDesktopService : NewsServiceBase, INewsService
    {
        private readonly IBrowsingService browsingService;
        private readonly NewsReceiver newsReceiver;

        public NewsDesktopService(IBrowsingService browsingService)
        {
            this.browsingService = browsingService;

            this.newsReceiver = new NewsReceiver(DorsaTia.Core.Resources.AppEnvironment.ApplicationVersion);
        }

		public override bool IsItToEarlyToShowNews
		{
			get { return this.newsReceiver.IsItToEarlyToShowNews; }
		}

		public async override Task<bool> CheckForNewsAsync()
        {
            bool returnValue = await this.newsReceiver.CheckForNewsAsync();

            // The copy runs after the await, so the base values come from the check that just
            // finished, whatever it returned.
            this.Title = this.newsReceiver.Title;
            this.Message = this.newsReceiver.Message;
            this.FollowUpUrl = this.newsReceiver.FollowUpUrl;

            return returnValue;
        }

        public override void MarkAsRead()
        {
            this.newsReceiver.MarkAsRead();
        }

        public override void Postpone()
        {
            this.newsReceiver.Postpone();
        }

        #region INewsService

        string INewsService.Title { get => base.Title; }
        string INewsService.Message { get => base.Message; }
		string INewsService.FollowUpUrl { get => base.FollowUpUrl; }
		#endregion
	}
}

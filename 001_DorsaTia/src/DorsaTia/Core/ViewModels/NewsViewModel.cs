/*
 * Shows the news service's current title and message, read again on each access rather than
 * copied, and lets the view mark the news as read through that same service.
 */
using DorsaTia.Core.Services;
using MvvmCross.Core.ViewModels;

namespace DorsaTia.Core.ViewModels
{
    /// <summary>
    /// The news the news service found last.
    /// </summary>
    public class NewsViewModel : MvxViewModel
    {
        private readonly INewsService newsService;

        public NewsViewModel(INewsService newsService)
        {
            this.newsService = newsService;
        }

        public string Title
        {
            get { return newsService.Title; }
        }

        public string Message
        {
            get { return newsService.Message; }
        }

        public void MarkAsRead()
        {
            newsService.MarkAsRead();
        }
    }
}

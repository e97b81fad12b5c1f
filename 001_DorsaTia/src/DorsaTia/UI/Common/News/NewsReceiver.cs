/*
 * Fetches a news document and checks whether the current user has already read it. The document's
 * URL is resolved against the update-info URL, and the application version goes in the query. The
 * first Id, Title, Message and FollowUpUrl elements fill the fields. The Id is compared with
 * LastReadId, which is stored under HKCU. CheckForNewsAsync is the only method that sets newsId,
 * so MarkAsRead stores nothing until a check has found an Id. Postpone and IsItToEarlyToShowNews
 * share the PostponedUntil value.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;
using DorsaTia.Product;
using Microsoft.Win32;

namespace DorsaTia.UI.Common.News
{
    /// <summary>
    /// Reads the news (News.xml beside the update info: Id, Title, Message, FollowUpUrl) for this
    /// version. A news item is shown until it is marked as read; postponing hides news for a day.
    /// </summary>
    public class NewsReceiver
    {
        /// <summary>
        /// The registry subkey is opened under HKEY_CURRENT_USER by both ReadValue and WriteValue.
        /// </summary>
        private const string RegistryNews = ProductInfo.RegistryDesktop + @"\News";
        private const int PostponeDays = 1;

        private readonly Version applicationVersion;
        /// <summary>
        /// Null until CheckForNewsAsync reads an Id. MarkAsRead depends on this value.
        /// </summary>
        private string newsId;

        public NewsReceiver(Version applicationVersion)
        {
            this.applicationVersion = applicationVersion;
        }

        public string Title { get; private set; }

        public string Message { get; private set; }

        public string FollowUpUrl { get; private set; }

        public bool IsItToEarlyToShowNews
        {
            get
            {
                DateTime postponedUntil;
                // A missing key, a missing value or unparsable text gives false, so news may be
                // shown. RoundtripKind keeps the UTC kind of the "o" text, which makes the
                // comparison with UtcNow consistent.
                return DateTime.TryParse(ReadValue("PostponedUntil"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out postponedUntil)
                    && postponedUntil > DateTime.UtcNow;
            }
        }

        /// <summary>
        /// True when there is a news item that has not been marked as read.
        /// </summary>
        public async Task<bool> CheckForNewsAsync()
        {
            XDocument news;
            try
            {
                var url = new Uri(new Uri(ProductInfo.AutoUpdateInfoUrl), "News.xml?version=" + applicationVersion);
                using (var client = new HttpClient())
                    news = XDocument.Parse(await client.GetStringAsync(url));
            }
            catch (Exception)
            {
                // Network and XML errors both count as no news. The properties keep whatever
                // values they had before.
                return false;
            }

            // Descendants searches the whole document at any depth. Casting a missing element to
            // string gives null.
            newsId = (string)news.Descendants("Id").FirstOrDefault();
            Title = (string)news.Descendants("Title").FirstOrDefault();
            Message = (string)news.Descendants("Message").FirstOrDefault();
            FollowUpUrl = (string)news.Descendants("FollowUpUrl").FirstOrDefault();
            // An absent or empty Id, or an Id equal to the stored LastReadId, means there is
            // nothing to show.
            return !string.IsNullOrEmpty(newsId) && newsId != ReadValue("LastReadId");
        }

        public void MarkAsRead()
        {
            if (!string.IsNullOrEmpty(newsId))
                WriteValue("LastReadId", newsId);
        }

        public void Postpone()
        {
            WriteValue("PostponedUntil", DateTime.UtcNow.AddDays(PostponeDays).ToString("o", CultureInfo.InvariantCulture));
        }

        private static string ReadValue(string name)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(RegistryNews))
                return key?.GetValue(name) as string;
        }

        private static void WriteValue(string name, string value)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(RegistryNews))
                key.SetValue(name, value);
        }
    }
}

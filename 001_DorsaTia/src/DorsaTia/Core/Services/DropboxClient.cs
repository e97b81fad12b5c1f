using System.Threading.Tasks;
using DropNetRT;
using DropNetRT.Exceptions;
using DropNetRT.Models;

namespace DorsaTia.Core.Services
{
    /// <summary>
    /// Wraps a DropNetRT client, with or without the user's saved token and secret.
    /// </summary>
    public class DropboxClient
    {
        private readonly DropNetClient client;

        public DropboxClient(string appKey, string appSecret)
        {
            client = new DropNetClient(appKey, appSecret);
        }

        public DropboxClient(string appKey, string appSecret, string token, string secret)
        {
            client = new DropNetClient(appKey, appSecret, token, secret);
        }

        public void SetUseSandbox(bool useSandbox)
        {
            client.UseSandbox = useSandbox;
        }

        /// <summary>
        /// The user's login: the saved one, else the access token for an authorized request
        /// token. Null when Dropbox gives none.
        /// </summary>
        public async Task<UserLogin> GetTokenAsync()
        {
            if (!LoginChecker.IsInvalid(client.UserLogin)) return client.UserLogin;

            try
            {
                client.UserLogin = await client.GetAccessToken();
                return client.UserLogin;
            }
            catch (DropboxException)
            {
                return null;
            }
        }

        public Task GetAccountInfoAsync()
        {
            return client.GetAccountInfo();
        }

        public DropNetClient GetClient()
        {
            return client;
        }
    }
}

// Stand-in for DropNetRT (not served here): the Dropbox client keeps the user login it is given; every call to Dropbox fails as offline.
using System.Threading.Tasks;
using DropNetRT.Exceptions;
using DropNetRT.Models;

namespace DropNetRT
{
    public class DropNetClient
    {
        public DropNetClient(string appKey, string appSecret)
        {
        }

        public DropNetClient(string appKey, string appSecret, string userToken, string userSecret)
        {
            this.UserLogin = new UserLogin { Token = userToken, Secret = userSecret };
        }

        public UserLogin UserLogin { get; set; }

        public bool UseSandbox { get; set; }

        public Task<UserLogin> GetAccessToken()
        {
            return Offline<UserLogin>();
        }

        public Task GetAccountInfo()
        {
            return Offline<object>();
        }

        public Task DisableAccessToken()
        {
            return Offline<object>();
        }

        private static Task<T> Offline<T>()
        {
            return Task.FromException<T>(new DropboxException("Dropbox cannot be reached: this build has no network client."));
        }
    }
}

namespace DropNetRT.Models
{
    public class UserLogin
    {
        public string Token { get; set; }

        public string Secret { get; set; }
    }
}

namespace DropNetRT.Exceptions
{
    using System;

    public class DropboxException : Exception
    {
        public DropboxException(string message) : base(message)
        {
        }
    }
}

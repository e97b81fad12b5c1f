using DropNetRT.Models;

namespace DorsaTia.Core.Services
{
    public static class LoginChecker
    {
        /// <summary>
        /// A Dropbox login is usable only with both a token and a secret.
        /// </summary>
        public static bool IsInvalid(UserLogin userLogin)
        {
            return userLogin == null || string.IsNullOrEmpty(userLogin.Token) || string.IsNullOrEmpty(userLogin.Secret);
        }
    }
}

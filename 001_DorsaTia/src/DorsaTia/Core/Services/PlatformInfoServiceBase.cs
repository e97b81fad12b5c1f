using System;
using System.Security.Cryptography;
using System.Text;

namespace DorsaTia.Core.Services
{
    public abstract class PlatformInfoServiceBase
    {
        public abstract bool HasDropboxClientRunning { get; }

        /// <summary>
        /// The same id on every run for one user on one computer, without naming either.
        /// </summary>
        public string AnonymousClientId
        {
            get
            {
                using (var md5 = MD5.Create())
                {
                    var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "\\" + Environment.UserName));
                    return new Guid(hash).ToString();
                }
            }
        }
    }
}

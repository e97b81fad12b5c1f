using System;
using System.Threading.Tasks;

namespace DorsaTia.Core.Services
{
    public interface IUserInteractionExService
    {
        void AlertError(string message, Action done = null, string title = "", string errorDetails = "", string okButton = "OK");
        Task AlertErrorAsync(string message, string title = "", string errorDetails = "", string okButton = "OK");
    }
}

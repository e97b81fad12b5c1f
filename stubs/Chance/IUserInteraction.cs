// Stand-in for Chance.MvvmCross.Plugins.UserInteraction (not served here): the alert contract the program implements.
using System.Threading.Tasks;

namespace Chance.MvvmCross.Plugins.UserInteraction
{
    public interface IUserInteraction
    {
        Task AlertAsync(string message, string title = "", string okButton = "OK");
    }
}

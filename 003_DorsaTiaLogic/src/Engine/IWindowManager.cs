/*
 * Declares the ActiveAppChanged event, which the model subscribes to in its constructor, and calls
 * to get and reactivate the last active app.
 */
namespace DorsaTia.Logic.Engine
{
    public delegate void ActiveAppChangedEventHandler(object sender, ActiveAppChangedEventArgs e);

    public interface IWindowManager
    {
        event ActiveAppChangedEventHandler ActiveAppChanged;

        string GetLastActiveApp();

        void ReactivateLastActiveApp();
    }
}

// Stand-in for BugSense (not served here): passes on the application's unhandled dispatcher exceptions.
using System.Windows;
using System.Windows.Threading;

namespace BugSense.Model
{
    public class ExceptionManager
    {
        public ExceptionManager(Application application)
        {
            application.DispatcherUnhandledException += (s, e) => this.DispatcherUnhandledException?.Invoke(s, e);
        }

        public event DispatcherUnhandledExceptionEventHandler DispatcherUnhandledException;
    }
}

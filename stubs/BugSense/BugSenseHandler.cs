// Stand-in for BugSense (not served here): crash reports are appended to the session's log file; nothing is sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using BugSense.Model;

namespace BugSense
{
    public sealed class BugSenseHandler
    {
        private readonly List<string> breadCrumbs = new List<string>();
        private readonly object sync = new object();
        private string logFilePath;

        private BugSenseHandler()
        {
        }

        public static BugSenseHandler Instance { get; } = new BugSenseHandler();

        public string UserIdentifier { get; set; }

        public string AppVersion
        {
            get { return Assembly.GetEntryAssembly()?.GetName().Version?.ToString(); }
        }

        /// <summary>Starts a session: unhandled exceptions seen by the manager and sent exceptions go to the log file.</summary>
        public void InitAndStartSession(ExceptionManager exceptionManager, string apiKey, string logFilePath)
        {
            this.logFilePath = Path.GetFullPath(logFilePath);
            exceptionManager.DispatcherUnhandledException += (s, e) => this.WriteReport(e.Exception, "Unhandled", null);
        }

        public void LeaveBreadCrumb(string breadCrumb)
        {
            lock (this.sync)
                this.breadCrumbs.Add(breadCrumb);
        }

        public Task SendExceptionAsync(Exception exception, string key = null, string value = null)
        {
            return Task.Run(() => this.WriteReport(exception, key, value));
        }

        /// <summary>Writes one report with the breadcrumbs left since the last one.</summary>
        private void WriteReport(Exception exception, string key, string value)
        {
            if (this.logFilePath == null)
                throw new InvalidOperationException("No BugSense session was started.");

            lock (this.sync)
            {
                var report = new StringBuilder();
                report.AppendLine("---- " + DateTime.UtcNow.ToString("o") + " version " + this.AppVersion + " user " + this.UserIdentifier);
                if (key != null || value != null)
                    report.AppendLine(key + ": " + value);
                foreach (var breadCrumb in this.breadCrumbs)
                    report.AppendLine("crumb: " + breadCrumb);
                report.AppendLine(exception?.ToString());
                this.breadCrumbs.Clear();
                Directory.CreateDirectory(Path.GetDirectoryName(this.logFilePath));
                File.AppendAllText(this.logFilePath, report.ToString());
            }
        }
    }
}

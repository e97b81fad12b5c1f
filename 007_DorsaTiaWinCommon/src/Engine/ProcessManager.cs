/*
 * Forcibly ends every running process whose name starts with a fixed prefix.
 */
using System;
using System.Diagnostics;
using System.Linq;

namespace DorsaTia.Win.Common.Engine
{
    public static class ProcessManager
    {
        public static void KillDorsaTiaModern()
        {
            var procArray = Process.GetProcesses();

            // Any process whose name merely begins with this text also matches; Kill terminates
            // each one at once.
            foreach (var process in procArray.Where(e => e.ProcessName.StartsWith("DorsaTia.Modern")))
            {
                process.Kill();
            }
        }
    }
}

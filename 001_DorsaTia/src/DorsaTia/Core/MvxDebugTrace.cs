/*
 * Sends MvvmCross trace output to Debug.WriteLine as "tag: level: message", which appears only in
 * debug builds.
 */
using System.Diagnostics;
using MvvmCross.Platform.Platform;

namespace DorsaTia.Core
{
    public class MvxDebugTrace : IMvxTrace
    {
        public void Trace(MvxTraceLevel level, string tag, string message)
        {
            Debug.WriteLine(tag + ": " + level + ": " + message);
        }
    }
}

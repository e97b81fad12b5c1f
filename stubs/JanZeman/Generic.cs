// Stand-in for the JanZeman helper library (not served here): its Generic namespaces.
using System;
using System.Threading.Tasks;

namespace JanZeman.Com.Generic.System
{
    public static class DateTimeExtensions
    {
        /// <summary>Time since 1970-01-01 UTC, in seconds or milliseconds; local and unspecified times are converted to UTC.</summary>
        public static long ToUnixTimestamp(this DateTime time, bool inMilliseconds)
        {
            var elapsed = time.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return (long)(inMilliseconds ? elapsed.TotalMilliseconds : elapsed.TotalSeconds);
        }
    }
}

namespace JanZeman.Com.Generic.System.IO
{
    public static class PathExtensions
    {
        public static bool IsWindowsDiskFull(this Exception exception)
        {
            return JanZeman.Com.System.ExceptionExtensions.IsWindowsDiskFull(exception);
        }
    }
}

namespace JanZeman.Com.Generic.System.Threading.Tasks
{
    public static class TaskExt
    {
        public static void FireAndForget(this Task task, Action<Exception> onError)
        {
            JanZeman.Com.System.Threading.Tasks.TaskExt.FireAndForget(task, onError);
        }
    }
}

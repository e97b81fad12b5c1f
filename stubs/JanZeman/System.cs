// Stand-in for the JanZeman (alias PeltaTia) helper library (not served here): exception, string, time and dispose helpers.
using System;

namespace JanZeman.Com.System
{
    public static class ExceptionExtensions
    {
        /// <summary>True when the exception or one of its inner exceptions is a T.</summary>
        public static bool Is<T>(this Exception exception) where T : Exception
        {
            return exception.As<T>() != null;
        }

        /// <summary>The exception or its first inner exception that is a T; otherwise null.</summary>
        public static T As<T>(this Exception exception) where T : Exception
        {
            for (var current = exception; current != null; current = current.InnerException)
            {
                if (current is T found)
                    return found;
            }
            return null;
        }

        /// <summary>Report text: types, messages and stack traces of the exception and its inner exceptions.</summary>
        public static string Exploit(this Exception exception)
        {
            return exception == null ? string.Empty : exception.ToString();
        }

        /// <summary>True when the exception or an inner one carries ERROR_HANDLE_DISK_FULL or ERROR_DISK_FULL.</summary>
        public static bool IsWindowsDiskFull(this Exception exception)
        {
            for (var current = exception; current != null; current = current.InnerException)
            {
                if (current.HResult == unchecked((int)0x80070027) || current.HResult == unchecked((int)0x80070070))
                    return true;
            }
            return false;
        }
    }

    public static class StringExtensions
    {
        public static bool Contains(this string source, string value, StringComparison comparisonType)
        {
            return source.IndexOf(value, comparisonType) >= 0;
        }

        public static string UppercaseFirst(this string text)
        {
            return string.IsNullOrEmpty(text) ? text : char.ToUpper(text[0]) + text.Substring(1);
        }
    }

    public static class DateTimeExtensions
    {
        /// <summary>Seconds since 1970-01-01 UTC.</summary>
        public static long ToUnixTimestamp(this DateTime time)
        {
            return JanZeman.Com.Generic.System.DateTimeExtensions.ToUnixTimestamp(time, false);
        }
    }

    public static class DisposableExtensions
    {
        /// <summary>Disposes, ignoring a null object and any exception from Dispose.</summary>
        public static void SafeDispose(this IDisposable disposable)
        {
            if (disposable == null)
                return;
            try
            {
                disposable.Dispose();
            }
            catch (Exception)
            {
            }
        }
    }
}

namespace JanZeman.Com.System.Threading.Tasks
{
    using global::System.Threading.Tasks;

    public static class TaskExt
    {
        public static Task Empty { get; } = Task.FromResult(true);

        /// <summary>Lets the task run on; a failure goes to onError (when given) and is observed.</summary>
        public static void FireAndForget(this Task task, Action<Exception> onError)
        {
            task.ContinueWith(t =>
            {
                var exception = t.Exception.InnerExceptions.Count == 1 ? t.Exception.InnerException : t.Exception;
                onError?.Invoke(exception);
            }, TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}

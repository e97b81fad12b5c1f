/*
 * Runs a delegate repeatedly until it succeeds or a rethrow evaluator says to stop, pausing
 * between attempts for as long as a sleep evaluator returns. All three entry points share one
 * loop: the counter starts at 1, and each failure calls the per-attempt callback, asks the rethrow
 * evaluator, then sleeps and increments. Null evaluators fall back to static defaults set in the
 * type initializer. When the loop gives up, either the all-failed callback runs and the call ends
 * normally, or the last exception is rethrown.
 */
using System;
using System.Threading.Tasks;

namespace DorsaTia.Logic.Retry
{
    public static class Retryable
    {
        public const int DefaultRethrowAttempts = 3;
        public const int DefaultSleepMilliseconds = 50;

        private static IRethrowEvaluator rethrowEvaluator;
        private static ISleepEvaluator sleepEvaluator;

        /// <summary>
        /// Gives up when the counter reaches 3, so by default an operation is attempted three times
        /// with two pauses between attempts.
        /// </summary>
        private static Func<int, Exception, bool> rethrowFunction = (retryCount, exeception) => retryCount == DefaultRethrowAttempts;
        
        static Retryable()
        {
            SetDefaultRethrowEvaluator(new CustomRethrowEvaluator(rethrowFunction));
            // With a 50 ms minimum, the default pauses are 51–54 ms after the first failure and
            // 54–59 ms after the second.
            SetDefaultSleepEvaluator(new RandomExponentialSleepEvaluator(DefaultSleepMilliseconds));
        }

        private static IRethrowEvaluator GetDefaultRethrowEvaluator()
        {
            return rethrowEvaluator;
        }

        private static void SetDefaultRethrowEvaluator(IRethrowEvaluator defaultRethrowEvaluator)
        {
            rethrowEvaluator = defaultRethrowEvaluator;
        }

        private static ISleepEvaluator GetDefaultSleepEvaluator()
        {
            return sleepEvaluator;
        }

        private static void SetDefaultSleepEvaluator(ISleepEvaluator defaultSleepEvaluator)
        {
            sleepEvaluator = defaultSleepEvaluator;
        }

        public static void RetryAction(
            Action action,
            IRethrowEvaluator rethrowEvaluator = null,
            ISleepEvaluator sleepEvaluator = null,
            Action onAttemptFailedAction = null,
            Action onAllAttemptsFailedAction = null)
        {
            if (action == null) throw new ArgumentNullException("action");

            // Null arguments fall back to the shared defaults set in the static constructor.
            if (rethrowEvaluator == null) rethrowEvaluator = GetDefaultRethrowEvaluator();
            if (sleepEvaluator == null) sleepEvaluator = GetDefaultSleepEvaluator();

            int retryCount = 1;
            while (true)
            {
                try
                {
                    action.Invoke();
                    break;
                }
                catch (Exception exception)
                {
                    // Fires for every failed attempt, including the last one, because it runs
                    // before the rethrow decision.
                    if (onAttemptFailedAction != null) onAttemptFailedAction.Invoke();
                    if (rethrowEvaluator.Rethrow(retryCount, exception))
                    {
                        if (onAllAttemptsFailedAction != null)
                        {
                            onAllAttemptsFailedAction();
                            break;
                        }
                        else
                        {
                            // A bare throw keeps the original stack trace of the failing call.
                            throw;
                        }
                    }

                    // Blocks the calling thread for the delay; Task.Delay treats -1 as an
                    // indefinite wait and rejects other negative values.
                    Task.Delay(sleepEvaluator.SleepMilliseconds(retryCount, exception)).Wait();
                }

                ++retryCount;
            }
        }

        public static TResult RetryFunc<TResult>(
            Func<TResult> function,
            IRethrowEvaluator rethrowEvaluator = null,
            ISleepEvaluator sleepEvaluator = null,
            Action onAttemptFailedAction = null,
            Action onAllAttemptsFailedAction = null)
        {
            if (function == null) throw new ArgumentNullException("function");

            if (rethrowEvaluator == null) rethrowEvaluator = GetDefaultRethrowEvaluator();
            if (sleepEvaluator == null) sleepEvaluator = GetDefaultSleepEvaluator();

            int retryCount = 1;
            while (true)
            {
                try
                {
                    return function();
                }
                catch (Exception exception)
                {
                    if (onAttemptFailedAction != null) onAttemptFailedAction.Invoke();
                    if (rethrowEvaluator.Rethrow(retryCount, exception))
                    {
                        if (onAllAttemptsFailedAction != null)
                        {
                            onAllAttemptsFailedAction();
                            // The call then ends normally with default(TResult), which is null or
                            // zero, and a caller cannot tell it apart from a real result of that
                            // value.
                            return default(TResult);
                        }
                        else
                        {
                            throw;
                        }
                    }

                    Task.Delay(sleepEvaluator.SleepMilliseconds(retryCount, exception)).Wait();
                    ++retryCount;
                }
            }
        }

        public static async Task<TResult> RetryFuncAsync<TResult>(
            Func<Task<TResult>> functionAsync,
            IRethrowEvaluator rethrowEvaluator = null,
            ISleepEvaluator sleepEvaluator = null,
            Action onAttemptFailedAction = null,
            Action onAllAttemptsFailedAction = null)
        {
            if (functionAsync == null) throw new ArgumentNullException("functionAsync");

            if (rethrowEvaluator == null) rethrowEvaluator = GetDefaultRethrowEvaluator();
            if (sleepEvaluator == null) sleepEvaluator = GetDefaultSleepEvaluator();

            int retryCount = 1;
            // Carries the caught exception out of the catch block so the sleep evaluator still
            // receives it when the delay is awaited below.
            Exception toThrow;
            while (true)
            {
                try
                {
                    // The call sits inside try, so a delegate that throws before returning its
                    // task is retried just like a faulted task.
                    return await functionAsync();
                }
                catch (Exception exception)
                {
                    if (onAttemptFailedAction != null) onAttemptFailedAction.Invoke();
                    if (rethrowEvaluator.Rethrow(retryCount, exception))
                    {
                        if (onAllAttemptsFailedAction != null)
                        {
                            onAllAttemptsFailedAction();
                            break;
                        }
                        else
                        {
                            throw;
                        }
                    }

                    toThrow = exception;
                }

                // Reached only after a failure that was not final, so toThrow is always assigned
                // here; unlike the synchronous variants, this pause does not block a thread.
                await Task.Delay(sleepEvaluator.SleepMilliseconds(retryCount, toThrow));
                ++retryCount;
            }

            // Reached only through the break after the all-failed callback.
            return default(TResult);
        }
    }
}

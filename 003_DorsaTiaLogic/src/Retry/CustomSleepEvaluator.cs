/*
 * Adapts a caller-supplied delegate into an ISleepEvaluator: SleepMilliseconds passes the attempt
 * number and exception through and returns the delegate's delay, and a null delegate is rejected.
 */
using System;

namespace DorsaTia.Logic.Retry
{
    public class CustomSleepEvaluator : ISleepEvaluator
    {
        private readonly Func<int, Exception, int> function;

        public CustomSleepEvaluator(Func<int, Exception, int> function)
        {
            if (function == null) throw new ArgumentNullException("function");
            this.function = function;
        }

        public int SleepMilliseconds(int retryCount, Exception exception)
        {
            return this.function(retryCount, exception);
        }
    }
}

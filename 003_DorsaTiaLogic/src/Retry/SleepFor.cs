/*
 * Factory methods that build sleep evaluators for Retryable: a random quadratic backoff above a
 * minimum, a fixed delay that ignores the attempt and exception, or any caller delegate.
 */
using System;

namespace DorsaTia.Logic.Retry
{
    public static class SleepFor
    {
        public static ISleepEvaluator RandomExponential(int minimumDelay)
        {
            return new RandomExponentialSleepEvaluator(minimumDelay);
        }

        public static ISleepEvaluator Milliseconds(int milliseconds)
        {
            return new CustomSleepEvaluator((retryCount, exception) => milliseconds);
        }

        public static ISleepEvaluator Custom(Func<int, Exception, int> function)
        {
            return new CustomSleepEvaluator(function);
        }
    }
}

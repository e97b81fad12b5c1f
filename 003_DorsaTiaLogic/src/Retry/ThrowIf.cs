/*
 * Factory members that build rethrow evaluators, which decide when Retryable stops retrying;
 * Always gives up at the first failure.
 */
using System;

namespace DorsaTia.Logic.Retry
{
    public static class ThrowIf
    {
        public static IRethrowEvaluator Custom(Func<int, Exception, bool> function)
        {
            return new CustomRethrowEvaluator(function);
        }

        public static IRethrowEvaluator RetryCountIs(int retryCount)
        {
            // Counting starts at 1, so RetryCountIs(1) makes no retries, and a value of 0 or less
            // never matches, so retries go on until success.
            return new CustomRethrowEvaluator((rC, e) => rC == retryCount);
        }

        private static Func<int, Exception, bool> always = (r, e) => true;
        public static IRethrowEvaluator Always
        {
            get
            {
                return new CustomRethrowEvaluator(always);
            }
        }
    }
}

/*
 * Sleep evaluator whose delay grows quadratically with the attempt number, picked at random within
 * a band raised by a minimum.
 */
using System;

namespace DorsaTia.Logic.Retry
{
    public partial class RandomExponentialSleepEvaluator : CustomSleepEvaluator
    {
        public RandomExponentialSleepEvaluator() : this(0) { }

        public RandomExponentialSleepEvaluator(int minimumDelay)
            : base((retryCount, exception) => GetRangeForRandom(retryCount, minimumDelay)) { }

        private static int GetRangeForRandom(int timingLevel, int minimumDelay)
        {
            Random random = new Random(Guid.NewGuid().GetHashCode());
            // Next excludes its upper bound, so the result runs from n² + min to (n + 1)² + min;
            // for n = 2 and min = 50 it lies between 54 and 59.
            return random.Next(
                (int)Math.Pow(timingLevel, 2) + minimumDelay,
                (int)Math.Pow(timingLevel + 1, 2) + 1 + minimumDelay);
        }
    }
}

/*
 * Wraps a caller-supplied delegate as an IRethrowEvaluator; Rethrow passes the attempt number and
 * exception straight to it, and a null delegate is rejected at construction.
 */
using System;

namespace DorsaTia.Logic.Retry
{
    public class CustomRethrowEvaluator : IRethrowEvaluator
    {
        private readonly Func<int, Exception, bool> function;

        public CustomRethrowEvaluator(Func<int, Exception, bool> function)
        {
            if (function == null) throw new ArgumentNullException("function");
            this.function = function;
        }

        public bool Rethrow(int retryCount, Exception exception)
        {
            return this.function(retryCount, exception);
        }
    }
}

namespace DorsaTia.Logic.Retry
{
  using System;

  /// <summary>
  /// An interface used to decide, if we should catch the exception/retry or if we should rethrow the exception.
  /// </summary>
  public interface IRethrowEvaluator
  {
    /// <summary>
    /// Checks the specified retry count.
    /// </summary>
    /// <param name="retryCount">The retry count.</param>
    /// <param name="exception">The exception.</param>
    /// <returns>
    /// True if we should rethrow; false to repeat.
    /// </returns>
    bool Rethrow(int retryCount, Exception exception);
  }
}

namespace DorsaTia.Logic.Retry
{
  using System;

  /// <summary>
  /// Class to determine how long we should sleep between retries.
  /// </summary>
  public interface ISleepEvaluator
  {
    /// <summary>
    /// Gets the time to sleep between retries.
    /// </summary>
    /// <param name="retryCount">The retry count.</param>
    /// <param name="exception">The exception.</param>
    /// <returns>
    /// The amount of milliseconds to sleep.
    /// </returns>
    int SleepMilliseconds(int retryCount, Exception exception);
  }
}

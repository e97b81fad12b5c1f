namespace DorsaTia.Logic.Managers
{
  /// <summary>
  /// A class to manage the application license
  /// </summary>
  public interface ILicenseManager
  {
    /// <summary>
    /// Gets a value indicating whether this instance is licensed.
    /// </summary>
    bool IsLicensed { get; }

    /// <summary>
    /// Gets a value indicating whether this instance is still in trial state.
    /// </summary>
    bool IsTrial { get; }

    /// <summary>
    /// Gets the approximate remaining trial days.
    /// </summary>
    int RemainingTrialDays { get; }
  }
}

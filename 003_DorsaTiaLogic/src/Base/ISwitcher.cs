namespace DorsaTia.Logic.Base
{
    /// <summary>
    /// A control that can be switched on or off from code.
    /// </summary>
    public interface ISwitcher
    {
        object Tag { get; }

        void Switch(bool? on = null);
    }
}

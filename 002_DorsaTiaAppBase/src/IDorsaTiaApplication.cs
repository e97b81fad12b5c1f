namespace DorsaTia.AppBase
{
    /// <summary>
    /// The running program, as handed to the analytics reporter when it starts.
    /// </summary>
    public interface IDorsaTiaApplication
    {
    }
}

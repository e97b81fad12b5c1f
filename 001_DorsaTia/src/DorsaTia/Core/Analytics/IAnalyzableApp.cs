using DorsaTia.AppBase;

namespace DorsaTia.Core.Analytics
{
    /// <summary>
    /// An application that analytics can be started for.
    /// </summary>
    public interface IAnalyzableApp : IDorsaTiaApplication
    {
    }
}

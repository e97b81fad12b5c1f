/*
 * Delegate for events with ActiveAppChangedEventArgs, such as WindowServiceBase.TargetAppChanged.
 */
using DorsaTia.Logic.Engine;

namespace DorsaTia.Core.Services
{
    public delegate void TargetAppChangedEventHandler(object sender, ActiveAppChangedEventArgs e);
}

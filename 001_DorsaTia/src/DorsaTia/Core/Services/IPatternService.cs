/*
 * Opens a dialog to edit a timestamp or GUID pattern; the pattern argument may be left null, and
 * the dialog returns a typed pattern.
 */
using DorsaTia.Logic.Base;
using DorsaTia.Logic.Guids;
using DorsaTia.Logic.Timestamps;

namespace DorsaTia.Core.Services
{
    public interface IPatternService
    {
        ITimestampPattern ShowEditTimestampPatternDialog(IPattern timestampPattern = null);
        IGuidPattern ShowEditGuidPatternDialog(IPattern guidPattern = null);
    }
}

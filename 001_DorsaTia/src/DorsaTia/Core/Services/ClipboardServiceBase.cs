/*
 * Base for clipboard services: Id comes from the machine name, and three factory methods build
 * sample data, a Unicode text clip, a timestamp pattern entry and a GUID pattern entry, each
 * tagged with the platform string.
 */
using System;
using DorsaTia.Core.Data;
using DorsaTia.Logic.Base;
using DorsaTia.Logic.Guids;
using DorsaTia.Logic.Timestamps;
using DorsaTia.Logic.Types;

namespace DorsaTia.Core.Services
{
    /// <summary>
    /// Id names this computer's clipboard. The fake items are samples made for the given platform.
    /// </summary>
    public abstract class ClipboardServiceBase
    {
        public string Id
        {
            // Read from the environment on each access, not cached.
            get { return Environment.MachineName; }
        }

        public IClip CreateFakeClip(string platform)
        {
            // Example: platform "Windows" gives the text "Sample clip copied on Windows", with the
            // platform also passed as the clip's third argument.
            return new ClipText(ClipBoardUtils.DataFormatUnicode, new StringDorsaTia("Sample clip copied on " + platform), platform);
        }

        public TimestampPatternEntry CreateFakeTimestampPattern(string platform)
        {
            return new TimestampPatternEntry(new TimestampPattern("yyyy-MM-dd HH:mm:ss", platform), null);
        }

        public GuidPatternEntry CreateFakeGuidPattern(string platform)
        {
            // Uses GuidPattern.NormalGuidPattern and, as for the timestamp sample, a null
            // LookForward.
            return new GuidPatternEntry(new GuidPattern(GuidPattern.NormalGuidPattern, platform), null);
        }
    }
}

/*
 * Async clipboard access: switch it on or off, read or write an IClip, clear it, plus events for
 * content changes and for switching off. WriteClipToClipboardAsync takes fireClipboardChanged,
 * true by default, and the Create methods return fake clips and patterns for a platform name.
 */
using System;
using System.Threading.Tasks;
using DorsaTia.Core.Data;
using DorsaTia.Logic.Base;
using DorsaTia.Logic.Engine;

namespace DorsaTia.Core.Services
{
    public interface IClipboardService
    {
        event ClipboardContentChangedEventHandler ClipboardContentChanged;
        event EventHandler SwitchedOff;

        string Id { get; }

        Task SwitchAsync(bool on);
        Task<IClip> ReadClipFromClipboardAsync();
        Task WriteClipToClipboardAsync(IClip clip, bool fireClipboardChanged = true);
        Task ClearClipboardAsync();
        IClip CreateFakeClip(string platform);
        TimestampPatternEntry CreateFakeTimestampPattern(string platform);
        GuidPatternEntry CreateFakeGuidPattern(string platform);
    }
}

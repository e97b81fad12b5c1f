/*
 * Declares the clipboard access the model needs: reading the clipboard as a clip, writing a clip
 * back, clearing, and switching monitoring. It raises ClipboardContentChanged when the content
 * changes. The model hands its timestamp patterns over through RegisteredTimestampPatterns.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DorsaTia.Logic.Base;
using DorsaTia.Logic.Timestamps;

namespace DorsaTia.Logic.Engine
{
    public delegate void ClipboardContentChangedEventHandler(object sender, ClipboardContentChangedEventArgs e);

    public interface IClipboardManager
    {
        event ClipboardContentChangedEventHandler ClipboardContentChanged;

        ICollection<ITimestampPattern> RegisteredTimestampPatterns { get; set; }

        bool IgnoreNextClip { get; set; }

        bool AutoMonitoring { get; set; }

        bool TemporaryAllowAutoMonitoring { get; set; }

        Task SwitchAsync(bool on);

        Task<IClip> ReadClipFromClipboardAsync(bool simulated = false);

        Task WriteClipToClipboardAsync(IClip clip, bool hidden = false);

        void ClearClipboard();

        Task SimulateClipboardContentChangedAsync();
    }
}

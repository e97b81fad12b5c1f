/*
 * Desktop clipboard service that hands reading, writing, clearing and switching on or off to a
 * ClipboardManager it creates and owns. The manager's content-change event is raised again as this
 * service's ClipboardContentChanged, with this service as sender, so subscribers never deal with
 * the manager. Id and the fake clip and pattern factories come from ClipboardServiceBase through
 * explicit interface members.
 */
#region

using System;
using System.Threading.Tasks;
using System.Windows;
using DorsaTia.Logic.Base;
using DorsaTia.Core.Data;
using DorsaTia.Logic.Engine;
using DorsaTia.Core.Services;
using DorsaTia.Win.Common.Engine;
using JanZeman.Com.System.Threading.Tasks;

#endregion

namespace DorsaTia.Windows.Desktop.Services
{
    public class ClipboardDesktopService :
        ClipboardServiceBase, IClipboardService
    {
        private readonly ClipboardManager clipboardManager;

        public event ClipboardContentChangedEventHandler ClipboardContentChanged;
        public event EventHandler SwitchedOff;

        public ClipboardDesktopService(IImageService imageService, IIconService iconService, ISettingsService settings, ILimitationService limitationService)
        {
            clipboardManager = new ClipboardManager();
            // Subscribing once, in the constructor, means change notifications flow from the
            // moment the service exists; no code here unsubscribes, so the manager stays tied to
            // this service.
            clipboardManager.ClipboardContentChanged += OnClipboardContentChanged;
        }

        public Task SwitchAsync(bool on)
        {
            if (SwitchedOff != null)
            {
                SwitchedOff(this, EventArgs.Empty);
            }
            return clipboardManager.SwitchAsync(on);
        }

        public Task<IClip> ReadClipFromClipboardAsync()
        {
            return clipboardManager.ReadClipFromClipboardAsync();
        }

        public Task WriteClipToClipboardAsync(IClip clip, bool fireClipboardChanged = true)
        {
            // The manager's second argument has the opposite sense: fireClipboardChanged true
            // passes false, and false passes true.
            return clipboardManager.WriteClipToClipboardAsync(clip, !fireClipboardChanged);
        }

        public Task ClearClipboardAsync()
        {
            clipboardManager.ClearClipboard();
            // ClearClipboard runs synchronously before TaskExt.Empty is returned to satisfy the
            // Task-returning signature.
            return TaskExt.Empty;
        }

        private void OnClipboardContentChanged(object sender, ClipboardContentChangedEventArgs clipboardContentChangedEventArgs)
        {
            var clip = clipboardContentChangedEventArgs.Clip;

            if (ClipboardContentChanged != null)
            {
                // A new args object wraps the same clip, so the event carries this service rather
                // than the manager as sender.
                ClipboardContentChanged(this, new ClipboardContentChangedEventArgs(clip));
            }
        }

        #region Explicit implementation of interface members

        string IClipboardService.Id { get { return base.Id; } }
        IClip IClipboardService.CreateFakeClip(string platform) { return base.CreateFakeClip(platform); }
        TimestampPatternEntry IClipboardService.CreateFakeTimestampPattern(string platform) { return base.CreateFakeTimestampPattern(platform); }
        GuidPatternEntry IClipboardService.CreateFakeGuidPattern(string platform) { return base.CreateFakeGuidPattern(platform); }

        #endregion
    }
}

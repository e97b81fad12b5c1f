/*
 * Watches the Windows clipboard through a hidden viewer window joined to the clipboard viewer
 * chain, turns each change into a clip, and raises ClipboardContentChanged for subscribers.
 * SwitchAsync either creates the window and registers it, or unregisters it and destroys it. The
 * window's Changed event drives w_ClipboardChanged, which reads through ReadClipFromClipboardAsync
 * and drops repeats of the last raised clip. WriteClipToClipboardAsync records what it writes, so
 * a later read of the same content keeps that clip's creation time and favorite flag. While
 * active, a five-minute timer leaves and rejoins the chain, and _locked makes reads and writes do
 * nothing during that step.
 */
namespace DorsaTia.Win.Common.Engine
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using DorsaTia.AppBase.Patterns;
    using Common.Native;
    using Logic.Base;
    using Logic.Engine;
    using Logic.Exceptions;
    using Logic.Retry;
    using Logic.Timestamps;
    using Logic.Types;


    public class ClipboardManager : ClipboardManagerBase, IClipboardManager
    {
        /// <summary>
        /// Returned by GetStringManualModeInfoLong for the base class.
        /// </summary>
        protected const string ManualModeInfoLong = "to see/collect the clipboard content.";
        private readonly Form _form;
        private readonly IImageManager _imageManager;
        /// <summary>
        /// Zero means no viewer window exists, and w_ActivateObservation refuses to register while
        /// it is zero.
        /// </summary>
        private IntPtr _viewerHandle = IntPtr.Zero;
        private ClipboardViewerWindow _viewerWindow;
        /// <summary>
        /// Last clip raised by w_ClipboardChanged; a new clip equal to it is not raised again.
        /// </summary>
        private IClip _lastClip;
        /// <summary>
        /// Last clip passed to WriteClipToClipboardAsync; a read clip equal to it takes over its
        /// CreatedUtc and IsFavorite and passes the manual-mode filter.
        /// </summary>
        private IClip _lastClipboardClip;
        /// <summary>
        /// True only while w_ReinitializeObservation runs; reads return null and writes return at
        /// once meanwhile.
        /// </summary>
        private bool _locked;
        private ClipboardContentChangedEventHandler _clipboardContentChanged;
        /// <summary>
        /// Swallows exactly one change notification; w_ClipboardChanged resets it when it does so.
        /// </summary>
        private bool _ignoreNextClip;
        private bool _autoMonitoring;
        private bool _temporaryAllowAutoMonitoring;
        private bool _active;

        /// <summary>
        /// Implements the <see cref="IClipboardManager"/> interface.
        /// </summary>
        public ClipboardManager()
        {
            _form = new Form();
            _imageManager = IocContainer.Instance.Resolve<IImageManager>();

            // 5 * 60 * 1000 = 300000 ms, so the chain is rebuilt every five minutes; the timer is
            // kept alive only by its own registration, not by a field.
            var timer = new System.Windows.Forms.Timer
            {
                Interval = (5 * 60) * 1000,
            };
            timer.Tick += w_ReinitializeTimer_Tick;
            timer.Start();
        }

        /// <summary>
        /// Event raised of the clipboard content changed.
        /// </summary>
        public event ClipboardContentChangedEventHandler ClipboardContentChanged
        {
            // Lock-free subscribe: CompareExchange stores the combined delegate only if the field
            // still holds the value just read, otherwise the loop retries with the newer value, so
            // concurrent subscribers are not lost.
            add
            {
                ClipboardContentChangedEventHandler xHandler = _clipboardContentChanged;
                ClipboardContentChangedEventHandler xAssumed;
                do
                {
                    xAssumed = xHandler;
                    ClipboardContentChangedEventHandler xNewHandler = (ClipboardContentChangedEventHandler)Delegate.Combine(xAssumed, value);
                    xHandler = Interlocked.CompareExchange(ref _clipboardContentChanged, xNewHandler, xAssumed);
                }
                while (xHandler != xAssumed);
            }
            // Same retry loop with Delegate.Remove; removing a handler that was never added leaves
            // the list unchanged.
            remove
            {
                ClipboardContentChangedEventHandler xHandler = _clipboardContentChanged;
                ClipboardContentChangedEventHandler xAssumed;
                do
                {
                    xAssumed = xHandler;
                    ClipboardContentChangedEventHandler xNewHandler = (ClipboardContentChangedEventHandler)Delegate.Remove(xAssumed, value);
                    xHandler = Interlocked.CompareExchange(ref _clipboardContentChanged, xNewHandler, xAssumed);
                }
                while (xHandler != xAssumed);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [ignore next clip].
        /// </summary>
        /// <value><c>true</c> if [ignore next clip]; otherwise, <c>false</c>.</value>
        public bool IgnoreNextClip
        {
            get
            {
                return _ignoreNextClip;
            }
            set
            {
                _ignoreNextClip = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is auto monitoring.
        /// </summary>
        /// <value><c>true</c> if this instance is auto monitoring; otherwise, <c>false</c>.</value>
        public bool AutoMonitoring
        {
            get
            {
                return _autoMonitoring;
            }
            set
            {
                _autoMonitoring = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [temporary allow auto monitoring].
        /// </summary>
        /// <value><c>true</c> if [temporary allow auto monitoring]; otherwise, <c>false</c>.</value>
        public bool TemporaryAllowAutoMonitoring
        {
            get
            {
                return _temporaryAllowAutoMonitoring;
            }
            set
            {
                _temporaryAllowAutoMonitoring = value;
            }
        }

        /// <summary>
        /// Determines whether the <see cref="ClipboardManager"/> if active.
        /// </summary>
        /// <value><c>true</c> if [is active]; otherwise, <c>false</c>.</value>
        public bool Active
        {
            get
            {
                return _active;
            }
        }

        /// <summary>
        /// The only writer of _active: set true after a successful registration and false after
        /// removal.
        /// </summary>
        private void w_SetActive(bool pActive)
        {
            _active = pActive;
        }

        /// <summary>
        /// Switches the observation on/off asynchron.
        /// </summary>
        /// <param name="on">if set to <c>true</c> [on]; otherwise stop observation.</param>
        /// <returns>The task..</returns>
        public async Task SwitchAsync(bool on)
        {
            // The window must exist first, because registering throws while _viewerHandle is
            // zero.
            // The current content is then raised once so subscribers see it without waiting for a
            // change.
            if (on)
            {
                this.w_CreateViewerWindow();
                this.w_ActivateObservation();
                // The initial event may carry null when the manager is locked or no data object
                // could be read.
                var clip = await this.ReadClipFromClipboardAsync();
                if (this._clipboardContentChanged != null)
                {
                    this._clipboardContentChanged(this, new ClipboardContentChangedEventArgs(clip));
                }
            }
            else
            {
                // Leave the chain while _viewerWindow still holds both handles, then destroy the
                // window.
                this.w_RemoveObservation();
                this.w_DestroyViewerWindow();
            }
        }

        /// <summary>
        /// Reads the current clip from the clipboard.
        /// </summary>
        /// <param name="simulated">if set to <c>true</c> [simulated].</param>
        /// <returns>Task.</returns>
        public async Task<IClip> ReadClipFromClipboardAsync(bool simulated = false)
        {
            // Null means "nothing read"; callers such as w_ClipboardChanged skip it.
            if (this._locked)
            {
                return null;
            }

            IClip clip = null;
            var dataObject = w_ReadClipboardData();
            if (dataObject == null)
            {
                return null;
            }

            // A clipboard with no formats gives ClipEmpty, which differs from null (no data
            // object) and ClipUnsupported (unknown formats).
            if (dataObject.GetFormats().Length == 0)
            {
                return new ClipEmpty();
            }
            
            // Text is checked before UnicodeText, so plain Text wins when both are present; images
            // are only considered when no text is present.
            if (dataObject.GetDataPresent(DataFormats.Text))
            {
                var xText = (string)dataObject.GetData(DataFormats.Text);
                clip = ResolveClipFromText(xText);
            }
            else if (dataObject.GetDataPresent(DataFormats.UnicodeText))
            {
                var xText = (string)dataObject.GetData(DataFormats.UnicodeText);
                clip = ResolveClipFromText(xText);
            }
            else if (dataObject.GetDataPresent(ImageDorsaTia.ImageFormat))
            {
                var image = dataObject.GetData(ImageDorsaTia.ImageFormat) as Image;
                // Falls back to the Bitmap format when the custom image format does not yield an
                // Image.
                if (image == null)
                {
                    image = dataObject.GetData(DataFormats.Bitmap) as Image;
                }

                if (image != null)
                {
                    // The image is stored by the image manager, and the clip holds the returned
                    // reference rather than the bitmap itself.
                    var imageClip = await this._imageManager.SaveImageAsync(image);
                    clip = new ClipImage(ImageDorsaTia.ImageFormat, imageClip, string.Empty);
                }
            }

            // Reached for unknown formats and for an image format whose data gave no Image.
            if (clip == null)
            {
                return new ClipUnsupported();
            }

            // A match means the content is what this manager last wrote, so its metadata is
            // carried over instead of starting fresh.
            var isSameAsPending = clip.Equals(this._lastClipboardClip);
            if (isSameAsPending)
            {
                clip.CreatedUtc = this._lastClipboardClip.CreatedUtc;
                clip.IsFavorite = this._lastClipboardClip.IsFavorite;
            }

            // With AutoMonitoring off, a simulated read always yields the placeholder, and a real
            // read yields it unless TemporaryAllowAutoMonitoring is set or the content is the one
            // last written. Example: AutoMonitoring false, TemporaryAllowAutoMonitoring false, the
            // user copies new text, so the placeholder is returned; with
            // TemporaryAllowAutoMonitoring true, the real clip is returned.
            if (((!this.AutoMonitoring) && simulated)
                || ((!this.AutoMonitoring) && !this.TemporaryAllowAutoMonitoring && !isSameAsPending))
            {
                clip = this.ResolveClipFromText("\r\nshow");
                return clip;
            }

            return clip;
        }

        /// <summary>
        /// Writes the clip to the clipboard.
        /// </summary>
        /// <param name="clip">The clip.</param>
        /// <param name="hidden">If set to <c>true</c> [hidden].</param>
        /// <returns>Task.</returns>
        public async Task WriteClipToClipboardAsync(IClip clip, bool hidden = false)
        {
            // Content whose string form is empty is never written.
            if (this._locked || clip == null || clip.Content == null || string.IsNullOrEmpty(clip.Content.ToString()))
            {
                return;
            }

            // The unlock runs in the finally, so an early return or a busy clipboard
            // (ExternalException) still unlocks.
            if (hidden)
            {
                this._viewerWindow.SetClipboardViewerLocked(true);
            }

            try
            {
                // Recorded before the write, so a read of this content afterwards matches it
                // through isSameAsPending.
                this._lastClipboardClip = clip;
                // Formats are compared as strings; for Text the content must be a non-empty
                // StringDorsaTia, otherwise nothing is written.
                if (clip.DataFormat == DataFormats.Text)
                {
                    var xText = clip.Content as StringDorsaTia;
                    if (xText != null && !StringDorsaTia.IsNullOrEmpty(xText))
                    {
                        Clipboard.SetData(DataFormats.Text, xText.ToString());
                    }
                }
                else if (clip.DataFormat == DataFormats.UnicodeText)
                {
                    Clipboard.SetData(DataFormats.UnicodeText, clip.Content.ToString());
                }
                else if (clip.DataFormat == ImageDorsaTia.ImageFormat)
                {
                    var imageClip = clip.Content as ImageDorsaTia;
                    if (imageClip == null)
                    {
                        return;
                    }

                    // The bitmap is loaded back by the stored Guid; if it cannot be found, the
                    // clipboard is left unchanged.
                    var image = await this._imageManager.LoadImageAsync(imageClip.Guid) as Image;
                    if (image == null)
                    {
                        return;
                    }

                    Clipboard.SetData(ImageDorsaTia.ImageFormat, image);
                }
            }
            catch (ExternalException)
            {
                // sometime the clipboard is temporary locked
            }
            finally
            {
                if (hidden)
                {
                    this._viewerWindow.SetClipboardViewerLocked(false);
                }
            }
        }

        /// <summary>
        /// Clears the clipboard.
        /// </summary>
        public void ClearClipboard()
        {
            Clipboard.Clear();
        }

        /// <summary>
        /// Simulates the clipboard content changed asynchron.
        /// </summary>
        /// <returns>Task.</returns>
        public async Task SimulateClipboardContentChangedAsync()
        {
            var clip = await this.ReadClipFromClipboardAsync(true);
            if (this._clipboardContentChanged != null)
            {
                this._clipboardContentChanged(this, new ClipboardContentChangedEventArgs(clip));
            }
        }

        /// <summary>
        /// Gets the string for the manual mode info.
        /// </summary>
        /// <returns>The string for the manual mode info.</returns>
        protected override string GetStringManualModeInfoLong()
        {
            return ManualModeInfoLong;
        }

        private static IDataObject w_ReadClipboardData()
        {
            // Retries Clipboard.GetDataObject with a 200 ms pause between attempts, since another
            // process may hold the clipboard open; ThrowIf.RetryCountIs(3) sets when retrying
            // stops.
            return Retryable.RetryFunc(
                    () => Clipboard.GetDataObject(),
                    ThrowIf.RetryCountIs(3),
                    SleepFor.Milliseconds(200),
                    () => { },
                    () => { });
        }

        private void w_CreateViewerWindow()
        {
            // The handle is read right after construction so w_ActivateObservation has a non-zero
            // handle to register.
            this._viewerWindow = new ClipboardViewerWindow();
            this._viewerHandle = this._viewerWindow.Handle;
            this._viewerWindow.Changed += this.w_ClipboardChanged;
            this._viewerWindow.Destroyed += this.w_ViewerWindowDestroyed;
        }

        private void w_DestroyViewerWindow()
        {
            // The null check lets this run before any window was created; the handle is cleared in
            // every case.
            if (this._viewerWindow != null)
            {
                this._viewerWindow.Destroyed -= this.w_ViewerWindowDestroyed;
                this._viewerWindow.Changed -= this.w_ClipboardChanged;
                this._viewerWindow.DestroyHandle();
            }

            this._viewerHandle = IntPtr.Zero;
        }

        /// <summary>
        /// When the window goes away, this switches observation off, which leaves the chain and
        /// clears the handles.
        /// </summary>
        private async void w_ViewerWindowDestroyed(object pSender, EventArgs pE)
        {
            await this.SwitchAsync(false);
        }

        private void w_ActivateObservation()
        {
            // _viewerHandle is set only by w_CreateViewerWindow and cleared by
            // w_DestroyViewerWindow.
            if (this._viewerHandle == IntPtr.Zero)
            {
                throw new DorsaTiaException("没有剪贴板句柄，无法启动监听");
            }

            try
            {
                // SetClipboardViewer returns the window that was next in the chain;
                // ChangeClipboardChain needs it together with the current handle to unlink later.
                this._viewerWindow.NextHandle = NativeMethods.SetClipboardViewer32(this._viewerHandle);
            }
            catch (Exception xException)
            {
                throw new DorsaTiaException("订阅剪贴板更改事件时出错，请调用支持部门。", xException);
            }

            // Stored only after registration succeeded, so a failed registration leaves the
            // manager inactive.
            this._viewerWindow.CurrentHandle = this._viewerHandle;
            this.w_SetActive(true);
        }

        private void w_RemoveObservation()
        {

            // Unlinks only when registration succeeded; otherwise there is no chain entry to
            // remove.
            if (this.Active)
            {
                NativeMethods.ChangeClipboardChain32(this._viewerWindow.CurrentHandle, this._viewerWindow.NextHandle);
            }

            if (this._viewerWindow != null)
            {
                // Zeroed so a stale pair cannot be used to unlink twice.
                this._viewerWindow.NextHandle = IntPtr.Zero;
                this._viewerWindow.CurrentHandle = IntPtr.Zero;
            }

            this.w_SetActive(false);
        }

        private void w_ReinitializeObservation()
        {
            if (this._locked)
            {
                return;
            }

            // The lock spans the remove, the 100 ms pause and the re-registration, so the timer
            // and reads skip this window of time.
            this._locked = true;
            this.w_RemoveObservation();
            Thread.Sleep(100);
            this.w_ActivateObservation();
            this._locked = false;
        }

        private async void w_ClipboardChanged(object pSender, EventArgs pE)
        {
            // With no subscribers, nothing is read from the clipboard at all.
            if (this._clipboardContentChanged == null)
            {
                return;
            }

            if (this.IgnoreNextClip)
            {
                this.IgnoreNextClip = false;
                return;
            }

            var clip = await this.ReadClipFromClipboardAsync();

            // Skips null reads and content equal to the last raised clip, since the viewer can
            // report a change without new content.
            if (clip == null || clip.Equals(this._lastClip))
            {
                return;
            }

            this._lastClip = clip;
            // Checked again because a subscriber may have left during the await.
            if (this._clipboardContentChanged != null)
            {
                this._clipboardContentChanged(this, new ClipboardContentChangedEventArgs(clip));
            }
        }

        private void w_ReinitializeTimer_Tick(object pSender, EventArgs pE)
        {
            // Skipped while observation is off or a rebuild is already running.
            if (!this.Active || this._locked)
            {
                return;
            }

            this.w_ReinitializeObservation();
        }

        /// <summary>
        /// Explicit interface member that forwards both get and set to the base class property.
        /// </summary>
        ICollection<ITimestampPattern> IClipboardManager.RegisteredTimestampPatterns
        {
            get
            {
                return base.RegisteredTimestampPatterns;
            }
            set
            {
                base.RegisteredTimestampPatterns = value;
            }
        }
    }
}

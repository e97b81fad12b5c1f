/*
 * Window that implements IDorsaTiaView for the gadget host. Most view members do nothing and
 * return completed tasks. The live parts are three: binding the history list, passing text-filter
 * edits to the adapter, and keeping this window stacked with the gadget window. MakeGadgetHosted
 * must run before the window's source is initialized, because OnSourceInitialized only installs
 * the WindowProc hook, stores WindowHandle and computes the two extended styles when
 * _isHostedInGadget is already true. WindowProc then does two things. Mouse moves switch
 * click-through by comparing the cursor's y with TopBarHeight. Button presses start worker threads
 * that raise the gadget and this window, and those threads share _makeTopInProgessCount.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using DorsaTia.Logic;
using DorsaTia.Logic.Base;
using DorsaTia.Logic.ControlsBase;
using DorsaTia.Logic.Exceptions;
using DorsaTia.Logic.Guids;
using DorsaTia.Logic.MVC;
using DorsaTia.Logic.Timestamps;
using DorsaTia.UI.Common;
using DorsaTia.Win.Common.Native;

namespace DorsaTia.UI.Wpf2D
{
    public partial class DorsaTiaGadget2DView : Window, IDorsaTiaView
    {
        /// <summary>
        /// Null until SetDorsaTiaViewAdapter runs; the filter handler checks for that, the delete
        /// handler does not.
        /// </summary>
        private IDorsaTiaViewAdapter _dorsaTiaViewAdapter;

        /// <summary>
        /// Set by MakeGadgetHosted. It gates both the hook setup in OnSourceInitialized and any
        /// raise in DoMakeTop.
        /// </summary>
        private bool _isHostedInGadget;

        /// <summary>
        /// Last applied click-through state, so MakeClickThrough only calls SetWindowLong32 when
        /// the state changes. It starts false, which matches the initial style.
        /// </summary>
        private bool _clickTransparent;

        /// <summary>
        /// Window that this one is raised and z-ordered against; it stays zero until
        /// MakeGadgetHosted stores it.
        /// </summary>
        private IntPtr _gadgetWindowHandle = IntPtr.Zero;

        /// <summary>
        /// Extended style read in OnSourceInitialized with WS_EX_TOOLWINDOW added. It is reapplied
        /// whenever click-through ends.
        /// </summary>
        private Int32 _initialWindowStyle;

        /// <summary>
        /// The initial style plus WS_EX_TRANSPARENT and WS_EX_LAYERED, applied while click-through
        /// is on.
        /// </summary>
        private Int32 _clickTransparentWindowStyle;

        /// <summary>
        /// Counts non-forced raise requests since the last reset; only the request that brings it
        /// to 1 raises. It is incremented on worker threads and reset on the UI thread.
        /// </summary>
        private Int32 _makeTopInProgessCount;

        /// <summary>
        /// Backing delegate for ViewClosed; only CloseView invokes it.
        /// </summary>
        private EventHandler _viewClosed;

        public DorsaTiaGadget2DView()
        {
            InitializeComponent();
            // Routes ApplicationCommands.Close to CloseMe, which is the path by which this window
            // actually closes.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, HandleCloseCloseExecuted));
        }

        /// <summary>
        /// Assigned only in OnSourceInitialized when the window is gadget-hosted; otherwise it
        /// stays IntPtr.Zero.
        /// </summary>
        public IntPtr WindowHandle { get; private set; }

        public bool IsActiveWindow
        {
            get { return IsActive; }
        }

        public int TopBarHeight
        {
            get
            {
                // Reads the GridLength resource and converts its Value with Convert.ToInt32, which
                // rounds to the nearest integer (24.0 → 24). WindowProc compares mouse y against
                // this value.
                return Convert.ToInt32(((GridLength)(Resources[ResourceConstants.GridTopBarHeight])).Value);
            }
        }

        public void SetDorsaTiaViewAdapter(IDorsaTiaViewAdapter adapter)
        {
            _dorsaTiaViewAdapter = adapter;
        }

        public void Set2D3DSwitcherVisibility(bool visibility)
        {
        }

        /// <summary>
        /// The hosted flag is set before the zero check, so it stays true even when this throws.
        /// This method must be called before the window is shown for OnSourceInitialized to install
        /// the hook. Of the handlers it subscribes, only Deactivated does anything: it resets the
        /// raise counter.
        /// </summary>
        public void MakeGadgetHosted(IntPtr gadgetWindowHandle)
        {
            _isHostedInGadget = true;

            if (gadgetWindowHandle == IntPtr.Zero)
            {
                throw new DorsaTiaException("Gadget window handle is zero in Wpf2DView.MakeGadgetHosted");
            }

            statusText.Text = "Don't extend";

            Width = 126;
            Height = 300;

            ShowInTaskbar = false;

            _gadgetWindowHandle = gadgetWindowHandle;

            hideButton.Visibility = Visibility.Hidden;

            Activated += WindowActivated;
            Deactivated += WindowDeactivated;
            GotFocus += WindowGotFocus;
            LostFocus += WindowLostFocus;
            GotKeyboardFocus += WindowGotKeyboardFocus;
            LostKeyboardFocus += WindowLostKeyboardFocus;
            GotMouseCapture += WindowGotMouseCapture;
            LostMouseCapture += WindowLostMouseCapture;
            StateChanged += WindowStateChanged;
        }

        public Task ShowViewAsync(DorsaTiaPage page)
        {
            // Not applicable in Gadget
            return Task.FromResult(false);
        }

        public void DisplayHistoryRecordingState(bool active)
        {
        }

        public void DisplayClipboardAutoMonitoringState(bool active)
        {
        }

        public Task DisplayCurrentPageAsync(ICurrentClipWrapperCollection<IClip> currentClipboard, IReversedQueue<IClip> historyFiltered, Int32 historyUnfilteredCount, SortableCollection<IClip> favoritesFiltered, Int32 favoritesUnfilteredCount, SortableCollection<ITimestampPattern> timestampPatterns, SortableCollection<IGuidPattern> guidPatterns)
        {
            // Not applicable in Gadget
            return Task.FromResult(false);
        }

        public Task DisplayCurrentClipAsync(ICurrentClipWrapperCollection<IClip> currentClipboard)
        {
            // Not applicable in Gadget
            return Task.FromResult(false);
        }

        /// <summary>
        /// A null collection leaves the list untouched. The first non-null collection becomes the
        /// ItemsSource and is kept. Later calls only refresh the default view of that first
        /// collection, so a different collection passed later is not shown.
        /// </summary>
        public Task DisplayHistoryAsync(IReversedQueue<IClip> historyFiltered, Int32 unfilteredCount)
        {
            if (historyFiltered == null)
            {
                return Task.FromResult(false);
            }

            if (clipList.ItemsSource == null)
            {
                clipList.ItemsSource = historyFiltered;
            }

            var view = CollectionViewSource.GetDefaultView(clipList.ItemsSource);
            view.Refresh();

            return Task.FromResult(false);
        }

        public Task DisplayFavoritesAsync(SortableCollection<IClip> favoritesFiltered, Int32 unfilteredCount)
        {
            // Not applicable in Gadget
            return Task.FromResult(false);
        }

        public Task DisplayTimestampPatternsAsync(SortableCollection<ITimestampPattern> timestampPatterns)
        {
            // Not applicable in Gadget
            return Task.FromResult(false);
        }

        public Task DisplayGuidPatternsAsync(SortableCollection<IGuidPattern> guidPatterns)
        {
            // Not applicable in Gadget
            return Task.FromResult(false);
        }

        public void ScrollListToTop()
        {
            // Not applicable in Gadget
        }

        public void SwitchToPage(DorsaTiaPage page)
        {
            // Not applicable in Gadget
        }

        public void AnimateToPage(DorsaTiaPage page)
        {
            // Not applicable in Gadget
        }

        public void MakeClipVisible(IClip clip, DorsaTiaPage page)
        {
        }

        public Task DisplayTextFilterAsync(String textFilter)
        {
            // Setting Text raises TextChanged when the value differs, so
            // HandleTextFilterOnTextChanged sends this same filter back to the adapter.
            filterTextBox.Text = textFilter;
            return Task.FromResult(false);
        }

        public Task DisplayFavoritesFilterAsync(Boolean favoritesFilter)
        {
            return Task.FromResult(false);
        }

        public Task DisplayClipTypeFilterAsync(ClipType clipType)
        {
            return Task.FromResult(false);
        }

        public Task DisplayTimeFilterAsync(FilterTimeBase.TimeFilterValues timeFilter)
        {
            return Task.FromResult(false);
        }

        public Task SignalAnyFilterIsActive(Boolean active)
        {
            return Task.FromResult(false);
        }

        public void PressShortcut(DorsaTiaShortcut shortcut)
        {
            // no visual feedback
        }

        public void DownShortcut(DorsaTiaShortcut shortcut)
        {
            // no visual feedback
        }

        public void ReleaseShortcut(DorsaTiaShortcut shortcut)
        {
            // no visual feedback
        }

        public void DisplayActiveApp(String appName)
        {
        }

        public void ApplyStayOnTop(Boolean stayOnTop)
        {
            // Not applicable in Gadget
        }

        public void ApplyWindowMode(Boolean standardWindowMode)
        {
            // Not applicable in Gadget
        }

        public void ApplyShortcutsHelpExpanded(Boolean expanded)
        {
            // Not applicable in Gadget
        }

        public Task ShowEditClipFormAsync(IClip clip)
        {
            // Not applicable in Gadget
            return Task.FromResult(false);
        }

        public Task DisplayTimeSavedAsync(string timeSaved)
        {
            // Not applicable in Gadget
            return Task.FromResult(false);
        }

        public void DisplayRandomUsage(string timeSavedPreview, string messageShort, string messageLong)
        {
            // Not applicable in Gadget
        }

        public void NotifyMessage(string messageShort, string messageLong)
        {
        }

        public Boolean UserConfirmedDeletionOfHistoryClips(ICollection<IClip> clips, Boolean filtered)
        {
            // Not applicable in Gadget
            return false;
        }

        public Boolean UserConfirmedDeletionOfFavorites(ICollection<IClip> favorites)
        {
            return false;
        }

        public Boolean UserConfirmedDeletionOfTimestampPatterns(ICollection<ITimestampPattern> timestampPatterns)
        {

            return false;
        }

        public Boolean UserConfirmedDeletionOfGuidPatterns(ICollection<IGuidPattern> guidPatterns)
        {

            return false;
        }

        public Task DisplayLimitationAsync(String message)
        {
            return Task.FromResult(false);
        }

        #region Gadget

        /// <summary>
        /// Both branches write a precomputed style to WindowHandle. Entering click-through also
        /// resets the raise counter, so the next non-forced raise after a click is not skipped.
        /// </summary>
        public void MakeClickThrough(Boolean clickTransparent)
        {
            // nothing to do if the state is unchanged
            if (_clickTransparent == clickTransparent)
            {
                return;
            }

            _clickTransparent = clickTransparent;

            if (_clickTransparent)
            {
                _makeTopInProgessCount = 0;
                NativeMethods.SetWindowLong32(WindowHandle, NativeConstants.GWL_EXSTYLE, _clickTransparentWindowStyle);
            }
            else
            {
                NativeMethods.SetWindowLong32(WindowHandle, NativeConstants.GWL_EXSTYLE, _initialWindowStyle);
            }
        }

        public void ReactOnDesktopChanged(Boolean showDesktop)
        {
            // Showing the desktop makes this window topmost, blocks the calling thread for 100 ms,
            // then starts a forced raise that ignores the counter. Leaving it starts the z-order
            // sync thread and immediately clears topmost, with no wait between the two.
            if (showDesktop)
            {
                NativeMethods.MakeTopmost(WindowHandle);
                Thread.Sleep(100);
                MakeTopInThread(true);
            }
            else
            {
                SyncZOrderInThread();
                NativeMethods.MakeNoTopmost(WindowHandle);
            }
        }

        public void SyncZOrderInThread()
        {
            // Each call starts a new named thread that runs SyncZOrder once.
            var thread = new Thread(SyncZOrder) {Name = @"ZOrder Thread DorsaTiaGadget2DView"};
            thread.Start();
        }

        public void SyncZOrder()
        {
            // Passes this window's handle and the gadget's handle to the native helper.
            NativeMethods.MakeWindowOverWindow(WindowHandle, _gadgetWindowHandle);
        }

        public void MakeTopInThread(Boolean force)
        {
            var thread = new Thread(DoMakeTop) {Name = @"MakeTop Thread DorsaTiaGadget2DView"};
            // The flag is boxed into the thread's start argument and unboxed in DoMakeTop.
            thread.Start(force);
        }

        #endregion

        #region Window hook

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            if (!_isHostedInGadget)
            {
                return;
            }

            // Make this window a message loop hook for hit testing
            var source = (HwndSource) PresentationSource.FromVisual(this);

            if (source != null)
            {
                source.AddHook(WindowProc);
            }

            // Obtain a handle so we can talk to this window using P-Invoke.
            WindowHandle = new WindowInteropHelper(this).Handle;

            // Get this window's extended style
            var extendedStyle = NativeMethods.GetWindowLong32(WindowHandle, NativeConstants.GWL_EXSTYLE);

            // Adding WS_EX_TOOLWINDOW to the current extended style forms the normal,
            // non-transparent style.
            _initialWindowStyle = extendedStyle | NativeConstants.WS_EX_TOOLWINDOW;
            // The same style plus WS_EX_TRANSPARENT and WS_EX_LAYERED, so mouse input passes
            // through to windows below.
            _clickTransparentWindowStyle = _initialWindowStyle | NativeConstants.WS_EX_TRANSPARENT | NativeConstants.WS_EX_LAYERED;

            // Applies the normal style at once; MakeClickThrough switches between the two styles
            // from here on.
            NativeMethods.SetWindowLong32(WindowHandle, NativeConstants.GWL_EXSTYLE, _initialWindowStyle);
        }

        private void CloseMe()
        {
            Close();
        }

        private IntPtr WindowProc(IntPtr hwnd, Int32 msg, IntPtr wParam, IntPtr lParam, ref Boolean handled)
        {
            switch (msg)
            {
                // The high word of lParam holds the client y coordinate. Moving below the top bar
                // makes the window click-through; moving over it restores normal input, so the bar
                // can still be pressed and dragged.
                case NativeConstants.WM_MOUSEMOVE:
                {
                    unchecked
                    {
                        var lParamValue = lParam.ToInt32();
                        // Example: lParam 0x00C80010 gives y = 0xC8 = 200 (x is 0x10 = 16). If
                        // TopBarHeight is 24, then 200 ≥ 24 and the window becomes click-through.
                        var y = (lParamValue >> 16) & 0xffff;

                        MakeClickThrough(y >= TopBarHeight);
                    }
                    break;
                }

                case NativeConstants.WM_LBUTTONDOWN:
                case NativeConstants.WM_RBUTTONDOWN:
                case NativeConstants.WM_MBUTTONDOWN:
                {
                    unchecked
                    {
                        var lParamValue = lParam.ToInt32();
                        var y = (lParamValue >> 16) & 0xffff;
                        // A press inside the top bar resets the counter, so this click's raise
                        // always goes ahead. A press below the bar raises only if no non-forced
                        // raise has run since the last reset.
                        if (y < TopBarHeight)
                        {
                            _makeTopInProgessCount = 0;
                        }
                    }

                    // Every button press starts a raise thread; the counter in DoMakeTop decides
                    // whether it does anything.
                    MakeTopInThread(false);
                    break;
                }


                // Button-up and double-click fall through untouched. handled stays false and zero
                // is returned, so every message still reaches default processing.
                case NativeConstants.WM_LBUTTONUP:
                {
                    break;
                }

                case NativeConstants.WM_LBUTTONDBLCLK:
                {
                    break;
                }
            }

            return IntPtr.Zero;
        }

        private void DoMakeTop(Object force)
        {
            // Does nothing unless the window is hosted and both handles exist; this covers threads
            // started before OnSourceInitialized.
            if (!_isHostedInGadget || _gadgetWindowHandle == IntPtr.Zero || WindowHandle == IntPtr.Zero)
            {
                return;
            }

            // only the first thread hitting here should actually use the api .. the others wait for this
            // one and will then be blocked by doing no work any more ..
            if (!(Boolean) force)
            {
                // Example after a reset: three non-forced requests push the count to 1, 2 and 3,
                // and only the first raises. A forced request skips counting entirely.
                _makeTopInProgessCount++;
                if (_makeTopInProgessCount > 1)
                {
                    return;
                }
            }

            // The gadget is raised first and then this window, so this window ends up above the
            // gadget.
            NativeMethods.MakeTop(_gadgetWindowHandle);
            NativeMethods.MakeTop(WindowHandle);
        }

        #endregion

        #region Event Handlers

        private void HandleTopBarMouseLeftButtonDown(Object sender, MouseButtonEventArgs e)
        {
            // Dragging by the top bar works because the bar area is never click-through.
            DragMove();
        }

        private void WindowActivated(Object sender, EventArgs e)
        {
        }

        private void WindowDeactivated(Object sender, EventArgs e)
        {
            // After deactivation the next non-forced raise request is allowed to run.
            _makeTopInProgessCount = 0;
        }

        private void WindowGotFocus(Object sender, RoutedEventArgs e)
        {
        }

        private void WindowLostFocus(Object sender, RoutedEventArgs e)
        {
        }

        private void WindowGotKeyboardFocus(Object sender, KeyboardFocusChangedEventArgs e)
        {
        }

        private void WindowLostKeyboardFocus(Object sender, KeyboardFocusChangedEventArgs e)
        {
        }

        private void WindowGotMouseCapture(Object sender, MouseEventArgs e)
        {
        }

        private void WindowLostMouseCapture(Object sender, MouseEventArgs e)
        {
        }

        private void WindowStateChanged(Object sender, EventArgs e)
        {
        }

        private void WindowStateChanged(Object sender, RoutedEventArgs e)
        {
        }

        private void HandleMakeTopClick(Object sender, RoutedEventArgs e)
        {
            MakeTopInThread(false);
        }

        private void HandleCloseCloseExecuted(Object sender, ExecutedRoutedEventArgs e)
        {
            CloseMe();
        }

        private void HandleClipListOpenDatabaseRowExecuted(Object sender, ExecutedRoutedEventArgs e)
        {
            // The selected item, cast to IClip, is passed as a one-item list to the adapter's
            // history delete. The returned task is not awaited.
            var clip = clipList.SelectedItem as IClip;

            // doing the db mark in the app logic
            _dorsaTiaViewAdapter.ModelDeleteHistoryClipsAsync(new List<IClip> {clip});
        }

        private void HandleClipListCommandToggleFocusExecuted(Object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void HandleClipListMarkAsLimitationExecuted(Object sender, ExecutedRoutedEventArgs e)
        {
        }

        #endregion
        private void HandleClearTextboxTextFilterOnGotFocus(Object sender, RoutedEventArgs e)
        {
            // Clearing the box raises TextChanged, which sends an empty filter to the adapter.
            filterTextBox.Text = String.Empty;
        }

        private void HandleSetSearchTextBlockTextFilterOnLostFocus(Object sender, RoutedEventArgs e)
        {
        }

        private void HandleTextFilterOnTextChanged(Object sender, TextChangedEventArgs textChangedEventArgs)
        {
            // Each text change is forwarded as the new text filter. Changes made before
            // SetDorsaTiaViewAdapter runs are dropped.
            if (_dorsaTiaViewAdapter != null)
            {
                _dorsaTiaViewAdapter.ModelSetTextFilterAsync(filterTextBox.Text);
            }
        }

        public void HideView()
        {
            // Hiding is not supported by this view; callers get NotSupportedException.
            throw new NotSupportedException();
        }

        public Task BringToFrontAsync(DorsaTiaPage page)
        {
            return Task.FromResult(false);
        }

        public void Minimize()
        {
        }

        public void ToggleMinimize()
        {
        }

        public Task ToggleDeactivateAsync(DorsaTiaPage page)
        {
            return Task.FromResult(false);
        }

        public void CloseView()
        {
            // Only notifies ViewClosed subscribers, with null event args. It does not close the
            // window itself.
            _viewClosed?.Invoke(this, null);
        }

        public virtual void ScrollToTop()
        {
        }

        public event EventHandler ViewClosed
        {
            add { _viewClosed += value; }
            remove { _viewClosed -= value; }
        }
    }
}

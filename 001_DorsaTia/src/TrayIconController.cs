/*
 * Creates and owns the tray icon and its context menu, and lets other code attach handlers to each
 * icon click or menu action. Each action has a private delegate field that starts null. The paired
 * Add/Remove methods update that field with a compare-and-swap loop. The icon click and the menu
 * items read the field when they fire and invoke it only if it is set. The quick search caption
 * shows the settings service's CustomGlobalHotkey and is rebuilt when that setting's change event
 * fires. Dispose(true) unsubscribes from that event, then hides and disposes the icon.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Resources;
using DorsaTia.Core.Exceptions;
using DorsaTia.Core.Services;
using JanZeman.Com.System;

public sealed class TrayIconController : IDisposable
{
    /// <summary>
    /// Supplies the hotkey text for the quick search caption. The constructor subscribes to its
    /// change event and Dispose(true) unsubscribes, so the controller stays referenced by the
    /// service until it is disposed.
    /// </summary>
    private readonly ISettingsService _settingsService;
    /// <summary>
    /// Kept as a field, unlike the other menu items, because OnCustomGlobalHotkeyChanged rewrites
    /// its Text.
    /// </summary>
    private readonly MenuItem _quickSearchCurrentContextMenuItem;

    private bool _disposed;
    /// <summary>
    /// Each hook field is a multicast delegate, and null means the matching action does nothing.
    /// Only the Add/Remove methods below write these fields.
    /// </summary>
    private EventHandler _clickHandler;
    private EventHandler _quitHandler;
    private EventHandler _settingsClickHandler;
    private EventHandler _historyClickHandler;
    private EventHandler _syncClickHandler;
    private readonly NotifyIcon _notifyIcon;
    private EventHandler _wikiClickHandler;
    private EventHandler _discussClickHandler;
    private EventHandler _feedbackClickHandler;
    private EventHandler _quickClickHandler;
    private EventHandler _desktopClickHandler;
    private EventHandler _updateHandler;

    public TrayIconController(ISettingsService settingsService)
    {
        _settingsService = settingsService;
        _settingsService.CustomGlobalHotkeyChanged += OnCustomGlobalHotkeyChanged;

        // Stays null when the resource is not found or loading throws a Win32Exception. The
        // NotifyIcon is still created, just without an image. Other exception types propagate out
        // of the constructor.
        Icon icon = null;
        try
        {
            StreamResourceInfo iconStream = System.Windows.Application.GetResourceStream(new Uri(@"/DorsaTia.Windows.Mvx;component/adapters_files/UI/icons/ClipVu.ico", UriKind.Relative));
            if (iconStream != null)
            {
                icon = new Icon(iconStream.Stream);
            }
        }
        catch (Win32Exception ex)
        {
            BugHandler.Report(ex, null, true, true, true);
        }

        _notifyIcon = new NotifyIcon
        {
            Text = "Clip.VU",
            Icon = icon,
            Visible = true
        };
        // Click also fires for other mouse buttons. Only a left-button MouseEventArgs reaches the
        // click hooks; a right click, for example, is left to the context menu.
        _notifyIcon.Click += (s, e) =>
        {
            var me = e as MouseEventArgs;
            if (me == null || _clickHandler == null)
                return;

            if (me.Button == MouseButtons.Left)
            {
                _clickHandler(s, e);
            }
        };
        _notifyIcon.BalloonTipClicked += OnNotifyIconBalloonTipClicked;

        MenuItem quitMenuItem = new MenuItem("Quit Clip.VU", QuitMenuItemClicked);
        MenuItem openMenuItem = new MenuItem("Open Clip.VU", OpenMenuItemClicked);
        // The caption is built from the hotkey now, and OnCustomGlobalHotkeyChanged later replaces
        // it using the same format.
        _quickSearchCurrentContextMenuItem = new MenuItem(string.Format("Search Intruder\n{0}", GetCurrentlyBoundHotkey()), (s, e) => _quickClickHandler?.Invoke(s, e));
        // The lambdas read their field at click time, so hooks added after construction still run.
        MenuItem historyMenuItem = new MenuItem("Proxy\nfinesse...", (s, e) => _historyClickHandler?.Invoke(s, e));
        MenuItem syncMenuItem = new MenuItem("Re\nsource...", SyncMenuItemClicked);
        MenuItem wikiMenuItem = new MenuItem("Timestamps", WikiMenuItemClicked);
        MenuItem discussMenuItem = new MenuItem("GUIDs", DiscussMenuItemClicked);
        MenuItem feedbackMenuItem = new MenuItem("Settings...", FeedbackMenuItemClicked);
        MenuItem desktopMenuItem = new MenuItem("Source code", DesktopMenuItemClicked);
        MenuItem updateAppMenuItem = new MenuItem("Communication...", (s, e) => _updateHandler?.Invoke(s, e));
        // Items appear in the order they are added, and each "-" entry becomes a separator line.
        _notifyIcon.ContextMenu = new ContextMenu();
        _notifyIcon.ContextMenu.MenuItems.Add(_quickSearchCurrentContextMenuItem);
        _notifyIcon.ContextMenu.MenuItems.Add("-");
        _notifyIcon.ContextMenu.MenuItems.Add(historyMenuItem);
        _notifyIcon.ContextMenu.MenuItems.Add(syncMenuItem);
        _notifyIcon.ContextMenu.MenuItems.Add(wikiMenuItem);
        _notifyIcon.ContextMenu.MenuItems.Add(discussMenuItem);
        _notifyIcon.ContextMenu.MenuItems.Add("-");
        _notifyIcon.ContextMenu.MenuItems.Add(openMenuItem);
        _notifyIcon.ContextMenu.MenuItems.Add("-");
        _notifyIcon.ContextMenu.MenuItems.Add(feedbackMenuItem);
        _notifyIcon.ContextMenu.MenuItems.Add("-");
        _notifyIcon.ContextMenu.MenuItems.Add(desktopMenuItem);
        _notifyIcon.ContextMenu.MenuItems.Add(updateAppMenuItem);
        _notifyIcon.ContextMenu.MenuItems.Add("-");
        _notifyIcon.ContextMenu.MenuItems.Add(quitMenuItem);
    }

    /// <summary>
    /// Adds a handler without locking. It reads the current delegate, builds the combined one, and
    /// publishes it only if the field still holds what was read. If another thread changed the
    /// field in between, CompareExchange returns the newer value and the loop retries. Delegates
    /// are immutable, so a click already running with the old list is unaffected.
    /// </summary>
    public void AddClickHook(EventHandler handler)
    {
        EventHandler prevHandler, nextHandler;
        do
        {
            prevHandler = _clickHandler;
            nextHandler = (EventHandler)Delegate.Combine(prevHandler, handler);
        }
        while (prevHandler != System.Threading.Interlocked.CompareExchange(ref _clickHandler, nextHandler, prevHandler));
    }

    /// <summary>
    /// Same retry loop using Delegate.Remove. Removing a handler that was never added leaves the
    /// list unchanged, and removing the last one returns the field to null.
    /// </summary>
    public void RemoveClickHook(EventHandler handler)
    {
        EventHandler prevHandler, nextHandler;
        do
        {
            prevHandler = _clickHandler;
            nextHandler = (EventHandler)Delegate.Remove(prevHandler, handler);
        }
        while (prevHandler != System.Threading.Interlocked.CompareExchange(ref _clickHandler, nextHandler, prevHandler));
    }

    /// <summary>
    /// Same pattern for _quitHandler, which QuitMenuItemClicked invokes from the "Quit Clip.VU"
    /// item.
    /// </summary>
    public void AddQuitHook(EventHandler handler)
    {
        EventHandler prevHandler, nextHandler;
        do
        {
            prevHandler = _quitHandler;
            nextHandler = (EventHandler)Delegate.Combine(prevHandler, handler);
        }
        while (prevHandler != System.Threading.Interlocked.CompareExchange(ref _quitHandler, nextHandler, prevHandler));
    }

    public void RemoveQuitHook(EventHandler handler)
    {
        EventHandler prevHandler, nextHandler;
        do
        {
            prevHandler = _quitHandler;
            nextHandler = (EventHandler)Delegate.Remove(prevHandler, handler);
        }
        while (prevHandler != System.Threading.Interlocked.CompareExchange(ref _quitHandler, nextHandler, prevHandler));
    }

    /// <summary>
    /// Same pattern for _settingsClickHandler, which OpenMenuItemClicked invokes from the "Open
    /// Clip.VU" item.
    /// </summary>
    public void AddSettingsClickHook(EventHandler handler)
    {
        EventHandler prevHandler, nextHandler;
        do
        {
            prevHandler = _settingsClickHandler;
            nextHandler = (EventHandler)Delegate.Combine(prevHandler, handler);
        }
        while (prevHandler != System.Threading.Interlocked.CompareExchange(ref _settingsClickHandler, nextHandler, prevHandler));
    }

    public void RemoveSettingsClickHook(EventHandler handler)
    {
        EventHandler prevHandler, nextHandler;
        do
        {
            prevHandler = _settingsClickHandler;
            nextHandler = (EventHandler)Delegate.Remove(prevHandler, handler);
        }
        while (prevHandler != System.Threading.Interlocked.CompareExchange(ref _settingsClickHandler, nextHandler, prevHandler));
    }

    /// <summary>
    /// Same pattern for _quickClickHandler, which the quick search item's lambda invokes.
    /// </summary>
    public void AddQuickClickHook(EventHandler handler)
    {
        EventHandler prevHandler, nextHandler;
        do
        {
            prevHandler = _quickClickHandler;
            nextHandler = (EventHandler)Delegate.Combine(prevHandler, handler);
        }
        while (prevHandler != System.Threading.Interlocked.CompareExchange(ref _quickClickHandler, nextHandler, prevHandler));
    }

    public void RemoveQuickClickHook(EventHandler handler)
    {
        EventHandler prevHandler, nextHandler;
        do
        {
            prevHandler = _quickClickHandler;
            nextHandler = (EventHandler)Delegate.Remove(prevHandler, handler);
        }
        while (prevHandler != System.Threading.Interlocked.CompareExchange(ref _quickClickHandler, nextHandler, prevHandler));
    }

    /// <summary>
    /// Same pattern for _historyClickHandler, which the "Proxy\nfinesse..." item's lambda invokes.
    /// </summary>
    public void AddHistoryClickHook(EventHandler handler)
    {
        EventHandler prevHandler, nextHandler;
        do
        {
            prevHandler = _historyClickHandler;
            nextHandler = (EventHandler)Delegate.Combine(prevHandler, handler);
        }
        while (prevHandler != System.Threading.Interlocked.CompareExchange(ref _historyClickHandler, nextHandler, prevHandler));
    }

    public void RemoveHistoryClickHook(EventHandler handler)
    {
        EventHandler prevHandler, nextHandler;
        do
        {
            prevHandler = _historyClickHandler;
            nextHandler = (EventHandler)Delegate.Remove(prevHandler, handler);
        }
        while (prevHandler != System.Threading.Interlocked.CompareExchange(ref _historyClickHandler, nextHandler, prevHandler));
    }

    /// <summary>
    /// Same pattern for _syncClickHandler, which SyncMenuItemClicked invokes from the
    /// "Re\nsource..." item.
    /// </summary>
    public void AddSyncClickHook(EventHandler handler)
    {
        EventHandler prevHandler, nextHandler;
        do
        {
            prevHandler = _syncClickHandler;
            nextHandler = (EventHandler)Delegate.Combine(prevHandler, handler);
        }
        while (prevHandler != System.Threading.Interlocked.CompareExchange(ref _syncClickHandler, nextHandler, prevHandler));
    }

    public void RemoveSyncClickHook(EventHandler handler)
    {
        EventHandler prevHandler, nextHandler;
        do
        {
            prevHandler = _syncClickHandler;
            nextHandler = (EventHandler)Delegate.Remove(prevHandler, handler);
        }
        while (prevHandler != System.Threading.Interlocked.CompareExchange(ref _syncClickHandler, nextHandler, prevHandler));
    }

    /// <summary>
    /// Same pattern for _wikiClickHandler, which WikiMenuItemClicked invokes from the "Timestamps"
    /// item.
    /// </summary>
    public void AddWikiClickHook(EventHandler handler)
    {
        EventHandler prevHandler, nextHandler;
        do
        {
            prevHandler = _wikiClickHandler;
            nextHandler = (EventHandler)Delegate.Combine(prevHandler, handler);
        }
        while (prevHandler != System.Threading.Interlocked.CompareExchange(ref _wikiClickHandler, nextHandler, prevHandler));
    }

    public void RemoveWikiClickHook(EventHandler handler)
    {
        EventHandler prevHandler, nextHandler;
        do
        {
            prevHandler = _wikiClickHandler;
            nextHandler = (EventHandler)Delegate.Remove(prevHandler, handler);
        }
        while (prevHandler != System.Threading.Interlocked.CompareExchange(ref _wikiClickHandler, nextHandler, prevHandler));
    }

    /// <summary>
    /// Same pattern for _discussClickHandler, which DiscussMenuItemClicked invokes from the "GUIDs"
    /// item.
    /// </summary>
    public void AddDiscussClickHook(EventHandler handler)
    {
        EventHandler prevHandler, nextHandler;
        do
        {
            prevHandler = _discussClickHandler;
            nextHandler = (EventHandler)Delegate.Combine(prevHandler, handler);
        }
        while (prevHandler != System.Threading.Interlocked.CompareExchange(ref _discussClickHandler, nextHandler, prevHandler));
    }

    public void RemoveDiscussClickHook(EventHandler handler)
    {
        EventHandler prevHandler, nextHandler;
        do
        {
            prevHandler = _discussClickHandler;
            nextHandler = (EventHandler)Delegate.Remove(prevHandler, handler);
        }
        while (prevHandler != System.Threading.Interlocked.CompareExchange(ref _discussClickHandler, nextHandler, prevHandler));
    }

    /// <summary>
    /// Same pattern for _feedbackClickHandler, which FeedbackMenuItemClicked invokes from the
    /// "Settings..." item.
    /// </summary>
    public void AddFeedbackClickHook(EventHandler handler)
    {
        EventHandler prevHandler, nextHandler;
        do
        {
            prevHandler = _feedbackClickHandler;
            nextHandler = (EventHandler)Delegate.Combine(prevHandler, handler);
        }
        while (prevHandler != System.Threading.Interlocked.CompareExchange(ref _feedbackClickHandler, nextHandler, prevHandler));
    }

    public void RemoveFeedbackClickHook(EventHandler handler)
    {
        EventHandler prevHandler, nextHandler;
        do
        {
            prevHandler = _feedbackClickHandler;
            nextHandler = (EventHandler)Delegate.Remove(prevHandler, handler);
        }
        while (prevHandler != System.Threading.Interlocked.CompareExchange(ref _feedbackClickHandler, nextHandler, prevHandler));
    }

    /// <summary>
    /// Same pattern for _desktopClickHandler, which DesktopMenuItemClicked invokes from the "Source
    /// code" item.
    /// </summary>
    public void AddDesktopClickHook(EventHandler handler)
    {
        EventHandler prevHandler, nextHandler;
        do
        {
            prevHandler = _desktopClickHandler;
            nextHandler = (EventHandler)Delegate.Combine(prevHandler, handler);
        }
        while (prevHandler != System.Threading.Interlocked.CompareExchange(ref _desktopClickHandler, nextHandler, prevHandler));
    }

    public void RemoveDesktopClickHook(EventHandler handler)
    {
        EventHandler prevHandler, nextHandler;
        do
        {
            prevHandler = _desktopClickHandler;
            nextHandler = (EventHandler)Delegate.Remove(prevHandler, handler);
        }
        while (prevHandler != System.Threading.Interlocked.CompareExchange(ref _desktopClickHandler, nextHandler, prevHandler));
    }

    /// <summary>
    /// Same pattern for _updateHandler, which the "Communication..." item's lambda invokes.
    /// </summary>
    public void AddUpdateHook(EventHandler handler)
    {
        EventHandler prevHandler, nextHandler;
        do
        {
            prevHandler = _updateHandler;
            nextHandler = (EventHandler)Delegate.Combine(prevHandler, handler);
        }
        while (prevHandler != System.Threading.Interlocked.CompareExchange(ref _updateHandler, nextHandler, prevHandler));
    }

    public void RemoveUpdateHook(EventHandler handler)
    {
        EventHandler prevHandler, nextHandler;
        do
        {
            prevHandler = _updateHandler;
            nextHandler = (EventHandler)Delegate.Remove(prevHandler, handler);
        }
        while (prevHandler != System.Threading.Interlocked.CompareExchange(ref _updateHandler, nextHandler, prevHandler));
    }

    /// <summary>
    /// The icon stays owned by this controller, which hides and disposes it in Dispose(true).
    /// </summary>
    public NotifyIcon GetNotifyIcon()
    {
        return _notifyIcon;
    }

    /// <summary>
    /// Example: "VK_CONTROL+VK_V" becomes "(CONTROL+V)", since every "VK_" and then every remaining
    /// underscore is stripped. An unset or whitespace-only setting yields an empty string, leaving
    /// the caption as the label and the newline only.
    /// </summary>
    private string GetCurrentlyBoundHotkey()
    {
        // The setting is read twice; both reads come from the service at the moment the caption is
        // built.
        if (!string.IsNullOrWhiteSpace(_settingsService.CustomGlobalHotkey))
        {
            return "(" + _settingsService.CustomGlobalHotkey
                .Replace("VK_", "")
                .Replace("_", string.Empty) + ")";
        }

        return string.Empty;
    }

    public void Initialize()
    {
    }

    public void Dispose()
    {
        Dispose(true);
        // Cleanup has already run, so the finalizer is not needed for this instance.
        GC.SuppressFinalize(this);
    }

    ~TrayIconController()
    {
        // Passes false, so no managed objects are touched from the finalizer thread.
        Dispose(false);
    }

    private void Dispose(bool managedDisposing)
    {
        // Guards against a repeated call: a second Dispose does nothing. With managedDisposing
        // false, as in the finalizer, the unsubscribe and icon disposal are skipped and only the
        // flag is set.
        if (!_disposed)
        {
            if (managedDisposing)
            {
                _settingsService.CustomGlobalHotkeyChanged -= OnCustomGlobalHotkeyChanged;

                // Hidden before disposal so that the icon leaves the notification area.
                _notifyIcon.Visible = false;
                _notifyIcon.SafeDispose();
            }
        }
        _disposed = true;
    }

    private static void OnNotifyIconBalloonTipClicked(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Like the handlers below, it invokes the field's current value with the menu item as sender.
    /// The ?. operator skips the call when no hook is attached.
    /// </summary>
    private void QuitMenuItemClicked(object sender, EventArgs e)
    {
        _quitHandler?.Invoke(sender, e);
    }

    private void OpenMenuItemClicked(object sender, EventArgs e)
    {
        _settingsClickHandler?.Invoke(sender, e);
    }

    private void SyncMenuItemClicked(object sender, EventArgs e)
    {
        _syncClickHandler?.Invoke(sender, e);
    }

    private void WikiMenuItemClicked(object sender, EventArgs e)
    {
        _wikiClickHandler?.Invoke(sender, e);
    }

    private void DiscussMenuItemClicked(object sender, EventArgs e)
    {
        _discussClickHandler?.Invoke(sender, e);
    }

    private void FeedbackMenuItemClicked(object sender, EventArgs e)
    {
        _feedbackClickHandler?.Invoke(sender, e);
    }

    private void DesktopMenuItemClicked(object sender, EventArgs e)
    {
        _desktopClickHandler?.Invoke(sender, e);
    }

    private void OnCustomGlobalHotkeyChanged(object sender, ValueChangedEventArgs<string> e)
    {
        // Uses the same format string as the constructor, so an emptied setting leaves only the
        // label and the newline.
        _quickSearchCurrentContextMenuItem.Text = string.Format("Search Intruder\n{0}", GetCurrentlyBoundHotkey());
    }
}

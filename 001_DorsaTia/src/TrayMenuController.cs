/*
 * Builds the tray notification icon and its context menu. The constructor loads the app icon from
 * resources, creates the NotifyIcon with a click handler, fills a list of quote strings, and wires
 * ten menu items to numbered handler methods before adding most of them, with separators, to the
 * menu. Disposal follows the standard finalizer pattern, with Dispose(bool) doing the cleanup for
 * both paths.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Resources;
using System.Windows;
using DorsaTia.AppBase;
using DorsaTia.AppBase.Encryption;
using DorsaTia.AppBase.Patterns;
using DorsaTia.AppBase.Resources;
using DorsaTia.AppBase.Resources.Wpf;
using DorsaTia.AppBase.UI;
using DorsaTia.AppBase.UI.Wpf;
using DorsaTia.AppBase.UI.Wpf.Icons;
using DorsaTia.AppBase.UI.Wpf.WebControls;
using DorsaTia.UI.Common;
using DorsaTia.UI.Common.Icons;
using MenuItem = System.Windows.Forms.MenuItem;
using NotifyIcon = System.Windows.Forms.NotifyIcon;
using WinFormsApp = System.Windows.Forms.Application;

public sealed partial class TrayMenuController : IDisposable
{
    private readonly NotifyIcon _notificationIcon;
    /// <summary>
    /// The pause and resume items are kept as fields, unlike the other menu items, which are
    /// locals.
    /// </summary>
    private readonly MenuItem _pauseMenuItem;
    private readonly MenuItem _resumeMenuItem;
    private readonly Random _random;
    /// <summary>
    /// Five quote strings from resources, kept in insertion order alongside the shared Random
    /// instance.
    /// </summary>
    private readonly List<string> _quotes;
    private bool _isRunning;
    /// <summary>
    /// Delegate fields for the icon click and for each of the ten numbered menu handlers; each
    /// stays null until assigned.
    /// </summary>
    private EventHandler _iconClicked;
    private EventHandler _menuItemOneClicked;
    private EventHandler _menuItemTwoClicked;
    private EventHandler _menuItemThreeClicked;
    private EventHandler _menuItemFourClicked;
    private EventHandler _menuItemFiveClicked;
    private EventHandler _menuItemSixClicked;
    private EventHandler _menuItemSevenClicked;
    private EventHandler _menuItemEightClicked;
    private EventHandler _menuItemNineClicked;
    private EventHandler _menuItemTenClicked;

    public TrayMenuController()
    {
        System.Drawing.Icon appIcon = null;
        var iconUri = new Uri(AppResources.AppIconFilePath, UriKind.Relative);
        StreamResourceInfo iconStreamResource = System.Windows.Application.GetResourceStream(iconUri);
        // When no resource stream comes back, the tray icon is created with a null Icon.
        if (iconStreamResource != null)
        {
            appIcon = new System.Drawing.Icon(iconStreamResource.Stream);
        }

        // Visible is set at creation, so the icon appears in the tray as soon as the constructor
        // reaches this point.
        _notificationIcon = new NotifyIcon
        {
            Text = AppResources.GuiAppName,
            Icon = appIcon,
            Visible = true
        };
        _notificationIcon.Click += OnIconClick;

        _random = new Random();
        _quotes = new List<string>();
        _quotes.Add(GuiResourcesWpf.GuiQuotesQuote2);
        _quotes.Add(GuiResourcesWpf.GuiQuotesQuote3);
        _quotes.Add(GuiResourcesWpf.GuiQuotesQuote14);
        _quotes.Add(GuiResourcesWpf.GuiQuotesQuote21);
        _quotes.Add(GuiResourcesWpf.GuiQuotesQuote22);

        // Each item's caption comes from resources, and its click goes to the matching numbered
        // handler, OnMenuItemOne through OnMenuItemTen.
        MenuItem guiPopupMessage = new MenuItem(GuiResourcesWpf.GuiPopupMessage, OnMenuItemOne);
        _resumeMenuItem = new MenuItem(GuiResourcesWpf.GuiResume, OnMenuItemTwo);
        _pauseMenuItem = new MenuItem(GuiResourcesWpf.GuiPause, OnMenuItemThree);
        MenuItem autoTriggerCheckBox = new MenuItem(GuiResourcesWpf.GuiAutoTriggerMenuItem, OnMenuItemFour);
        MenuItem urlTriggerCheckBox = new MenuItem(GuiResourcesWpf.GuiUrlTriggerMenuItem, OnMenuItemFive);
        MenuItem playSoundCheckBox = new MenuItem(GuiResourcesWpf.GuiPlaySound, OnMenuItemSix);
        MenuItem showPopupCheckBox = new MenuItem(GuiResourcesWpf.GuiShowPopup, OnMenuItemSeven);
        MenuItem registerMenuItem = new MenuItem(GuiResourcesWpf.GuiRegisterHotkeyMenuItemFormat, OnMenuItemEight);
        MenuItem aboutMenuItem = new MenuItem(GuiResourcesWpf.GuiAboutHotkeyMenuItemFormat, OnMenuItemNine);
        MenuItem settingsMenuItem = new MenuItem(GuiResourcesWpf.GuiSettingsMenuItem, OnMenuItemTen);

        _notificationIcon.ContextMenu = new System.Windows.Forms.ContextMenu();
        _notificationIcon.ContextMenu.MenuItems.Add(autoTriggerCheckBox);
        _notificationIcon.ContextMenu.MenuItems.Add(urlTriggerCheckBox);
        _notificationIcon.ContextMenu.MenuItems.Add(playSoundCheckBox);
        _notificationIcon.ContextMenu.MenuItems.Add(showPopupCheckBox);
        // Each call that adds the separator string creates a new MenuItem, splitting the menu into
        // a toggle group, a register group, an about-and-settings group and a popup group.
        _notificationIcon.ContextMenu.MenuItems.Add(GuiResources.GuiMenuItemSeparator);
        _notificationIcon.ContextMenu.MenuItems.Add(registerMenuItem);
        _notificationIcon.ContextMenu.MenuItems.Add(GuiResources.GuiMenuItemSeparator);
        _notificationIcon.ContextMenu.MenuItems.Add(aboutMenuItem);
        _notificationIcon.ContextMenu.MenuItems.Add(settingsMenuItem);
        _notificationIcon.ContextMenu.MenuItems.Add(GuiResources.GuiMenuItemSeparator);
        _notificationIcon.ContextMenu.MenuItems.Add(guiPopupMessage);
    }

    /// <summary>
    /// Runs only if Dispose was not called, passing false to Dispose(bool).
    /// </summary>
    ~TrayMenuController()
    {
        Dispose(false);
    }

    /// <summary>
    /// Suppressing finalization after Dispose(true) stops the finalizer from calling Dispose(false)
    /// a second time.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}

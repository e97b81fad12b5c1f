/*
 * Boots and runs a single-instance WPF desktop app on MvvmCross: the constructor hooks every
 * global error source and startup checks, then OnStartup builds the main window, sets up
 * MvvmCross, applies settings, builds the navigation menu and links analytics before showing the
 * window. Services resolved during MvvmCross setup are cached in fields that later steps and menu
 * handlers use, so OnStartup's order matters. Unhandled errors from the dispatcher, app domain and
 * task scheduler all funnel into ReportException, which reports once and forces shutdown. Settings
 * change events and menu clicks drive page navigation and switching between compact and expanded
 * desktop layouts.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using BugSense;
using BugSense.Model;
using DorsaTia.Core;
using DorsaTia.Core.Analytics;
using DorsaTia.Core.Exceptions;
using DorsaTia.Core.Services;
using DorsaTia.Core.ViewModels;
using DorsaTia.UI.Common.CustomControls;
using DorsaTia.UI.Common.Dialogs;
using DorsaTia.Windows.Common;
using DorsaTia.Windows.Common.Engine;
using DorsaTia.Windows.Desktop.Views;
using JanZeman.Com.System;
using Microsoft.Win32;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Exceptions;

#pragma warning disable HAA0401 // Possible allocation of reference type enumerator

namespace App
{
    public sealed partial class MainApplication : Application, IAnalyzableApp
    {
        #region Fields
        /// <summary>
        /// Lets OnActivated run its one-time work only on the first activation.
        /// </summary>
        private bool _activated;
        /// <summary>
        /// Re-entrancy guard for SwitchDesktopUi; it is set for the duration of one switch.
        /// </summary>
        private bool _switchingDesktopUi;
        /// <summary>
        /// Set by ReportException just before reporting, after which every further report is
        /// skipped.
        /// </summary>
        private bool _exiting;
        private NavigationMenu _navigationMenu;
        private TranslationService _translationService;
        private ILocalDatabase _localDb;
        private ISettingsService _settingsService;
        private IBrowsingService _browsingService;
        private IWindowService _windowService;
        private IClipboardService _clipboardService;
        private HomeViewModel _homeViewModel;
        /// <summary>
        /// Holds a failure from ReportCrashes in the constructor until LinkAnalytics can send it,
        /// because the analytics service is only resolved after MvvmCross setup.
        /// </summary>
        private Exception _prelaunchException;
        private IAnalyticsService _analyticsService;
        private MainWindow _mainWindow;
        #endregion
        #region Constructor
        /// <summary>
        /// Error handlers are attached before any other work so that a failure in the
        /// single-instance check or crash-reporting setup still reaches ReportException.
        /// </summary>
        public MainApplication()
        {
            try
            {
                DispatcherUnhandledException += OnDispatcherUnhandledException;
                AppDomain.CurrentDomain.UnhandledException += OnAppDomainUnhandledException;
                TaskScheduler.UnobservedTaskException += OnTaskSchedulerUnobservedTaskException;
                SystemEvents.SessionEnded += OnSystemEventSessionEnded;
                // Both session end events force shutdown, so the app does not wait on windows or
                // prompts while the system logs off.
                SessionEnding += (sender, e) =>
                {
                    EnforceShutdown();
                };

                // A second instance shows a dialog and shuts down, returning before ReportCrashes,
                // so crash reporting is never started for it.
                if (IsAlreadyRunning())
                {
                    DorsaTiaDialog.ShowDialog(StringLookup.vt(-1662748487), StringLookup.vt(-1662748837),
                        DialogButton.OK, null);
                    EnforceShutdown();
                    return;
                }
                ReportCrashes();
            }
            catch (Exception ex)
            {
                // Any constructor failure goes through the same path as unhandled errors, which
                // also shuts the app down.
                ReportException(ex);
            }
        }
        #endregion

        #region Properties
        public MainWindow GetMainWindow()
        {
            return _mainWindow;
        }

        private void SetMainWindow(MainWindow window)
        {
            _mainWindow = window;
        }
        #endregion

        #region Event Handling
        internal void ReportException(Exception e)
        {
            // Only the first exception past the filter below is reported: the flag is set before the
            // report, so every later call returns at once. A null exception is ignored.
            if (_exiting || e == null) return;
            // ae is null unless the exception is an AggregateException, and then the stack-trace
            // filter below never matches.
            var ae = e.As<AggregateException>();
            var inner = ae?.InnerException?.StackTrace;
            // A matching exception returns before _exiting is set, so it is neither reported nor a
            // cause of shutdown, and later exceptions can still be reported.
            if (inner?.Contains("UnexpectedEndOfStream", StringComparison.InvariantCultureIgnoreCase) == true)
            {
                return;
            }
            _exiting = true;
            try
            {
                BugHandler.Handle(e, null, false, false, true, false);
            }
            catch
            {
                // Returning here still runs the finally block, so a failing report still ends in
                // shutdown.
                return;
            }
            finally
            {
                EnforceShutdown();
            }
        }

        private void OnSplashButtonClicked(Action nextAction)
        {
            try
            {
                // The splash gets the settings service and the action to hand on; ShowDialog
                // blocks until the splash closes.
                var w = new SplashIntro(_settingsService, nextAction);
                w.ShowDialog();
            }
            catch (Exception ex)
            {
                // Splash failures go to BugHandler.Report rather than ReportException, so they
                // neither set _exiting nor call EnforceShutdown from here.
                BugHandler.Report(ex, 
                    "Exception occured during intro",
                    true,
                    true,
                    true);
            }
        }
        #endregion

        #region Methods
        private void ReportCrashes()
        {
            try
            {
                // The exception manager's own dispatcher event is routed to the same handler as
                // the application's, and session data is kept in a DorsaTia folder under the
                // roaming application-data directory.
                var exceptionManager = new ExceptionManager(Current);
                exceptionManager.DispatcherUnhandledException += OnDispatcherUnhandledException;
                BugSenseHandler.Instance.InitAndStartSession(exceptionManager, "YOUR_BUGSENSE_API_KEY", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DorsaTia"));
            }
            catch (Exception ex)
            {
                // Not reported here because analytics does not exist yet; LinkAnalytics sends it
                // later.
                _prelaunchException = ex;
            }
        }
        private static bool IsAlreadyRunning()
        {
            // The count includes this process, so one other running copy gives 2 and returns true.
            // Any process with the same name counts, whatever its path.
            return Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Length > 1;
        }
        private void LinkAnalytics()
        {
            // If no analytics service is registered, the field stays null and OnActivatedCore's
            // null-conditional call does nothing.
            if (!Mvx.TryResolve<IAnalyticsService>(out _analyticsService)) return;
            _analyticsService.Init(this, "YOUR_ANALYTICS_TRACKING_ID", "YOUR_ANALYTICS_CLIENT_ID", "YOUR_ANALYTICS_CLIENT_SECRET");
            _analyticsService.ReportAppEvent("App", "Start", null, 0);
            if (_prelaunchException != null)
            {
                BugHandler.ReportToAnalytics(_prelaunchException, "App", true);
            }
        }

        private void OnActivatedCore()
        {
            _analyticsService?.ReportAppEvent("App", "Activated", null, 0);
        }
        #region Overrides
        /// <summary>
        /// The main window is created first because InitializeMvvmCross uses it as the presentation
        /// host, and _settingsService is only set inside that call, so ApplySettings,
        /// CreateNavigationMenu and the ShowSplash check must come after it.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            AppBootstrap.ayt();
            AppBootstrap.ayu(null);
            AppBootstrap.ayw();
            ConfigureAppResources();

            MainWindow = new MainWindow();
            SetMainWindow((MainWindow)MainWindow);

            InitializeMvvmCrossCore();
            ApplySettings();
            CreateNavigationMenu();

            LinkAnalytics();

            if (_settingsService.ShowSplash)
            {
                // The window's Show method is passed to the splash as its next action rather than
                // being called here.
                OnSplashButtonClicked(GetMainWindow().Show);
            }
            else
            {
                GetMainWindow().Show();
            }
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // WPF raises Activated each time the app regains focus; only the first one is
            // reported.
            if (_activated) return;
            _activated = true;
            OnActivatedCore();
        }
        #endregion

        private void InitializeMvvmCrossCore()
        {
            try
            {
                // Setup must come first to register services; start presents the first view model,
                // and only then does the locator hold the home view model.
                InitializeMvvmCross(GetMainWindow());
                StartMvvmCross();
                RegisterDocumentViewModels();
            }
            catch (Exception e)
            {
                // For a type-load failure each loader exception is reported separately before the
                // wrapped rethrow, since the outer exception does not carry their details in its
                // message.
                var rtle = e as ReflectionTypeLoadException;
                if (rtle != null)
                {
                    foreach (var ex in rtle.LoaderExceptions)
                    {
                        BugHandler.Report(ex, null, true, true, true);
                    }
                }
                // Wraps every setup failure, with the original as the inner exception, and
                // propagates it out of OnStartup.
                throw new AppLaunchException(StringLookup.vt(-1662749149), e);
            }
        }

        private void ConfigureAppResources()
        {
            int i = 0;
            while (true)
            {
                var k = "AppEmbeddedResource" + i;
                if (TryFindResource(k) == null)
                    break;
                i++;
            }
        }

        private void InitializeMvvmCross(ContentControl host)
        {
            // Views are presented into the main window's content through this region.
            var presenter = new ContentRegion(host);
            var setup = new AppSetup(Dispatcher, presenter);
            setup.Initialize();
            // The direct cast throws if the registered translation service is another
            // implementation.
            _translationService = (TranslationService)Mvx.Resolve<ITranslationService>();
            _localDb = Mvx.Resolve<ILocalDatabase>();
            _settingsService = Mvx.Resolve<ISettingsService>();
            _browsingService = Mvx.Resolve<IBrowsingService>();
            _windowService = Mvx.Resolve<IWindowService>();
            _clipboardService = Mvx.Resolve<IClipboardService>();
            RegisterViewModel();
        }

        private static void RegisterViewModel()
        {
            // Maps HomeViewModel to HomeView so MvvmCross can find the view for it.
            Mvx.Resolve<IMvxViewsContainer>().Add<HomeViewModel, HomeView>();
        }

        private static void StartMvvmCross()
        {
            // Also called on each layout switch, so it must be safe to call again after startup.
            Mvx.Resolve<IMvxAppStart>().Start(null);
        }

        private void RegisterDocumentViewModels()
        {
            IMvxViewModelLocator viewModelLocator;
            // Fails if no locator is registered; a locator of another type becomes null through
            // the as cast and fails at the home view model check instead.
            if (!Mvx.TryResolve(out viewModelLocator)) throw new MvxException(StringLookup.vt(-1662748934));
            var locator = viewModelLocator as DorsaTiaViewModelLocator;
            _homeViewModel = locator?.HomeViewModel;
            if (_homeViewModel == null) throw new MvxException(StringLookup.vt(-1662749040));
        }

        #region Settings
        private static void SetToolTipBehavior(bool showTooltips)
        {
            ToolTipsManager.SetToolTipBehavior(showTooltips);
        }

        private static void SetExpandOnMouseHover(bool value)
        {
            ClipListViewItem.ExpandOnMouseHover = value;
        }

        private static void SetPopupOnMouseHover(bool value)
        {
            ClipListViewItem.PopupOnMouseHover = value;
        }

        private void ApplySettings()
        {
            SetToolTipBehavior(_settingsService.ShowTooltips);
            SetExpandOnMouseHover(_settingsService.ExpandOnMouseHover);
            // Current values are applied now and the change events keep them in sync afterwards;
            // the tooltip setting has no change handler here, so it is applied only at startup.
            _settingsService.ExpandOnMouseHoverChanged += (sender, e) => SetExpandOnMouseHover(e.Value);
            SetPopupOnMouseHover(_settingsService.PopupOnMouseHover);
            _settingsService.PopupOnMouseHoverChanged += (sender, e) => SetPopupOnMouseHover(e.Value);
            _settingsService.DesktopUiChanged += OnDesktopUiChanged;
        }

        private void ToggleDesktopUi()
        {
            // Bounds are saved before the setting flips, because setting DesktopUi raises
            // DesktopUiChanged, which switches the layout at once.
            GetMainWindow()?.SaveDesktopBounds();
            // Compact becomes Expanded; any other value becomes Compact.
            _settingsService.DesktopUi = _settingsService.DesktopUi == DesktopUi.Compact
                ? DesktopUi.Expanded
                : DesktopUi.Compact;
        }

        private void SwitchDesktopUi()
        {
            if (_switchingDesktopUi) return;
            try
            {
                _switchingDesktopUi = true;
                // Restarting the app start presents the views again for the new layout, and then
                // the window applies its settings for it.
                StartMvvmCross();
                GetMainWindow()?.ApplyWindowSettings(false);
            }
            catch (Exception ex)
            {
                // A failed switch is reported but does not shut the app down, and the finally
                // block still clears the guard.
                BugHandler.Report(ex, null, true, true, true);
            }
            finally
            {
                _switchingDesktopUi = false;
            }
        }

        private void OnDesktopUiChanged(object sender, ValueChangedEventArgs<DesktopUi> e)
        {
            SwitchDesktopUi();
        }
        #endregion

        #region Menu event handling
        private void CreateNavigationMenu()
        {
            _navigationMenu = new NavigationMenu(_settingsService);
            // Each menu entry is bound to its handler through the menu's registration methods.
            _navigationMenu.awz(OnShowClicked);
            _navigationMenu.axb(OnExitClicked);
            _navigationMenu.axd(OnToggleDesktopUiClicked);
            _navigationMenu.axf(OnOpenClicked);
            _navigationMenu.axh(OnClipsClicked);
            _navigationMenu.axj((sender, e) => ShowPage(DorsaTiaPage.Notifications));
            _navigationMenu.axl((sender, e) => ShowPage(DorsaTiaPage.About));
            _navigationMenu.axn((sender, e) => ShowPage(DorsaTiaPage.Updates));
            _navigationMenu.axp(OnSettingsClicked);
            _navigationMenu.axr(OnFirstLinkClicked);
            _navigationMenu.axt(OnSecondLinkClicked);
        }

        /// <summary>
        /// The window is shown and activated before the page changes, so navigating from the menu
        /// also brings the app forward.
        /// </summary>
        private void ShowPage(DorsaTiaPage page)
        {
            GetMainWindow()?.ShowAndActivate();
            _homeViewModel.CurrentPage = page;
        }

        private void OnShowClicked(object sender, EventArgs e)
        {
            GetMainWindow()?.ShowAndActivate();
        }

        private void OnExitClicked(object sender, EventArgs e)
        {
            EnforceShutdown();
        }

        private void OnToggleDesktopUiClicked(object sender, EventArgs e)
        {
            ToggleDesktopUi();
        }

        private void OnOpenClicked(object sender, EventArgs e)
        {
            GetMainWindow()?.ShowAndActivate();
        }

        private void OnClipsClicked(object sender, EventArgs e)
        {
            ShowPage(DorsaTiaPage.Clips);
        }

        private void OnSettingsClicked(object sender, EventArgs e)
        {
            // Settings open through the home view model's command, not through ShowPage.
            _homeViewModel.OpenSettingsCommand.Execute();
        }

        private static void OnFirstLinkClicked(object sender, EventArgs e)
        {
            // The URL comes from the string table; opening is attempted through
            // BrowserHelper.TryToOpenUrl.
            BrowserHelper.TryToOpenUrl(StringLookup.vt(-1662749363), null, null);
        }

        private static void OnSecondLinkClicked(object sender, EventArgs e)
        {
            BrowserHelper.TryToOpenUrl(StringLookup.vt(-1662749349), null, null);
        }
        #endregion

        #region Window events
        private void OnSystemEventSessionEnded(object sender, SessionEndedEventArgs e)
        {
            EnforceShutdown();
        }

        private void OnAppDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // A thrown object that is not an Exception becomes null, which ReportException
            // ignores.
            ReportException(e.ExceptionObject as Exception);
        }

        private void OnTaskSchedulerUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            // Marking the exception observed keeps the runtime's unobserved-task policy from
            // escalating it; the app still shuts down through ReportException.
            e.SetObserved();
            ReportException(e.Exception);
        }

        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Handled stops the dispatcher from treating the error as fatal, so shutdown goes
            // through ReportException's EnforceShutdown instead.
            e.Handled = true;
            ReportException(e.Exception);
        }
        #endregion

        #endregion
    }
}

/*
 * Starts and stops the WPF desktop application and sends unhandled exceptions from the dispatcher,
 * the app domain and the task scheduler into one crash path. The constructor refuses to run when
 * another copy is already running, then hooks the exception and session-end events. OnStartup then
 * boots MvvmCross, creates the shell window, resolves services into fields, wires settings
 * handlers and the tray icon, starts analytics and shows the window, optionally behind a splash.
 * HandleException maps the exception to a CrashReason, reports it, shows a dialog, may open a help
 * page, and ends in ShutDownAbruptly, which releases resources and kills the process. Two flags
 * limit the crash path and the shutdown to one run each.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using BugSense;
using BugSense.Model;
using Microsoft.Win32;
using DorsaTia.Core;
using DorsaTia.Core.Analytics;
using DorsaTia.Core.Exceptions;
using DorsaTia.Core.Licensing;
using DorsaTia.Core.Services;
using DorsaTia.Core.ViewModels;
using DorsaTia.UI.Common.CustomControls;
using DorsaTia.UI.Common.Dialogs;
using DorsaTia.Windows.Common;
using DorsaTia.Win.Common.Engine;
using DorsaTia.Win.Common.Licensing;
using DorsaTia.Logic;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Core;
using JanZeman.Com.System;
using CoreResources = DorsaTia.Core.Properties.Resources;

namespace App.Desktop
{
    public sealed partial class DesktopApp : Application, IAnalyzableApp
    {
        /// <summary>
        /// Set on the first OnActivated, so the activation event goes to analytics once per run.
        /// </summary>
        private bool _appActivated;
        /// <summary>
        /// Re-entrancy flag read and written only by ReapplyWindowLayout.
        /// </summary>
        private bool _applyingDefaultLayout;
        /// <summary>
        /// Set at the start of ShutDownAbruptly. Later calls from the tray, the session events or
        /// the crash path then return at once.
        /// </summary>
        private bool _exiting;
        /// <summary>
        /// Set by HandleException once it commits to crashing. A second exception that arrives
        /// meanwhile, for example on another thread while the dialog is up, is then ignored.
        /// </summary>
        private bool _unexpectedlyShutDown;
        private TrayIconController _trayIcon;
        private TranslationService _translationManager;
        private ILocalDatabase _localDatabase;
        private ISettingsService _settingsService;
        private IBrowsingService _browsingService;
        private IWindowService _windowService;
        private IClipboardService _clipboardService;
        private HomeViewModel _homeViewModel;
        /// <summary>
        /// Holds an exception from bug-reporter setup, which runs before analytics exists.
        /// InitializeAnalytics forwards it once the service is resolved.
        /// </summary>
        private Exception _exception;
        private IAnalyticsService _analyticsService;
        /// <summary>
        /// Null until OnStartup assigns it, which is why callers reach the window through the
        /// null-conditional operator.
        /// </summary>
        private ShellWindow _mainWindow;

        public DesktopApp()
        {
            try
            {
                // Subscribed first, before anything in the constructor that can fail on the UI
                // thread.
                DispatcherUnhandledException += OnDispatcherUnhandledException;

                // The check counts processes sharing this process's name, including this one. With
                // one other copy open the count is 2, so it returns true.
                if (IsAnotherInstanceRunning())
                {
                    DorsaTiaDialog.ShowDialog(CoreResources.AlreadyOpened_Title, CoreResources.AlreadyOpened_Message);
                    // No services, view model or tray icon exist yet, so every null-conditional
                    // step in ShutDownAbruptly is skipped and the process is killed.
                    ShutDownAbruptly();
                    return;
                }

                // Runs after the single-instance check, so a second copy never starts a
                // bug-reporting session.
                InitializeBugReporter();

                AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
                // SetObserved marks the task exception as observed before it enters the shared
                // crash path.
                TaskScheduler.UnobservedTaskException += (sender, e) =>
                {
                    e.SetObserved();
                    HandleException(e.Exception);
                };
                // Both the system session-end event and the application's own SessionEnding end
                // the process through ShutDownAbruptly. Whichever fires second finds _exiting set.
                SystemEvents.SessionEnded += OnSessionEnded;
                SessionEnding += OnSessionEnding;
            }
            catch (Exception crashException)
            {
                // A failure during construction enters the same crash path, which ends by killing
                // the process.
                HandleException(crashException);
            }
        }

        /// <summary>
        /// Returns null before OnStartup has created the window.
        /// </summary>
        public ShellWindow GetShellWindow()
        {
            return _mainWindow;
        }

        private void SetShellWindow(ShellWindow shellWindow)
        {
            _mainWindow = shellWindow;
        }

        internal void HandleException(Exception exception)
        {
            // Handlers on several threads call this, including the task scheduler's
            // finalizer-thread event. A null argument returns here, which also covers an
            // ExceptionObject that is not an Exception.
            if (_unexpectedlyShutDown || exception == null)
                return;

            // An AggregateException wrapping an UnauthorizedAccessException or IOException whose
            // stack trace mentions ThrowCannotOpenException returns quietly. The once-only flag is
            // not set by then, so a later exception is still handled.
            if (exception is AggregateException)
            {
                if (exception.InnerException != null && exception.InnerException.StackTrace != null)
                {
                    if (exception.InnerException is UnauthorizedAccessException || exception.InnerException is IOException)
                    {
                        if (exception.InnerException.StackTrace.Contains("ThrowCannotOpenException", StringComparison.InvariantCultureIgnoreCase))
                        {
                            return;
                        }
                    }
                }
            }

            // Set before any reporting. Exceptions thrown by the crash handling itself, or by
            // other threads in the meantime, then return at the top instead of nesting.
            _unexpectedlyShutDown = true;

            try
            {
                // The first matching test wins, so the order matters: a DatabaseCreationException
                // becomes MissingPermissions even if it also counts as a DatabaseException. Clock
                // manipulation is also recognised one level down as the inner exception; the other
                // tests look only at the outer exception.
                CrashReason crashReason = CrashReason.Unknown;

                if (exception is DatabaseCreationException)
                    crashReason = CrashReason.MissingPermissions;
                else if (exception is DatabaseException)
                    crashReason = CrashReason.DatabaseProblem;
                else if (exception is OutOfMemoryException)
                    crashReason = CrashReason.OutOfMemoryException;
                else if (exception is InvalidWmiException)
                    crashReason = CrashReason.DamagedWmi;
                else if (exception is COMException)
                    crashReason = CrashReason.DamagedWindowsInstaller;
                else if (exception.IsWindowsDiskFull())
                    crashReason = CrashReason.DiskIsFull;
                else if (exception is ClockManipulationException || exception.InnerException is ClockManipulationException)
                    crashReason = CrashReason.ClockManipulation;

                // Damaged WMI is not sent to the bug reporter. For the other reasons the second
                // argument is true exactly when the reason was recognised: OutOfMemoryException
                // gives true, an unmatched NullReferenceException gives false.
                if (crashReason != CrashReason.DamagedWmi)
                    BugHandler.Report(exception, crashReason != CrashReason.Unknown, true);

                // The dialog, then the help page, then the finally block; ShutDownAbruptly runs
                // even if either step throws.
                ShowCrashMessage(exception, crashReason);
                ProceedWithCrash(crashReason);
            }
            catch (Exception ex)
            {
                // Failures inside crash handling are reported under their own tag, and the finally
                // block still shuts down.
                BugHandler.Report(ex, false, true, "UCA_HandleException");
            }
            finally
            {
                ShutDownAbruptly();
            }
        }

        /// <summary>
        /// ShowDialog blocks until the splash closes. The shell window's Show is handed in as
        /// closedCallback rather than called here. A failure is reported instead of ending startup.
        /// </summary>
        private void ShowSplashIntro(Action closedCallback)
        {
            try
            {
                new SplashIntro(_settingsService, closedCallback).ShowDialog();
            }
            catch (Exception ex)
            {
                BugHandler.Report(ex, true, true, "UCAShowSplashIntro");
            }
        }

        private void InitializeBugReporter()
        {
            try
            {
                // The reporter engine wraps the current Application and raises its own dispatcher
                // event, which goes to the same handler as the application's. Crash data is kept
                // in a folder under the roaming application-data folder.
                var engine = new ExceptionManager(Current);
                engine.DispatcherUnhandledException += OnDispatcherUnhandledException;

                BugSenseHandler.Instance.InitAndStartSession(engine, "YOUR_BUGSENSE_API_KEY", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "bugseed"));
            }
            catch (Exception ex)
            {
                // Not reported here because analytics does not exist yet; InitializeAnalytics
                // sends it later.
                _exception = ex;
            }
        }

        private static bool IsAnotherInstanceRunning()
        {
            return Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Length > 1;
        }

        private void InitializeAnalytics()
        {
            // TryResolve leaves the field null when no analytics service is registered, and
            // ReportAppActivated checks for that null.
            if (!Mvx.TryResolve(out _analyticsService))
                return;

            // Init is given this app and the bug reporter's AppVersion; the app-open event is sent
            // right after.
            _analyticsService.Init(this, "YOUR_ANALYTICS_APP_ID", "1.0.0", BugSenseHandler.Instance.AppVersion);
            _analyticsService.ReportAppEvent(CoreResources.AnalyticsCategory_AppStateChange, CoreResources.AnalyticsAction_AppOpen);

            if (_exception != null)
                BugHandler.ReportToAnalytics(_exception, CoreResources.AnalyticsCategory_AppErrorState, true);
        }

        private void ReportAppActivated()
        {
            if (_analyticsService == null)
                return;

            _analyticsService.ReportAppEvent(CoreResources.AnalyticsCategory_AppStateChange, CoreResources.AnalyticsAction_AppActivated);
        }

        /// <summary>
        /// Order matters here. The bootstrapper runs before anything resolves from Mvx, and the
        /// shell window must exist before SetupInitialization hands it to AppSetup. The tray icon
        /// needs _settingsService and _homeViewModel, which SetupInitialization fills, and
        /// analytics starts after setup so its service can be resolved. An exception from
        /// SetupInitialization is rethrown out of OnStartup.
        /// </summary>
        protected override void OnStartup(StartupEventArgs args)
        {
            base.OnStartup(args);

            AppBootstrapper.Initialize();
            AppBootstrapper.Configure(null);

            ApplyDefaultLayout();

            MainWindow = new ShellWindow();
            SetShellWindow((ShellWindow)MainWindow);

            SetupInitialization();
            CreateTrayIcon();

            InitializeAnalytics();

            // _settingsService was filled in DetermineBasicServices. With the splash on, the
            // window appears through the splash's callback.
            if (_settingsService.ShowSplash)
            {
                ShowSplashIntro(GetShellWindow().Show);
            }
            else
            {
                GetShellWindow().Show();
            }
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            // Only the first activation is reported; analytics was initialized in OnStartup. Later
            // activations return here.
            if (_appActivated) return;

            _appActivated = true;

            ReportAppActivated();
        }

        /// <summary>
        /// DetermineBasicServices comes first because it fills _settingsService, which
        /// AssignManagers reads; StartApp runs before the view-model locator is read. Failures are
        /// reported and rethrown, so startup does not continue with half-filled fields.
        /// </summary>
        private void SetupInitialization()
        {
            try
            {
                DetermineBasicServices(GetShellWindow());
                StartApp();

                DetermineViewModels();
                AssignManagers();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // Loader exceptions are reported one by one because the outer exception alone does
                // not show which types failed to load.
                BugHandler.Report(ex);
                foreach (Exception exception in ex.LoaderExceptions)
                {
                    BugHandler.Report(exception);
                }
                throw;
            }
            catch (Exception ex)
            {
                BugHandler.Report(ex);
                throw;
            }
        }
        /// <summary>
        /// Probes DesktopFramework_Default0, 1, 2 and so on in order and stops at the first key
        /// TryFindResource cannot find. With keys 0 and 1 present, it stops at 2.
        /// </summary>
        private void ApplyDefaultLayout()
        {
            int frameworksCount = 0;

            while (true)
            {
                var desiredDefaultFramework = "DesktopFramework_Default" + frameworksCount;
                var existingFramework = TryFindResource(desiredDefaultFramework);
                if (existingFramework == null)
                {
                    break;
                }

                frameworksCount++;
            }
        }

        /// <summary>
        /// AppSetup gets the UI Dispatcher and a host wrapping the shell window. The service fields
        /// are resolved only after setup.Initialize() returns. The translation service is cast to
        /// the concrete TranslationService, whose out-of-storage texts ShowCrashMessage uses; any
        /// other implementation throws InvalidCastException here.
        /// </summary>
        private void DetermineBasicServices(ContentControl content)
        {
            try
            {
                var contentHost = new ContentHost(content);
                var setup = new AppSetup(Dispatcher, contentHost);
                setup.Initialize();

                _translationManager = (TranslationService)Mvx.Resolve<ITranslationService>();
                _localDatabase = Mvx.Resolve<ILocalDatabase>();
                _settingsService = Mvx.Resolve<ISettingsService>();
                _browsingService = Mvx.Resolve<IBrowsingService>();
                _windowService = Mvx.Resolve<IWindowService>();
                _clipboardService = Mvx.Resolve<IClipboardService>();

                RegisterViews();
            }
            catch (ReflectionTypeLoadException ex)
            {
                BugHandler.Report(ex);
                foreach (Exception exception in ex.LoaderExceptions)
                {
                    BugHandler.Report(exception);
                }
                throw;
            }
            catch (Exception ex)
            {
                BugHandler.Report(ex);
                throw;
            }
        }

        private static void RegisterViews()
        {
            // Pairs each view model with its desktop view in the MvvmCross view container.
            Mvx.Resolve<IMvxViewsContainer>().Add<HomeViewModel, DorsaTia.Windows.Desktop.Views.HomeView>();
            Mvx.Resolve<IMvxViewsContainer>().Add<SettingsViewModel, DorsaTia.Windows.Desktop.Views.SettingsView>();
        }

        private static void StartApp()
        {
            Mvx.Resolve<IMvxAppStart>().Start();
        }

        private void DetermineViewModels()
        {
            // The locator is cast to the concrete DorsaTiaViewModelLocator to reach its
            // HomeViewModel, which the tray hooks and ShutDownAbruptly use.
            var viewmodelLocator = (DorsaTiaViewModelLocator)Mvx.Resolve<IMvxViewModelLocator>();

            _homeViewModel = viewmodelLocator.HomeViewModel;
        }

        private static void SwitchToTooltip(bool show)
        {
            ToolTipsManager.SetToolTipBehavior(show);
        }

        private static void ApplyMouseHoverExpansion(bool expand)
        {
            ClipListViewItem.ExpandOnMouseHover = expand;
        }

        private static void ApplyMouseHoverPopup(bool popup)
        {
            ClipListViewItem.PopupOnMouseHover = popup;
        }

        /// <summary>
        /// Tooltips are set once from the current setting. Hover expansion and popup are applied
        /// now and again on each change event. Their values go into static members of
        /// ClipListViewItem, so every item shares them.
        /// </summary>
        private void AssignManagers()
        {
            SwitchToTooltip(_settingsService.ShowTooltips);
            ApplyMouseHoverExpansion(_settingsService.ExpandOnMouseHover);

            _settingsService.ExpandOnMouseHoverChanged += (s, e) =>
            {
                ApplyMouseHoverExpansion(e.Value);
            };

            ApplyMouseHoverPopup(_settingsService.PopupOnMouseHover);
            _settingsService.PopupOnMouseHoverChanged += (s, e) => ApplyMouseHoverPopup(e.Value);

            // Layout setting changes are routed to ReapplyWindowLayout.
            _settingsService.DesktopUiChanged += OnDesktopUiChanged;
        }

        private void ChangeClipsLayout()
        {
            // The bounds are saved before the layout setting changes, so the current window size
            // is stored first.
            GetShellWindow()?.SaveWindowBounds();

            // Toggles between the two layouts. Any value other than Default becomes Default.
            _settingsService.DesktopUi = _settingsService.DesktopUi == DesktopUi.Default ? DesktopUi.Mini : DesktopUi.Default;
        }

        private void ReapplyWindowLayout()
        {
            // Re-entrancy guard for when ApplyWindowSettings raises another layout change. The
            // flag is cleared in finally, so a failure does not block later calls. The app is not
            // started again: that would open a second clip window over the same model.
            if (_applyingDefaultLayout)
                return;

            try
            {
                _applyingDefaultLayout = true;

                GetShellWindow()?.ApplyWindowSettings(false);
            }
            catch (Exception ex)
            {
                // Errors are reported and swallowed, so a failed layout reapply leaves the app
                // running.
                BugHandler.Report(ex);
            }
            finally
            {
                _applyingDefaultLayout = false;
            }
        }

        /// <summary>
        /// Runs after SetupInitialization, so _homeViewModel and _settingsService are set when the
        /// hooks are added. Each hook's target is fixed here: Settings toggles the layout, Sync
        /// opens Favorites, Wiki opens Folders, Discuss opens Sync, Feedback runs the settings
        /// command, Desktop opens the source-code page and Update opens the contact page.
        /// </summary>
        private void CreateTrayIcon()
        {
            _trayIcon = new TrayIconController(_settingsService);
            _trayIcon.AddClickHook((s, e) => GetShellWindow()?.ActivateWindow());
            // Quit goes straight to ShutDownAbruptly, which kills the process rather than running
            // the normal WPF shutdown.
            _trayIcon.AddQuitHook((s, e) => ShutDownAbruptly());
            _trayIcon.AddSettingsClickHook((s, e) => ChangeClipsLayout());
            _trayIcon.AddQuickClickHook(OnTrayShow);
            _trayIcon.AddHistoryClickHook(OnTrayShowClips);
            _trayIcon.AddSyncClickHook((s, e) =>
            {
                GetShellWindow()?.ActivateWindow();
                _homeViewModel.CurrentPage = DorsaTiaPage.Favorites;
            });
            _trayIcon.AddWikiClickHook((s, e) =>
            {
                GetShellWindow()?.ActivateWindow();
                _homeViewModel.CurrentPage = DorsaTiaPage.Folders;
            });
            _trayIcon.AddDiscussClickHook(OnTrayShowSync);
            _trayIcon.AddFeedbackClickHook((s, e) => _homeViewModel.OpenSettingsCommand.Execute());
            _trayIcon.AddDesktopClickHook(OpenSourceCode);
            _trayIcon.AddUpdateHook(OpenContactUs);
        }

        private void OnTrayShow(object sender, EventArgs e)
        {
            GetShellWindow()?.ActivateWindow();
        }

        private void OnTrayShowClips(object sender, EventArgs e)
        {
            GetShellWindow()?.ActivateWindow();
            _homeViewModel.CurrentPage = DorsaTiaPage.Clips;
        }

        private void OnTrayShowSync(object sender, EventArgs e)
        {
            GetShellWindow()?.ActivateWindow();
            _homeViewModel.CurrentPage = DorsaTiaPage.Sync;
        }

        /// <summary>
        /// These static helpers call BrowserHelper directly, not the resolved browsing service.
        /// </summary>
        private static void OpenSourceCode(object sender, EventArgs e)
        {
            BrowserHelper.TryToOpenUrl(CoreResources.MiscTools_SourceCodeUrl);
        }

        private static void OpenContactUs(object sender, EventArgs e)
        {
            BrowserHelper.TryToOpenUrl(CoreResources.MiscTools_ContactUsUrl);
        }

        private void OnDesktopUiChanged(object sender, ValueChangedEventArgs<DesktopUi> e)
        {
            ReapplyWindowLayout();
        }

        /// <summary>
        /// Unmatched reasons use the general message, with a detail text from
        /// crashException.Exploit(). MissingPermissions and DatabaseProblem change only the message
        /// and keep that detail. The other named reasons replace the title and message and leave
        /// the detail empty. DiskIsFull reads its texts from _translationManager, so it needs
        /// DetermineBasicServices to have run.
        /// </summary>
        private void ShowCrashMessage(Exception crashException, CrashReason crashReason)
        {
            try
            {
                string title = CoreResources.CrashDialog_Title;
                string message = string.Format(CoreResources.CrashDialog_Message, CustomConfigurations.BugSite);
                string detail = String.Empty;

                switch (crashReason)
                {
                    default:
                        detail = crashException.Exploit();
                        break;
                    case CrashReason.MissingPermissions:
                        message = string.Format(CoreResources.CrashDialog_LastMessage_MissingPermissions, CustomConfigurations.BugSite);
                        detail = crashException.Exploit();
                        break;
                    case CrashReason.DatabaseProblem:
                        message = string.Format(CoreResources.CrashDialog_LastMessage_DatabaseException, CustomConfigurations.BugSite);
                        detail = crashException.Exploit();
                        break;
                    case CrashReason.OutOfMemoryException:
                        title = CoreResources.OutOfMemoryDialog_Title;
                        message = string.Format(CoreResources.OutOfMemoryDialog_Message, CustomConfigurations.BugSite);
                        break;
                    case CrashReason.DiskIsFull:
                        title = _translationManager.OutOfStorageTitle;
                        message = _translationManager.OutOfStorageMessage;
                        break;
                    case CrashReason.ClockManipulation:
                        title = CoreResources.ClockManipulationDialog_Title;
                        message = string.Format(CoreResources.ClockManipulationDialog_Message, CustomConfigurations.BugSite);
                        break;
                    case CrashReason.DamagedWmi:
                        title = CoreResources.DorsaTia_Wmi_Message_Title;
                        message = CoreResources.DorsaTia_Wmi_Message;
                        break;
                    case CrashReason.DamagedWindowsInstaller:
                        title = CoreResources.DorsaTia_Installer_Message_Title;
                        message = CoreResources.DorsaTia_Installer_Message;
                        break;
                }

                // The dialog is posted to the main thread through the MvvmCross dispatcher because
                // HandleException may be running on a worker or finalizer thread.
                MvxSingleton<IMvxMainThreadDispatcher>.Instance.RequestMainThreadAction(() => DorsaTiaDialog.ShowDialog(title, message, DialogButton.Ok, detail));
            }
            catch (Exception ex)
            {
                BugHandler.Report(ex);
            }
        }

        private void ProceedWithCrash(CrashReason crashReason)
        {
            try
            {
                // Resolved again here rather than read from the field, because a crash can come
                // before DetermineBasicServices stored it. If the resolve throws, the catch below
                // reports it.
                _browsingService = Mvx.Resolve<IBrowsingService>();

                // Only these four reasons open a help page; any other reason opens nothing.
                switch (crashReason)
                {
                    case CrashReason.MissingPermissions:
                        _browsingService.TryToOpenUrl(CoreResources.Browsing_CrashReport_MissingPermissions);
                        break;
                    case CrashReason.DatabaseProblem:
                        _browsingService.TryToOpenUrl(CoreResources.Browsing_CrashReport_DatabaseProblem);
                        break;
                    case CrashReason.DamagedWmi:
                        _browsingService.TryToOpenUrl(CoreResources.Browsing_CrashReport_DamagedWmi);
                        break;
                    case CrashReason.DamagedWindowsInstaller:
                        _browsingService.TryToOpenUrl(CoreResources.Browsing_CrashReport_DamagedWindowsInstaller);
                        break;
                }
            }
            catch (Exception ex)
            {
                BugHandler.Report(ex);
            }
        }

        /// <summary>
        /// Both session handlers ignore their event arguments and never set Cancel.
        /// </summary>
        private void OnSessionEnded(object sender, SessionEndedEventArgs e)
        {
            ShutDownAbruptly();
        }

        private void OnSessionEnding(object sender, SessionEndingCancelEventArgs e)
        {
            ShutDownAbruptly();
        }

        /// <summary>
        /// Runs once: the clipboard is switched off, the tray icon removed and the database
        /// unmounted, then the process is killed even if a step threw.
        /// </summary>
        private void ShutDownAbruptly()
        {
            if (_exiting)
                return;

            _exiting = true;

            try
            {
                // Each step uses ?. because this can run from the constructor, or from a crash,
                // before the fields are set.
                _homeViewModel?.Model.SwitchClipboardMonitoring(false);
                _clipboardService?.SwitchAsync(false);
                _trayIcon?.Dispose();
                _localDatabase?.Unmount();
            }
            catch (Exception ex)
            {
                BugHandler.Report(ex);
            }

            // This line is outside the try, so the kill happens even after a reported failure.
            Process.GetCurrentProcess().Kill();
        }

        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed object. A value that is not an Exception becomes null, and
            // HandleException returns without crashing.
            HandleException(e.ExceptionObject as Exception);
        }

        private void OnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            e.SetObserved();
            HandleException(e.Exception);
        }

        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled stops WPF's default termination and leaves the exit to
            // HandleException. A second dispatcher exception after the first is ignored by the
            // once-only flag.
            e.Handled = true;
            HandleException(e.Exception);
        }
    }
}

namespace App.FacebookLogin
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using BugSense;
    using BugSense.Model;
    using DorsaTia.Core;
    using DorsaTia.Core.Analytics;
    using DorsaTia.Core.Exceptions;
    using DorsaTia.Core.Licensing;
    using DorsaTia.Core.Services;
    using DorsaTia.Core.ViewModels;
    using DorsaTia.UI.Common.CustomControls;
    using DorsaTia.UI.Common.Dialogs;
    using DorsaTia.Win.Common;
    using DorsaTia.Win.Common.Engine;
    using DorsaTia.Windows.Desktop.Views;
    using JanZeman.Com.System;
    using MvvmCross.Core.ViewModels;
    using MvvmCross.Core.Views;
    using MvvmCross.Platform;
    using MvvmCross.Platform.Core;
    using Microsoft.Win32;
    using Exception = System.Exception;

    public sealed partial class DesktopApp : Application, IAnalyzableApp
    {
        private bool _firstActivation;
        private bool _mustResetUi;
        private bool _quitting;
        private bool _mustQuit;
        private TrayMenuController _tray;
        private TranslationService _translation;
        private ILocalDatabase _localDatabase;
        private ISettingsService _settings;
        private IBrowsingService _browsing;
        private IWindowService _windowService;
        private IClipboardService _clipboard;
        private HomeViewModel _home;
        private Exception _startupException;
        private IAnalyticsService _analytics;
        private MainWindow _mainWindow;
        private bool _contentLoaded;

        /// <summary>
        ///   App's initialization.
        /// </summary>
        public DesktopApp()
        {
            try
            {
                // Catch dispatched exceptions.
                this.DispatcherUnhandledException += this.OnDispatcherUnhandledException;

                // Only one instance of app is allowed.
                if (IsAppAlreadyRunning())
                {
                    DorsaTiaDialog.ShowDialog("DorsaTia is already running!", "There can be only one instance of DorsaTia running at a time. You cannot start DorsaTia right now. Either use the already running instance or close it and run new instance afterwards.", DialogButton.Ok, null);

                    this.Quit();
                    return;
                }

                // Integrate BugSense analytics.
                this.InitializeBugSense();

                // Catch unhandled exceptions.
                AppDomain.CurrentDomain.UnhandledException += this.OnUnhandledException;

                // Catch unobserved task exceptions.
                TaskScheduler.UnobservedTaskException += delegate(object a, UnobservedTaskExceptionEventArgs e) { e.SetObserved(); this.ReportCrash(e.Exception); };

                // Catch session end in Windows. Don't wait for shutdown event.
                SystemEvents.SessionEnded += this.OnSessionEnded;
                this.SessionEnding += (a, e) => this.Quit();
            }
            catch (Exception e)
            {
                this.ReportCrash(e);
            }
        }

        /// <summary>
        ///   Gets main window of the app.
        /// </summary>
        public MainWindow GetMainWindow()
        {
            return this._mainWindow;
        }

        private void SetMainWindow(MainWindow window)
        {
            this._mainWindow = window;
        }

        /// <summary>
        ///   Logs exception to event log and analytics services.
        /// </summary>
        /// <param name="e">
        ///   Thrown exception.
        /// </param>
        internal void ReportCrash(Exception e)
        {
            // Don't handle exception multiple times.
            if (this._mustQuit || e == null)
                return;

            // Ignore known file access failures of background tasks.
            if (e is AggregateException && e.InnerException?.StackTrace != null
                && (e.InnerException is UnauthorizedAccessException || e.InnerException is IOException)
                && e.InnerException.StackTrace.Contains(LocalizedStrings.asu(1017260951), StringComparison.InvariantCultureIgnoreCase))
                return;

            this._mustQuit = true;

            try
            {
                var crash = CrashReason.None;

                switch (e)
                {
                    case DatabaseCreationException _:
                        crash = CrashReason.Default;
                        break;

                    case DatabaseException _:
                        crash = CrashReason.DatabaseError;
                        break;

                    case OutOfMemoryException _:
                        crash = CrashReason.NotEnoughMemory;
                        break;

                    case InvalidWmiException _:
                        crash = CrashReason.InvalidSystem;
                        break;

                    case COMException _:
                        crash = CrashReason.IncompatibleWindows;
                        break;

                    default:
                        if (e.IsWindowsDiskFull())
                            crash = CrashReason.NotEnoughStorage; // Notify user to free some disk space.
                        else if (e is ClockManipulationException || e.InnerException is ClockManipulationException)
                            crash = CrashReason.ClockManipulation;
                        break;
                }

                BugHandler.Report(e, crash != CrashReason.None, true, null);

                this.ShowCrashDialog(e, crash);
                this.HelpNewUserAfterCrash(crash);
            }
            catch (Exception ex)
            {
                BugHandler.Report(ex, false, true, "Error while handling exception");
            }
            finally
            {
                this.Quit();
            }
        }

        private void Intro(Action finishedIntro)
        {
            if (!this._settings.ShowSplash)
            {
                finishedIntro();
                return;
            }

            try
            {
                new SplashIntro(this._settings, finishedIntro).ShowDialog();
            }
            catch (Exception e)
            {
                BugHandler.Report(e, true, true, "Splash screen intro can't be initialized");
            }
        }

        private void InitializeBugSense()
        {
            try
            {
                var exceptionManager = new ExceptionManager(Application.Current);

                // Catch unhandled exceptions in WPF and dispatcher exceptions, including exceptions in X* controls.
                exceptionManager.DispatcherUnhandledException += this.OnDispatcherUnhandledException;

                BugSenseHandler.Instance.InitAndStartSession(exceptionManager, "YOUR_BUGSENSE_API_KEY", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DorsaTia.Windows", "BugSense"));
            }
            catch (Exception e)
            {
                this._startupException = e;
            }
        }

        private static bool IsAppAlreadyRunning()
        {
            return Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Length > 1;
        }

        private void TryToStartAnalyticsService()
        {
            // Try to get analytical service...
            if (!Mvx.TryResolve(out this._analytics))
                return;

            // ...and start it.
            this._analytics.Init(this, "YOUR_MIXPANEL_TOKEN", "YOUR_FLURRY_API_KEY", "YOUR_GOOGLE_ANALYTICS_TRACKER_ID");

            // Show app start event.
            this._analytics.ReportAppEvent(AnalyticsConstants.AppEventCategory, AnalyticsConstants.AppStartedAction, null, 0);

            if (this._startupException != null)
                BugHandler.ReportToAnalytics(this._startupException, "Unhandled Exception On Startup");
        }

        private void ReportAppStarted()
        {
            if (this._analytics == null)
                return;
            
            this._analytics.ReportAppEvent(AnalyticsConstants.AppEventCategory, AnalyticsConstants.AppStartedPopupShownAction, null, 0);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            StartupTasks.ars();
            StartupTasks.art(null);
            this.WarmUpResources();

            // Init main window.
            this.MainWindow = new MainWindow();
            this.SetMainWindow((MainWindow)this.MainWindow);

            // Prepare and start app.
            this.Initialize();
            this.SetUpTray();
            this.TryToStartAnalyticsService();
            this.Intro(this.GetMainWindow().Show);
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            // Happens when app icon is clicked on taskbar or using ALT+TAB.
            if (this._firstActivation)
                return;

            // Remember that we have been activated.
            this._firstActivation = true;

            // Report app opened event.
            this.ReportAppStarted();
        }

        private void Initialize()
        {
            try
            {
                this.StartMvvmCross(this.GetMainWindow());
                StartApp();
                this.InitializeViewModels();
                this.ObserveUiSettings();
            }
            catch (ReflectionTypeLoadException e)
            {
                BugHandler.Report(e, true, true, null);
                foreach (var loaderException in e.LoaderExceptions)
                    BugHandler.Report(loaderException, true, true, null);
                throw;
            }
            catch (Exception e)
            {
                BugHandler.Report(e, true, true, null);
                throw;
            }
        }

        private void WarmUpResources()
        {
            var index = 0;
            while (true)
            {
                var key = string.Concat(LocalizedStrings.asu(1017260194), index);
                if (this.TryFindResource(key) == null)
                    return;

                index++;
            }
        }

        private void StartMvvmCross(ContentControl container)
        {
            try
            {
                // Plug-in page class before starting page.
                var setup = new DesktopSetup(this.Dispatcher, new SetupContext(container));
                setup.Initialize();

                // Resolve essential services.
                this._translation = (TranslationService)Mvx.Resolve<ITranslationService>();
                this._localDatabase = Mvx.Resolve<ILocalDatabase>();
                this._settings = Mvx.Resolve<ISettingsService>();
                this._browsing = Mvx.Resolve<IBrowsingService>();
                this._windowService = Mvx.Resolve<IWindowService>();
                this._clipboard = Mvx.Resolve<IClipboardService>();

                // Initialize main view.
                InitializeMainView();
            }
            catch (ReflectionTypeLoadException e)
            {
                BugHandler.Report(e, true, true, null);
                foreach (var loaderException in e.LoaderExceptions)
                    BugHandler.Report(loaderException, true, true, null);
                throw;
            }
            catch (Exception e)
            {
                BugHandler.Report(e, true, true, null);
                throw;
            }
        }

        private static void InitializeMainView()
        {
            // Initialize main view.
            var container = Mvx.Resolve<IMvxViewsContainer>();
            container.Add<HomeViewModel, HomeView>();
        }

        private static void StartApp()
        {
            // Start app.
            var startup = Mvx.Resolve<IMvxAppStart>();
            startup.Start(null);
        }

        private void InitializeViewModels()
        {
            var locator = (DorsaTiaViewModelLocator)Mvx.Resolve<IMvxViewModelLocator>();
            this._home = locator.HomeViewModel;
        }

        private static void SetToolTipsVisibility(bool visible)
        {
            ToolTipsManager.SetToolTipBehavior(visible);
        }

        private static void SetListViewItemsExpansion(bool expand)
        {
            ClipListViewItem.ExpandOnMouseHover = expand;
        }

        private static void SetListViewItemsPopups(bool popups)
        {
            ClipListViewItem.PopupOnMouseHover = popups;
        }

        private void ObserveUiSettings()
        {
            // Preferences.
            SetToolTipsVisibility(this._settings.ShowTooltips);
            SetListViewItemsExpansion(this._settings.ExpandOnMouseHover);

            // Apply settings globally.
            this._settings.ExpandOnMouseHoverChanged += (a, e) => SetListViewItemsExpansion(e.Value);

            SetListViewItemsPopups(this._settings.PopupOnMouseHover);
            this._settings.PopupOnMouseHoverChanged += (a, e) => SetListViewItemsPopups(e.Value);

            this._settings.DesktopUiChanged += this.SettingsOnDesktopUiChanged;
        }

        private void UpdateMode()
        {
            // Remember window placement.
            var window = this.GetMainWindow();
            if (window != null)
                window.SaveWindowBounds();

            // Change UI mode.
            this._settings.DesktopUi = this._settings.DesktopUi == DesktopUi.Default ? DesktopUi.Minimal : DesktopUi.Default;
        }

        private void ResetUi()
        {
            if (this._mustResetUi)
                return;

            try
            {
                this._mustResetUi = true;

                StartApp();

                var page = this.GetMainWindow();
                if (page != null)
                {
                    page.ApplySettings(false);
                }
            }
            catch (Exception e)
            {
                BugHandler.Report(e, true, true, null);
            }
            finally
            {
                this._mustResetUi = false;
            }
        }

        private void SetUpTray()
        {
            // Show tray icon.
            this._tray = new TrayMenuController(this._settings);
            this._tray.ys((a, e) => this.GetMainWindow()?.ActivateWindow());
            this._tray.yu((a, e) => this.Quit());
            this._tray.yw((a, e) => this.UpdateMode());
            this._tray.yy((a, e) => this.GetMainWindow()?.ActivateWindow());
            this._tray.za((a, e) =>
            {
                this.GetMainWindow()?.ActivateWindow();
                this._home.CurrentPage = DorsaTiaPage.Clips;
            });
            this._tray.zc((a, e) =>
            {
                this.GetMainWindow()?.ActivateWindow();
                this._home.CurrentPage = DorsaTiaPage.Favorites;
            });
            this._tray.ze((a, e) =>
            {
                this.GetMainWindow()?.ActivateWindow();
                this._home.CurrentPage = DorsaTiaPage.Snippets;
            });
            this._tray.zg((a, e) =>
            {
                this.GetMainWindow()?.ActivateWindow();
                this._home.CurrentPage = DorsaTiaPage.Search;
            });
            this._tray.zi((a, e) => this._home.OpenSettingsCommand.Execute());
            this._tray.zk(OnHelpMenuClicked);
            this._tray.zm(OnHomepageMenuClicked);
        }

        private static void OnHelpMenuClicked(object sender, EventArgs e)
        {
            BrowserHelper.TryToOpenUrl(LocalizedStrings.asu(1017260170), null, null);
        }

        private static void OnHomepageMenuClicked(object sender, EventArgs e)
        {
            BrowserHelper.TryToOpenUrl(LocalizedStrings.asu(1017260144), null, null);
        }

        private void SettingsOnDesktopUiChanged(object sender, ValueChangedEventArgs<DesktopUi> e)
        {
            this.ResetUi();
        }

        private void ShowCrashDialog(Exception e, CrashReason reason)
        {
            try
            {
                var title = "";
                var message = string.Format("{0} can't continue and will close.", AnalyticsConstants.ApplicationName);
                var details = string.Empty;

                // Select headline given crash reason.
                switch (reason)
                {
                    case CrashReason.Default:
                        message = string.Format("{0} can't continue and will close.", AnalyticsConstants.ApplicationName);
                        details = e.Exploit(); // For detailed description.
                        break;

                    case CrashReason.DatabaseError:
                        message = string.Format("{0} can't continue and will close.", AnalyticsConstants.ApplicationName);
                        details = e.Exploit(); // For detailed description.
                        break;

                    case CrashReason.NotEnoughMemory:
                        title = "Not enough memory";
                        message = string.Format("{0} can't continue and will close.", AnalyticsConstants.ApplicationName);
                        break;

                    case CrashReason.NotEnoughStorage:
                        title = this._translation.OutOfStorageTitle;
                        message = this._translation.OutOfStorageMessage;
                        break;

                    case CrashReason.ClockManipulation:
                        title = "Invalid clock";
                        message = string.Format("Your system clock is running too fast. It's useful to set it correctly based on your time zone and have it synchronized with current date available in the Internet.", AnalyticsConstants.ApplicationName);
                        break;

                    case CrashReason.InvalidSystem:
                        title = "Invalid system";
                        message = "Some system component required by DorsaTia is not available.";
                        break;

                    case CrashReason.IncompatibleWindows:
                        title = "Incompatible version of Windows";
                        message = LocalizedStrings.asu(1017259287);
                        break;

                    default:
                        details = e.Exploit(); // For detailed description.
                        break;
                }

                MvxSingleton<IMvxMainThreadDispatcher>.Instance.RequestMainThreadAction(() => DorsaTiaDialog.ShowDialog(title, message, DialogButton.Ok, details));
            }
            catch (Exception ex)
            {
                BugHandler.Report(ex, true, true, null);
            }
        }

        /// <summary>
        ///   Shows user a help relevant to given crash reason.
        /// </summary>
        /// <param name="reason"> Reason why application is going to crash. </param>
        private void HelpNewUserAfterCrash(CrashReason reason)
        {
            try
            {
                // Choose relevant help.
                this._browsing = Mvx.Resolve<IBrowsingService>();
                switch (reason)
                {
                    case CrashReason.Default:
                        this._browsing.TryToOpenUrl(AnalyticsConstants.KnowledgeBaseUniqueProblemsArticleUrl);
                        break;
                    case CrashReason.DatabaseError:
                        this._browsing.TryToOpenUrl(AnalyticsConstants.KnowledgeBaseSafeModeUrl);
                        break;
                    case CrashReason.IncompatibleWindows:
                        this._browsing.TryToOpenUrl(AnalyticsConstants.KnowledgeBaseIncompatibilityUrl);
                        break;
                    case CrashReason.InvalidSystem:
                        this._browsing.TryToOpenUrl(AnalyticsConstants.KnowledgeBaseComApiUrl);
                        break;

                    case CrashReason.NotEnoughMemory:
                    case CrashReason.NotEnoughStorage:
                    case CrashReason.ClockManipulation:
                        break;
                }
            }
            catch (Exception e)
            {
                BugHandler.Report(e, true, true, null);
            }
        }

        private void OnSessionEnded(object sender, SessionEndedEventArgs e)
        {
            this.Quit();
        }

        private void OnSessionEnding(object sender, SessionEndingCancelEventArgs e)
        {
            this.Quit();
        }

        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            this.ReportCrash(e.ExceptionObject as Exception);
        }

        private void OnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            e.SetObserved();
            this.ReportCrash(e.Exception);
        }

        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            e.Handled = true;
            this.ReportCrash(e.Exception);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }
            this._contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Misanix.Windows.Desktop.Launcher;component/app.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.STAThreadAttribute()]
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public static void Main()
        {
            DesktopApp app = new DesktopApp();
            app.InitializeComponent();
            app.Run();
        }
    }
}

/*
 * Runs the WPF desktop application's lifetime. The constructor refuses to start when another
 * process with the same name is already running, then routes dispatcher, AppDomain and unobserved
 * task exceptions into ReportCrash. ReportCrash classifies the failure, reports it, shows a
 * dialog, may open a help page, and then closes the app. On the first activation,
 * InitializeApplication runs the MvvmCross setup, resolves services, shows the optional splash,
 * builds the tray icon, starts the app and restores the window geometry. The settings service
 * keeps position and size separately for the default and mini desktop UI; BackupUiState writes
 * them back, and a change of UI mode rebuilds the interface through ReloadUi.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using BugSense;
using BugSense.Model;
using DorsaTia.Core;
using DorsaTia.Core.Analytics;
using DorsaTia.Core.CloudServices;
using DorsaTia.Core.Exceptions;
using DorsaTia.Core.Licensing;
using DorsaTia.Core.Services;
using DorsaTia.Core.ViewModels;
using DorsaTia.UI.Common.CustomControls;
using DorsaTia.UI.Common.Dialogs;
using DorsaTia.Win.Common;
using DorsaTia.Win.Common.Engine;
using DorsaTia.Win.Common.Fixes;
using JanZeman.Com.Generic.System;
using Microsoft.Win32;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;

namespace App.Login
{
	/// <summary>
	/// Interaction logic for the application
	/// </summary>
	public sealed partial class ShellApplication : System.Windows.Application, IAnalyzableApp
	{
		#region Members

		/// <summary>
		/// Set before InitializeApplication runs, so later activations (each time the app regains
		/// focus) never reinitialize, even if the first attempt threw.
		/// </summary>
		private bool _initialized;

		private ILocalDatabase _localDatabase;
		private ISettingsService _settingsService;
		private IBrowsingService _browsingService;
		private IWindowService _windowService;
		private IClipboardService _clipboardService;
		private HomeViewModel _homeViewModel;
		private HotkeyWindow _mainWindow;
		private TrayMenu _notifyIconHost;

		/// <summary>
		/// True while ReloadUi restarts the app and reruns SetupUi. It makes SetupUi skip
		/// re-subscribing its settings handlers and makes DesktopUiChanged ignore reloads raised
		/// meanwhile.
		/// </summary>
		private bool _reloadingUi;
		private bool _mutedNotifications;
		/// <summary>
		/// Set by ReportCrash and never reset in this class, so at most one crash dialog and close
		/// sequence runs per process.
		/// </summary>
		private bool _tryingToRestartAfterCrash;
		private IAnalyticsService _analyticsService;

		#endregion

		#region Constructors

		/// <summary>
		/// Runs before OnStartup. Any exception here goes to ReportCrash, which always ends by
		/// closing the app.
		/// </summary>
		public ShellApplication()
		{
			try
			{
				// Attached before the instance check so that a failure in the check or in the
				// dialog is still routed to ReportCrash.
				DispatcherUnhandledException += DispatcherOnUnhandledException;

				// When another instance is found, the dialog is shown and the app closes before
				// crash reporting and session handlers are set up.
				if (IsAlreadyRunning())
				{
					DorsaTiaDialog.ShowDialog("DorsaTia", "I'm sorry, but there's already instance of DorsaTia running on this Desktop. Multiple instances are not supported. Please exit the running instance or Shutdown this application.");
					CloseApp();
					return;
				}

				ConfigureBugSense();

				AppDomain.CurrentDomain.UnhandledException += AppDomainOnUnhandledException;
				// Marking the exception observed keeps the runtime from escalating it on its own;
				// it is then treated like any other crash.
				TaskScheduler.UnobservedTaskException += (sender, e) => { e.SetObserved(); ReportCrash(e.Exception); };
				SystemEvents.SessionEnded += SystemEventsOnSessionEnded;
				// Both the WPF SessionEnding event and the system SessionEnded event close the
				// app, so CloseApp can be reached from either one.
				SessionEnding += (sender, args) => CloseApp();
			}
			catch (Exception ex)
			{
				ReportCrash(ex);
			}
		}

		#endregion

		#region Methods

		public HotkeyWindow GetMainWindow()
		{
			return _mainWindow;
		}

		protected override void OnStartup(StartupEventArgs e)
		{
			// Software-only rendering applies to the whole process and is set before any window
			// renders.
			base.OnStartup(e);

			//workaround for invisible UI elements on Remote Desktop in Windows 7/8/8.1 when missing graphics driver to render Windows 10 UI
			RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;

			//workaround for object reference not set to an instance of an object on startup
			FloatingPointReset.Action();
		}

		/// <summary>
		/// Initialization waits for activation because it casts and uses MainWindow, which exists
		/// by then.
		/// </summary>
		protected override void OnActivated(EventArgs e)
		{
			if (!_initialized)
			{
				_initialized = true;
				try
				{
					InitializeApplication();
				}
				catch (ReflectionTypeLoadException ex)
				{
					BugHandler.Report(ex, true, true);
					// A type-load failure is logged with each loader exception; like any other
					// exception it is then rethrown to the unhandled-exception handlers.
					foreach (var argsLoaderException in ex.LoaderExceptions)
					{
						BugHandler.Report(argsLoaderException, true, true);
					}
					// The rethrow reaches DispatcherOnUnhandledException, which turns it into a
					// crash dialog and closes the app.
					throw;
				}
				catch (Exception ex)
				{
					BugHandler.Report(ex, true, true);
					throw;
				}
			}

			base.OnActivated(e);
		}

		/// <summary>
		/// The order matters: the services resolved below depend on setup.Initialize having run,
		/// views must be registered before IMvxAppStart.Start, and the home view model is only read
		/// from the locator after Start.
		/// </summary>
		private void InitializeApplication()
		{
			CleanFeatureControlKeys();

			// Throws if MainWindow is not a HotkeyWindow; that exception then follows the rethrow
			// path in OnActivated.
			_mainWindow = (HotkeyWindow)this.MainWindow;

			_mainWindow.Closing += MainWindowOnClosing;

			var presenter = new WindowPresenter(_mainWindow);
			var setup = new DesktopSetup(Dispatcher, presenter);
			setup.Initialize();

			_localDatabase = Mvx.Resolve<ILocalDatabase>();
			_settingsService = Mvx.Resolve<ISettingsService>();
			_browsingService = Mvx.Resolve<IBrowsingService>();
			_windowService = Mvx.Resolve<IWindowService>();
			_clipboardService = Mvx.Resolve<IClipboardService>();

			// A collapsed window still gets its size and position from SetupUi later on.
			if (_settingsService.StartMinimized)
			{
				_mainWindow.Visibility = Visibility.Collapsed;
			}

			ConfigureAnalytics();

			if (_settingsService.ShowSplash)
			{
				// ShowDialog blocks until the splash closes. Splash failures are reported but do
				// not stop startup.
				try
				{
					var splashIntro = new SplashIntro(_settingsService);
					splashIntro.ShowDialog();
				}
				catch (Exception ex)
				{
					BugHandler.Report(ex, true, true);
				}
			}

			_notifyIconHost = SetupNotifyIcon();

			SetupViewRegistrations();
			SetupBaseUi();

			Mvx.Resolve<IMvxAppStart>().Start();

			var viewModelLocator = (DorsaTiaViewModelLocator)Mvx.Resolve<IMvxViewModelLocator>();
			this._homeViewModel = viewModelLocator.HomeViewModel;

			SetupUi();
		}

		/// <summary>
		/// Saves the geometry for the current UI mode. A SQLite failure is reported with a message
		/// for the user, and the close still goes ahead because e.Cancel is never set.
		/// </summary>
		private void MainWindowOnClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				BackupUiState();
			}
			catch (SQLite.SQLiteException ex)
			{
				BugHandler.Report(ex, true, true, "Database is corrupted and cannot be saved, restart your computer to obtain database access.");
			}
		}

		private void SystemEventsOnSessionEnded(object sender, SessionEndedEventArgs e)
		{
			CloseApp();
		}

		private static void SetupViewRegistrations()
		{
			Mvx.Resolve<IMvxViewsContainer>().Add<HomeViewModel, DorsaTia.Windows.Desktop.Views.HomeView>();
		}

		/// <summary>
		/// Applies the current hover and tooltip settings and subscribes to later changes. Tooltips
		/// are set once only, while the hover flags follow their change events.
		/// </summary>
		private void SetupBaseUi()
		{
			SetTooltipBehavior(_settingsService.ShowTooltips);
			SetExpandOnMouseHover(_settingsService.ExpandOnMouseHover);
			_settingsService.ExpandOnMouseHoverChanged += (sender, e) => SetExpandOnMouseHover(e.Value);
			SetPopupOnMouseHover(_settingsService.PopupOnMouseHover);
			_settingsService.PopupOnMouseHoverChanged += (sender, e) => SetPopupOnMouseHover(e.Value);
			_settingsService.DesktopUiChanged += (sender, args) =>
			{
				if (_reloadingUi)
					return;

				ReloadUi();
			};
		}

		private static void SetTooltipBehavior(bool showTooltips)
		{
			ToolTipsManager.SetToolTipBehavior(showTooltips);
		}

		private static void SetExpandOnMouseHover(bool value)
		{
			//clip list view item
			ClipListViewItem.ExpandOnMouseHover = value;
		}

		private static void SetPopupOnMouseHover(bool value)
		{
			//clip list view item
			ClipListViewItem.PopupOnMouseHover = value;
		}

		/// <summary>
		/// Applies the stored geometry for the current mode and falls back to defaults if the
		/// window would be off screen. Example: in mini mode with DesktopLeftMini = -3000 saved
		/// from a disconnected monitor, IsWindowOnScreen fails, so Left and Top take
		/// DesktopLeftDefault and DesktopTopDefault, the size takes the mini defaults, and
		/// BackupUiState stores these into the mini settings.
		/// </summary>
		private void SetupUi()
		{
			try
			{
				//window properties
				//main window
				_mainWindow.Topmost = _settingsService.StayOnTop;
				// Subscribed on the first run only; ReloadUi runs this again with _reloadingUi set.
				if (!_reloadingUi)
					_settingsService.StayOnTopChanged += (sender, e) => _mainWindow.Topmost = e.Value;
				_mainWindow.ShowInTaskbar = !_settingsService.HideFromTaskbar;
				// Same guard as for StayOnTopChanged, so a reload never adds a duplicate handler.
				if (!_reloadingUi)
					_settingsService.HideFromTaskbarChanged += (sender, e) => _mainWindow.ShowInTaskbar = !e.Value;

				//positioning according to the desktop UI
				if (_settingsService.DesktopUi == DesktopUi.Mini)
				{
					_mainWindow.MinWidth = _settingsService.DesktopMinWidthMiniDefault;
					_mainWindow.MinHeight = _settingsService.DesktopMinHeightMiniDefault;

					_mainWindow.Left = _settingsService.DesktopLeftMini;
					_mainWindow.Top = _settingsService.DesktopTopMini;
					_mainWindow.Width = _settingsService.DesktopWidthMini;
					_mainWindow.Height = _settingsService.DesktopHeightMini;
				}
				else
				{
					_mainWindow.MinWidth = _settingsService.DesktopMinWidthDefault;
					_mainWindow.MinHeight = _settingsService.DesktopMinHeightDefault;

					_mainWindow.Left = _settingsService.DesktopLeft;
					_mainWindow.Top = _settingsService.DesktopTop;
					_mainWindow.Width = _settingsService.DesktopWidth;
					_mainWindow.Height = _settingsService.DesktopHeight;
				}

				// An on-screen window keeps its loaded values and nothing is written back.
				if (_mainWindow.IsWindowOnScreen())
					return;

				// The default position is the same for both modes; only the default size depends
				// on the mode.
				_mainWindow.Left = _settingsService.DesktopLeftDefault;
				_mainWindow.Top = _settingsService.DesktopTopDefault;

				//window size - the default size
				_mainWindow.Width = _settingsService.DesktopUi == DesktopUi.Mini ? _settingsService.DesktopWidthMiniDefault : _settingsService.DesktopWidthDefault;
				_mainWindow.Height = _settingsService.DesktopUi == DesktopUi.Mini ? _settingsService.DesktopHeightMiniDefault : _settingsService.DesktopHeightDefault;

				BackupUiState();
			}
			catch (Exception ex)
			{
				BugHandler.Report(ex, true, true);
			}
		}

		/// <summary>
		/// Writes the window's current geometry into the settings set for the active mode. A
		/// DesktopUi value other than Default or Mini stores nothing.
		/// </summary>
		private void BackupUiState()
		{
			//only save the state if we have settingService alive
			if (_settingsService == null)
				return;

			// The null check above matters because the window can close before
			// InitializeApplication has resolved the settings service.
			switch (_settingsService.DesktopUi)
			{
				case DesktopUi.Default:
					_settingsService.DesktopLeft = _mainWindow.Left;
					_settingsService.DesktopTop = _mainWindow.Top;
					_settingsService.DesktopWidth = _mainWindow.Width;
					_settingsService.DesktopHeight = _mainWindow.Height;
					break;
				case DesktopUi.Mini:
					_settingsService.DesktopLeftMini = _mainWindow.Left;
					_settingsService.DesktopTopMini = _mainWindow.Top;
					_settingsService.DesktopWidthMini = _mainWindow.Width;
					_settingsService.DesktopHeightMini = _mainWindow.Height;
					break;
			}
		}

		/// <summary>
		/// The current mode's geometry is saved before the switch, so it is not lost when SetupUi
		/// loads the other mode's values.
		/// </summary>
		private void ToggleInterface()
		{
			BackupUiState();

			// If this assignment raises DesktopUiChanged, the handler from SetupBaseUi calls
			// ReloadUi with the new mode.
			_settingsService.DesktopUi = _settingsService.DesktopUi == DesktopUi.Default ? DesktopUi.Mini : DesktopUi.Default;
		}

		/// <summary>
		/// Restarting the app start object and rerunning SetupUi rebuilds the UI for the new mode.
		/// The flag stays set for both calls so that handlers are not re-subscribed.
		/// </summary>
		private void ReloadUi()
		{
			_reloadingUi = true;
			Mvx.Resolve<IMvxAppStart>().Start();
			SetupUi();
			_reloadingUi = false;
		}

		private void CleanFeatureControlKeys()
		{
			for (int i = 0;; i++)
			{
				string resourceKey = $"DebugKeyToBeCleaned{i}";

				if (TryFindResource(resourceKey) == null)
					break;
			}
		}

		internal void ReportCrash(Exception ex)
		{
			// Only the first non-null exception that passes the filter below is acted on; later
			// calls return at once. An exception that is filtered out leaves later reports open.
			if (_tryingToRestartAfterCrash || ex == null)
				return;

			// Only an AggregateException wrapper is filtered here; the same IO or access exception
			// thrown on its own is handled as a crash.
			if (ex is AggregateException && ex.InnerException?.StackTrace != null
				&& (ex.InnerException is UnauthorizedAccessException || ex.InnerException is IOException)
				&& ex.InnerException.StackTrace.Contains("IgnoredCrashSource", StringComparison.InvariantCultureIgnoreCase))
				return;

			_tryingToRestartAfterCrash = true;

			try
			{
				// The checks run in order and the first match wins. Only ClockManipulation also
				// matches on the inner exception, so other wrapped causes stay Unspecified.
				var crashReason = CrashReason.Unspecified;

				if (ex is DatabaseCreationException)
					crashReason = CrashReason.DatabaseCreationException;
				else if (ex is DatabaseException)
					crashReason = CrashReason.DatabaseException;
				else if (ex is OutOfMemoryException)
					crashReason = CrashReason.OutOfMemoryException;
				else if (ex is InvalidWmiException)
					crashReason = CrashReason.InvalidWmiException;
				else if (ex is COMException)
					crashReason = CrashReason.COMException;
				else if (ex.IsWindowsDiskFull())
					crashReason = CrashReason.WindowsDiskFull;
				else if (ex is ClockManipulationException || ex.InnerException is ClockManipulationException)
					crashReason = CrashReason.ClockManipulation;

				// The second argument is true only for a classified crash reason.
				BugHandler.Report(ex, crashReason != CrashReason.Unspecified, true);

				ShowCrashedDialog(ex, crashReason);
				TryToOpenBrowserOnCrash(crashReason);
			}
			catch (Exception exception)
			{
				BugHandler.Report(exception, false, true, "Failed to report crash to user");
			}
			finally
			{
				// The app closes even when the dialog or the browser step throws.
				CloseApp();
			}
		}

		/// <summary>
		/// Tray menu entries that switch pages show and activate the window first. Open settings
		/// only runs the home view model's command, and a double click toggles the UI mode.
		/// </summary>
		private TrayMenu SetupNotifyIcon()
		{
			var notifyIconHost = new TrayMenu(_settingsService);
			notifyIconHost.SingleLeftClicked += NotifyIconOnSingleLeftClicked;
			notifyIconHost.NotifyIconExitClicked += NotifyIconOnExitClicked;
			notifyIconHost.DoubleLeftClicked += NotifyIconOnDoubleLeftClicked;
			//ContextMenu
			notifyIconHost.NotifyIconShowDorsaTiaClicked += (sender, args) => _mainWindow?.ShowAndActivate();
			notifyIconHost.NotifyIconHistoryClicked += (sender, args) =>
			{
				_mainWindow?.ShowAndActivate();
				_homeViewModel.CurrentPage = DorsaTiaPage.History;
			};
			notifyIconHost.NotifyIconVaultClicked += NotifyIconOnVaultClicked;
			notifyIconHost.NotifyIconSettingsClicked += NotifyIconOnSettingsClicked;
			notifyIconHost.NotifyIconAboutClicked += (sender, args) =>
			{
				_mainWindow?.ShowAndActivate();
				_homeViewModel.CurrentPage = DorsaTiaPage.About;
			};
			notifyIconHost.NotifyIconOpenSettingsClicked += (sender, args) =>
			{
				this._homeViewModel.OpenSettingsCommand.Execute();
			};
			notifyIconHost.NotifyIconHelpClicked += NotifyIconOnHelpClicked;
			notifyIconHost.NotifyIconWebsiteClicked += NotifyIconOnWebsiteClicked;

			return notifyIconHost;
		}

		private void NotifyIconOnSingleLeftClicked(object sender, EventArgs e)
		{
			_mainWindow?.ShowAndActivate();
		}

		private void NotifyIconOnExitClicked(object sender, EventArgs e)
		{
			CloseApp();
		}

		private void NotifyIconOnDoubleLeftClicked(object sender, EventArgs e)
		{
			ToggleInterface();
		}

		private void NotifyIconOnVaultClicked(object sender, EventArgs e)
		{
			_mainWindow?.ShowAndActivate();
			_homeViewModel.CurrentPage = DorsaTiaPage.Vault;
		}

		private void NotifyIconOnSettingsClicked(object sender, EventArgs e)
		{
			_mainWindow?.ShowAndActivate();
			_homeViewModel.CurrentPage = DorsaTiaPage.Settings;
		}

		private static void NotifyIconOnHelpClicked(object sender, EventArgs e)
		{
			BrowserHelper.TryToOpenUrl(SharedValues.Shared.SupportUrl);
		}

		private static void NotifyIconOnWebsiteClicked(object sender, EventArgs e)
		{
			BrowserHelper.TryToOpenUrl("http://www.product-site.example");
		}

		/// <summary>
		/// The dispatcher handler is attached here a second time, through the exception manager, so
		/// one exception can reach DispatcherOnUnhandledException twice; the latch in ReportCrash
		/// limits this to one dialog. If this setup fails, the error goes only to analytics and the
		/// constructor carries on.
		/// </summary>
		private void ConfigureBugSense()
		{
			try
			{
				var exceptionManager = new ExceptionManager(System.Windows.Application.Current);
				exceptionManager.DispatcherUnhandledException += DispatcherOnUnhandledException;

				BugSenseHandler.Instance.InitAndStartSession(exceptionManager, SharedValues.Shared.BugSenseApiKey, Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TemporaryLogFile.txt"));
			}
			catch (Exception ex)
			{
				string log = "Application failed to initialize BugSense.";
				BugHandler.ReportToAnalytics(ex, log);
			}
		}

		/// <summary>
		/// The current process is counted as well, so a count above one means another process with
		/// the same name exists. A copy running under a different executable name is not detected.
		/// </summary>
		private static bool IsAlreadyRunning()
		{
			return System.Diagnostics.Process.GetProcessesByName(System.Diagnostics.Process.GetCurrentProcess().ProcessName).Length > 1;
		}

		/// <summary>
		/// Runs after setup.Initialize, since it resolves from the container. The null-conditional
		/// calls skip Init and the start event when nothing is returned.
		/// </summary>
		private void ConfigureAnalytics()
		{
			_analyticsService = Mvx.Resolve<IAnalyticsService>();
			_analyticsService?.Init(this, SharedValues.Shared.BugSenseApiKey, SharedValues.SharedPrivileged.GaApiKey, "Windows Desktop");
			_analyticsService?.ReportAppEvent("AppLifetime", "Started", null, 0);
		}

		private void ReportAppLifetime()
		{
			_analyticsService?.ReportAppEvent("AppLifetime", "Running", null, 0);
		}

		/// <summary>
		/// The title and message depend on the crash reason. Technical details are attached only
		/// for database failures and unclassified crashes.
		/// </summary>
		private void ShowCrashedDialog(Exception ex, CrashReason crashReason)
		{
			try
			{
				string title = $"{SharedValues.Shared.ApplicationAigName} has crashed!";
				string message = $"{SharedValues.Shared.ApplicationAigName} has run into a problem that it couldn't handle and had to quit prematurely. We apologize.";
				string details = string.Empty;

				switch (crashReason)
				{
					case CrashReason.DatabaseCreationException:
						message = $"Database couldn't be created. Your hard disk's permissions may be broken. Check NTFS permissions to folder '%LocalAppData%' for current user.\n\n{SharedValues.Shared.ApplicationAigName} will display this dialog everytime it's started until this issue is solved.";
						details = ExceptionExtensions.Exploit(ex);
						break;
					case CrashReason.DatabaseException:
						message = $"Database is corrupted or being used by another process.\n\n1. Close all other DorsaTia instances if running on your computer.\n2. Restart your computer to ensure there is no other process accessing Database file.\n\n{SharedValues.Shared.ApplicationAigName} will display this dialog everytime it's started until this issue is solved.";
						details = ExceptionExtensions.Exploit(ex);
						break;
					case CrashReason.OutOfMemoryException:
						title = "Ran out of memory.";
						message = $"{SharedValues.Shared.ApplicationAigName} has only limited access to RAM. You may try to close some memory-intensive applications and restart {SharedValues.Shared.ApplicationAigName}. It's not memory-intensive, so something else is going on at the moment.\n\nIf your hard disk is close to be full, you should free some space.";
						break;
					case CrashReason.WindowsDiskFull:
						title = "Your hard disk is full.";
						message = $"{SharedValues.Shared.ApplicationAigName} requires some space on your hard disk.\n\nPlease close some big programs and delete some files to free up your hard disk space.\n\n{SharedValues.Shared.ApplicationAigName} will display this dialog everytime it's started when your hard drive remains full or database cannot be written.";
						break;
					case CrashReason.ClockManipulation:
						title = "Clock manipulation detected.";
						message = $"{SharedValues.Shared.ApplicationAigName} has detected Windows Clock manipulation since last application run. Your license has already expired. Please, set your Windows Clock to current time first and than restart {SharedValues.Shared.ApplicationAigName} again.\n\n{SharedValues.Shared.ApplicationAigName} will display this dialog everytime it's started until this issue is solved.";
						break;
					case CrashReason.InvalidWmiException:
						title = "Unable to load license information.";
						message = $"{SharedValues.Shared.ApplicationAigName} can not load your license information, perhaps your Windows Management Instrumentation (WMI) is broken. This may be caused by multiple reasons.\n\n{SharedValues.Shared.ApplicationAigName} will display this dialog everytime it's started until this issue is solved.";
						break;
					case CrashReason.COMException:
						title = "Unable to initialize COM Kernel.";
						message = $"{SharedValues.Shared.ApplicationAigName} can not initialize COM Kernel. This can be caused by missing dependency Microsoft Visual C++ 2010 SP1 Redistributable, please install it first then restart your computer and try to run {SharedValues.Shared.ApplicationAigName} again.\n\n{SharedValues.Shared.ApplicationAigName} will display this dialog everytime it's started until this issue is solved.";
						break;
					default:
						details = ExceptionExtensions.Exploit(ex);
						break;
				}

				// A crash can arrive on a worker or finalizer thread, so the dialog is marshalled
				// to the UI thread; Invoke blocks until the dialog closes.
				if (Dispatcher.Thread != Thread.CurrentThread)
				{
					Dispatcher.Invoke(() => DorsaTiaDialog.ShowDialog(title, message, details: details));
				}
				else
				{
					DorsaTiaDialog.ShowDialog(title, message, details: details);
				}
			}
			catch (Exception reportException)
			{
				BugHandler.Report(reportException, true, true);
			}
		}

		private void TryToOpenBrowserOnCrash(CrashReason crashReason)
		{
			try
			{
				// Resolved again here because a crash can happen before InitializeApplication has
				// set the field. A failed resolve is caught below.
				_browsingService = Mvx.Resolve<IBrowsingService>();

				//only start the browser on certain crashes
				switch (crashReason)
				{
					case CrashReason.DatabaseCreationException:
						_browsingService.TryToOpenUrl(@"http://www.product-site.example");
						break;
					case CrashReason.DatabaseException:
						_browsingService.TryToOpenUrl(@"http://www.product-site.example");
						break;
					case CrashReason.InvalidWmiException:
						_browsingService.TryToOpenUrl(@"http://www.product-site.example/support/troubleshooting/questions/wmi");
						break;
					case CrashReason.COMException:
						_browsingService.TryToOpenUrl("http://www.product-site.example/support/troubleshooting/questions/windows-service-unable-to-start");
						break;
					default:
						break;
				}
			}
			catch (Exception ex)
			{
				BugHandler.Report(ex, true, true);
			}
		}

		private void Application_SessionEnding(object sender, SessionEndingCancelEventArgs e)
		{
			CloseApp();
		}

		private void AppDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			// An exception object that is not an Exception becomes null here, and ReportCrash
			// ignores it.
			this.ReportCrash(e.ExceptionObject as Exception);
		}

		private void TaskSchedulerOnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
		{
			// Handles the exception the same way as the lambda registered in the constructor.
			e.SetObserved();
			ReportCrash(e.Exception);
		}

		private void DispatcherOnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			// Marking the exception handled keeps WPF from ending the process at once, so
			// ReportCrash can show its dialog and close the app itself.
			e.Handled = true;
			ReportCrash(e.Exception);
		}

		#endregion
	}
}

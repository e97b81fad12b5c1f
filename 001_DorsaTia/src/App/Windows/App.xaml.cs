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
using DorsaTia.UI.Common.Converters;
using DorsaTia.UI.Common.CustomControls;
using DorsaTia.UI.Common.Dialogs;
using DorsaTia.Windows.Common;
using DorsaTia.Windows.Common.Engine;
using DorsaTia.Windows.Desktop.Views;
using Microsoft.Win32;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;

namespace App.Windows
{
	public sealed partial class MainApplication : Application, IAnalyzableApp
	{
		#region Fields

		private bool _bActivated;
		private bool _bReloadResources;
		private TrayMenu _trayMenu;
		private TranslationService _translationService;
		private ILocalDatabase _localDatabase;
		private ISettingsService _settingsService;
		private IBrowsingService _browsingService;
		private IWindowService _windowService;
		private IClipboardService _clipboardService;
		private HomeViewModel _homeViewModel;
		private Exception _bugSenseInitException;
		private IAnalyticsService _analyticsService;
		private MainWindow _mainWindow;
		#endregion

		#region Constructors

		public MainApplication()
		{
			try
			{
				DispatcherUnhandledException += OnDispatcherUnhandledException;
				// The count includes this process, so a result above one means another process
				// with the same executable name is running.
				if (IsProcessAlreadyRunning())
				{
					DorsaTiaDialog.ShowDialog("Already running", "Only one instance of this program can be running at a time.", DialogButton.OK, null);
					OnExiting();
				}
				else
				{
					// Reached only by the first copy, so a duplicate copy registers no crash
					// reporting or session handlers.
					InitializeBugSense();
					AppDomain.CurrentDomain.UnhandledException += OnCurrentDomainUnhandledException;
					TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
					Microsoft.Win32.SystemEvents.SessionEnded += OnSystemEventsSessionEnded;
					SessionEnding += OnSessionEnding;
				}
			}
			catch (Exception e)
			{
				HandleLoadAppException(e);
			}
		}
		#endregion

		#region Properties

		public MainWindow GetMainWindow()
		{
			return _mainWindow;
		}

		private void SetMainWindow(MainWindow mainWindow)
		{
			_mainWindow = mainWindow;
		}
		#endregion

		#region Event handlers

		protected override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);
			AppBootstrap.mh();
			AppBootstrap.mi(null);
			AddMissingResources();
			MainWindow = new MainWindow();
			SetMainWindow((MainWindow)MainWindow);
			CreateMvxUwpBinding();
			LinkTranslation();
			CreateTrayMenu();
			// _settingsService is assigned inside CreateMvxUwpBinding, so that call must stay
			// before LinkTranslation, CreateTrayMenu and this check.
			if (_settingsService.ShowSplash)
			{
				// With the splash enabled, the main window is shown by the splash's close callback
				// rather than here.
				ShowSplash(new Action(GetMainWindow().Show));
			}
			else
			{
				GetMainWindow().Show();
			}
		}

		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);
			// Only the first activation runs the analytics setup; later activations just run the
			// base handler.
			if (_bActivated)
			{
				return;
			}
			_bActivated = true;
			InitializeAnalytics();
		}

		#endregion
		#region Methods

		private void ShowSplash(Action onClosed)
		{
			try
			{
				((DorsaTiaWindow)new SplashIntro(_settingsService, onClosed)).ShowDialog();
			}
			catch (Exception e)
			{
				BugHandler.Report(e, "Failed to show the splash screen.");
			}
		}

		private void InitializeBugSense()
		{
			try
			{
				var exceptionManager = new ExceptionManager(Application.Current);
				exceptionManager.DispatcherUnhandledException += OnDispatcherUnhandledException;
				BugSenseHandler.Instance.InitAndStartSession(exceptionManager, "YOUR_BUGSENSE_API_KEY",
					Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BugSenseData"));
			}
			catch (Exception e)
			{
				// Kept rather than reported because analytics is not resolved yet;
				// InitializeAnalytics forwards it once the service exists.
				_bugSenseInitException = e;
			}
		}

		private static bool IsProcessAlreadyRunning()
		{
			return Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Length > 1;
		}

		private void InitializeAnalytics()
		{
			// If no analytics service is registered, _analyticsService stays null, which the
			// null-conditional call in ReportAppExit tolerates.
			if (!Mvx.TryResolve<IAnalyticsService>(out _analyticsService))
			{
				return;
			}
			_analyticsService.Init(this, "YOUR_ANALYTICS_TRACKING_ID", "YOUR_ANALYTICS_APP_NAME", "YOUR_ANALYTICS_APP_VERSION");
			_analyticsService.ReportAppEvent("App", "Start", null, 0);
			if (_bugSenseInitException != null)
			{
				BugHandler.ReportToAnalytics(_bugSenseInitException, "BugSense initialization failed", true);
			}
		}

		private void ReportAppExit()
		{
			_analyticsService?.ReportAppEvent("App", "Exit", null, 0);
		}

		private void CreateMvxUwpBinding()
		{
			try
			{
				CreateMvxUwpBinding(GetMainWindow());
				NavigateToStartView();
				InitializeDorsaTiaApp();
			}
			catch (ReflectionTypeLoadException e)
			{
				// The outer exception does not say which types failed to load, so each loader
				// exception is reported before rethrowing, which stops startup.
				foreach (Exception ex in e.LoaderExceptions)
				{
					BugHandler.Report(ex);
				}
				throw;
			}
		}

		private void AddMissingResources()
		{
			int iMissingResourceIndex = 0;
			while (true)
			{
				string currentMissingResourceKey = MissingResourceConverter.CommonKey + iMissingResourceIndex;
				if (TryFindResource(currentMissingResourceKey) == null)
				{
					break;
				}
				iMissingResourceIndex++;
			}
		}

		private void CreateMvxUwpBinding(ContentControl presenter)
		{
			var setupContext = new AppSetupContext(presenter);
			// The MvvmCross setup must finish before any Mvx.Resolve call below.
			new DesktopMvxSetup(Dispatcher, setupContext).Initialize();
			// The cast throws if a different ITranslationService implementation is registered.
			_translationService = (TranslationService) Mvx.Resolve<ITranslationService>();
			_localDatabase = Mvx.Resolve<ILocalDatabase>();
			_settingsService = Mvx.Resolve<ISettingsService>();
			_browsingService = Mvx.Resolve<IBrowsingService>();
			_windowService = Mvx.Resolve<IWindowService>();
			_clipboardService = Mvx.Resolve<IClipboardService>();
			RegisterViews();
		}

		private static void RegisterViews()
		{
			Mvx.Resolve<IMvxViewsContainer>().Add<HomeViewModel, HomeView>();
		}

		private static void NavigateToStartView()
		{
			Mvx.Resolve<IMvxAppStart>().Start();
		}

		private void InitializeDorsaTiaApp()
		{
			// 'as' yields null for any other locator type, and the check below turns that into a
			// DorsaTiaException.
			var vmLocator = Mvx.Resolve<IMvxViewModelLocator>() as DorsaTiaViewModelLocator;
			_homeViewModel = vmLocator?.HomeViewModel;
			if (_homeViewModel == null)
			{
				throw new DorsaTiaException("Home view model not found!");
			}
		}

		private static void ApplyToolTipsSetting(bool bShowTooltips)
		{
			ToolTipsManager.SetToolTipBehavior(bShowTooltips);
		}

		private static void ApplyExpandOnMouseHoverSetting(bool bExpandOnMouseHover)
		{
			ClipListViewItem.ExpandOnMouseHover = bExpandOnMouseHover;
		}

		private static void ApplyPopupOnMouseHoverSetting(bool bPopupOnMouseHover)
		{
			ClipListViewItem.PopupOnMouseHover = bPopupOnMouseHover;
		}

		private void LinkTranslation()
		{
			ApplyToolTipsSetting(_settingsService.ShowTooltips);
			ApplyExpandOnMouseHoverSetting(_settingsService.ExpandOnMouseHover);
			_settingsService.ExpandOnMouseHoverChanged += (sender, e) => ApplyExpandOnMouseHoverSetting(e.Value);
			ApplyPopupOnMouseHoverSetting(_settingsService.PopupOnMouseHover);
			_settingsService.PopupOnMouseHoverChanged += (sender, e) => ApplyPopupOnMouseHoverSetting(e.Value);
			_settingsService.DesktopUiChanged += (sender, e) => ReloadResources();
		}
		#region Navigation

		void SwitchDesktopUi()
		{
			// The layout is saved before the style changes, because setting DesktopUi raises
			// DesktopUiChanged, which reloads and reapplies it.
			GetMainWindow()?.SaveWindowLayout();
			// ModernUi becomes WindowsClassic; any other value becomes ModernUi.
			var currentDesktopLayout = _settingsService.DesktopUi == DesktopUi.ModernUi
				? DesktopUi.WindowsClassic
				: DesktopUi.ModernUi;
			_settingsService.DesktopUi = currentDesktopLayout;
		}

		void ReloadResources()
		{
			// Re-entrancy guard: a nested DesktopUiChanged raised while the start view restarts
			// returns here instead of recursing.
			if (_bReloadResources)
			{
				return;
			}
			try
			{
				_bReloadResources = true;
				NavigateToStartView();
				GetMainWindow()?.ApplyWindowLayout(false);
			}
			catch (Exception e)
			{
				// Failures are reported, not rethrown, and the finally block clears the guard, so
				// a later switch can try again.
				BugHandler.Report(e);
			}
			finally
			{
				_bReloadResources = false;
			}
		}

		#endregion

		#region Tray menu

		private void CreateTrayMenu()
		{
			_trayMenu = new TrayMenu(_settingsService);
			_trayMenu.anv((sender, e) => GetMainWindow()?.BringToFront());
			_trayMenu.anx((sender, e) => OnExiting());
			_trayMenu.anz(OnTrayMenuSwitchDesktopUi);
			_trayMenu.aob(OnTrayMenuShowMainWindow);
			_trayMenu.aod(OnTrayMenuOpenHome);
			_trayMenu.aof(OnTrayMenuOpenHelp);
			_trayMenu.aoh((sender, e) =>
			{
				GetMainWindow()?.BringToFront();
				// _homeViewModel is non-null here because InitializeDorsaTiaApp throws during
				// startup otherwise.
				_homeViewModel.CurrentPage = DorsaTiaPage.WhatsNew;
			});
			_trayMenu.aoj((sender, e) =>
			{
				GetMainWindow()?.BringToFront();
				_homeViewModel.CurrentPage = DorsaTiaPage.About;
			});
			_trayMenu.aol(OnTrayMenuOpenSettings);
			_trayMenu.aon(OnTrayMenuOpenPayPal);
			_trayMenu.aop(OnTrayMenuOpenFacebookPage);
		}

		private void OnTrayMenuSwitchDesktopUi(object sender, EventArgs e)
		{
			SwitchDesktopUi();
		}

		private void OnTrayMenuShowMainWindow(object sender, EventArgs e)
		{
			GetMainWindow()?.BringToFront();
		}

		private void OnTrayMenuOpenHome(object sender, EventArgs e)
		{
			GetMainWindow()?.BringToFront();
			_homeViewModel.CurrentPage = DorsaTiaPage.Home;
		}

		private void OnTrayMenuOpenHelp(object sender, EventArgs e)
		{
			GetMainWindow()?.BringToFront();
			_homeViewModel.CurrentPage = DorsaTiaPage.Help;
		}

		private void OnTrayMenuOpenSettings(object sender, EventArgs e)
		{
			_homeViewModel.OpenSettingsCommand.Execute();
		}

		private static void OnTrayMenuOpenPayPal(object sender, EventArgs e)
		{
			BrowserHelper.TryToOpenUrl(@"https://www.paypal.com/cgi-bin/webscr?business=donation%40mail.example&cmd=_donations&item_name=DorsaTia");
		}

		private static void OnTrayMenuOpenFacebookPage(object sender, EventArgs e)
		{
			BrowserHelper.TryToOpenUrl("https://www.facebook.com/sample-product-page/");
		}

		#endregion
		#endregion
		#region App events

		private void OnSystemEventsSessionEnded(object sender, SessionEndedEventArgs e)
		{
			OnExiting();
		}

		private void OnSessionEnding(object sender, SessionEndingCancelEventArgs e)
		{
			OnExiting();
		}

		private void OnCurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			// ExceptionObject is not always an Exception; in that case null is passed on.
			HandleLoadAppException(e.ExceptionObject as Exception);
		}

		private void OnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
		{
			// Marking it observed stops the runtime's unobserved-task policy from acting on it
			// after it is handled here.
			e.SetObserved();
			HandleLoadAppException(e.Exception);
		}

		private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			// Handling it keeps WPF from ending the process after a UI-thread exception, leaving
			// the outcome to HandleLoadAppException.
			e.Handled = true;
			HandleLoadAppException(e.Exception);
		}
		#endregion
	}
}

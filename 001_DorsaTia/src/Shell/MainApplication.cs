using JanZeman.Com.Generic.System;
using JanZeman.Com.Generic.System.Diagnostics;
using JanZeman.Com.Generic.System.Threading.Tasks;
using JanZeman.Com.Generic.Retry;
using DorsaTia.UI.Common;
using DorsaTia.UI.Common.CustomControls;
using DorsaTia.UI.Common.Dialogs;
using DorsaTia.Win.Common;
using DorsaTia.Win.Common.Engine;
using DorsaTia.Win.Common.Fixes;
using DorsaTia.Win.Common.Licensing;
using DorsaTia.Core;
using DorsaTia.Core.Exceptions;
using DorsaTia.Core.Licensing;
using DorsaTia.Core.Services;
using DorsaTia.Core.ViewModels;
using DorsaTia.Windows.Desktop.Views;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Win32;
using BugSense;
using BugSense.Model;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using SQLite;

namespace Shell
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public sealed class MainApplication : Application
    {
      private bool hasActivated;

      private ILocalDatabase localDatabase;
      private ISettingsService settingsService;
      private IReportingService reportingService;
      private IClipboardService clipboardService;
      private IBrowsingService browsingService;
      private HomeViewModel mainViewModel;
      private IAnalyticsService analyticsService;
      private ShellWindow mainWnd;
      private TrayIcon trayIcon;
      private bool isChangingUi;
      private bool switching;
      private bool exploding;
      private bool contentLoaded;

      public MainApplication()
      {
        try
        {
          DispatcherUnhandledException += this.OnDispatcherUnhandledException;

          if (IsAnotherInstanceRunning())
          {
            DorsaTiaDialog.ShowDialog(LocalizedText.arg(478710137), LocalizedText.arg(478710107), DialogButton.Ok, null);
            this.SwitchOff();
            return;
          }

          this.InitializeBugSense();

          TaskScheduler.UnobservedTaskException += async (a, e) =>
          {
            e.SetObserved();
            await this.HandleExceptionAsync(e.Exception);
          };

          SystemEvents.SessionEnded += (a, e) => this.SwitchOff();

          this.SessionEnding += (a, e) => this.SwitchOff();
        }
        catch (Exception ex)
        {
          this.HandleExceptionAsync(ex).FireAndForget(null);
        }
      }

      public ShellWindow GetMainWindow()
      {
        return this.mainWnd;
      }

      private void SetMainWindow(ShellWindow window)
      {
        this.mainWnd = window;
      }

      protected override async void OnActivated(EventArgs e)
      {
        if (this.hasActivated == false)
        {
          this.hasActivated = true;

          try
          {
            // If the initialization of the application fails, we don't want this exception to be unhandled
            this.Initialize();
          }
          catch (OutOfMemoryException)
          {
            throw;
          }
          catch (Exception ex)
          {
            await SendCrashReportAsync(ex);

            ReflectionTypeLoadException loadException = ex as ReflectionTypeLoadException;

            if (loadException != null)
            {
              foreach (Exception loaderException in loadException.LoaderExceptions)
                await SendCrashReportAsync(loaderException);
            }
          }
        }

        base.OnActivated(e);
      }

      private void Initialize()
      {
        this.LoadResources();
        RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;
        FloatingPointReset.Action();
        this.SetMainWindow((ShellWindow)MainWindow);
        this.GetMainWindow().Closing += this.OnMainWindowClosing;

        ShellPresenter presenter = new ShellPresenter(this.GetMainWindow());
        AppSetup setup = new AppSetup(this.Dispatcher, presenter);
        setup.Initialize();

        this.localDatabase = Mvx.Resolve<ILocalDatabase>();
        this.settingsService = Mvx.Resolve<ISettingsService>();
        this.reportingService = Mvx.Resolve<IReportingService>();
        this.clipboardService = Mvx.Resolve<IClipboardService>();
        this.browsingService = Mvx.Resolve<IBrowsingService>();

        if (settingsService.StartMinimized)
          this.GetMainWindow().Visibility = Visibility.Collapsed;

        this.analyticsService = Mvx.Resolve<IAnalyticsService>();

        if (settingsService.ShowSplash)
        {
          try
          {
            new SplashIntro(this.settingsService).ShowDialog();
          }
          catch (Exception)
          {
          }
        }

        this.trayIcon = this.CreateTrayIcon();
        RegisterViews();
        this.InitializeSettingsHandlers();
        Mvx.Resolve<IMvxAppStart>().Start(null);
        DorsaTiaViewModelLocator locator = (DorsaTiaViewModelLocator)Mvx.Resolve<IMvxViewModelLocator>();
        this.mainViewModel = locator.HomeViewModel;
        this.ApplyWindowSettings();
      }

      private void OnMainWindowClosing(object sender, CancelEventArgs e)
      {
        try
        {
          this.SaveWindowSettings();
        }
        catch (SQLiteException)
        {
        }
      }

      private static bool IsAnotherInstanceRunning()
      {
        return Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Length > 1;
      }

      private static void RegisterViews()
      {
        Mvx.Resolve<IMvxViewsContainer>().Add<HomeViewModel, HomeView>();
      }

      private void InitializeSettingsHandlers()
      {
        MainApplication.SetToolTips(this.settingsService.ShowTooltips);
        MainApplication.SetExpandOnMouseHover(this.settingsService.ExpandOnMouseHover);

        this.settingsService.ExpandOnMouseHoverChanged += (a, e) =>
          MainApplication.SetExpandOnMouseHover(e.Value);

        MainApplication.SetPopupOnMouseHover(this.settingsService.PopupOnMouseHover);

        this.settingsService.PopupOnMouseHoverChanged += (a, e) =>
          MainApplication.SetPopupOnMouseHover(e.Value);

        this.settingsService.DesktopUiChanged += this.OnDesktopUiChanged;
      }

      private static void SetToolTips(bool value)
      {
        ToolTipsManager.SetToolTipBehavior(value);
      }

      private static void SetExpandOnMouseHover(bool value)
      {
        ClipListViewItem.ExpandOnMouseHover = value;
      }

      private static void SetPopupOnMouseHover(bool value)
      {
        ClipListViewItem.PopupOnMouseHover = value;
      }

      private void ApplyWindowSettings()
      {
        try
        {
          this.GetMainWindow().Topmost = this.settingsService.StayOnTop;
          this.settingsService.StayOnTopChanged -= this.OnStayOnTopChanged;
          this.settingsService.StayOnTopChanged += this.OnStayOnTopChanged;

          this.GetMainWindow().ShowInTaskbar = !this.settingsService.HideFromTaskbar;
          this.settingsService.HideFromTaskbarChanged -= this.OnHideFromTaskbarChanged;
          this.settingsService.HideFromTaskbarChanged += this.OnHideFromTaskbarChanged;

          double width = settingsService.DesktopUi == DesktopUi.Full ? settingsService.DesktopWidthDefault : settingsService.DesktopWidthMiniDefault;
          double height = settingsService.DesktopUi == DesktopUi.Full ? settingsService.DesktopHeightDefault : settingsService.DesktopHeightMiniDefault;
          DesktopUi desktopUi = settingsService.DesktopUi;
          switch (desktopUi)
          {
            case DesktopUi.Full:
              this.GetMainWindow().MinWidth = this.settingsService.DesktopMinWidthDefault;
              this.GetMainWindow().MinHeight = this.settingsService.DesktopMinHeightDefault;

              this.GetMainWindow().Left = this.settingsService.DesktopLeft;
              this.GetMainWindow().Top = this.settingsService.DesktopTop;
              this.GetMainWindow().Width = this.settingsService.DesktopWidth > 0.0 ? this.settingsService.DesktopWidth : width;
              this.GetMainWindow().Height = this.settingsService.DesktopHeight > 0.0 ? this.settingsService.DesktopHeight : height;
              break;

            case DesktopUi.Mini:
              GetMainWindow().MinWidth = this.settingsService.DesktopMinWidthMiniDefault;
              GetMainWindow().MinHeight = this.settingsService.DesktopMinHeightMiniDefault;

              GetMainWindow().Left = this.settingsService.DesktopLeftMini;
              GetMainWindow().Top = this.settingsService.DesktopTopMini;
              GetMainWindow().Width = this.settingsService.DesktopWidthMini > 0.0 ? this.settingsService.DesktopWidthMini : width;
              GetMainWindow().Height = this.settingsService.DesktopHeightMini > 0.0 ? this.settingsService.DesktopHeightMini : height;
              break;
          }

          // Let's try to assure the app window is on a valid screen to handle the scenario where the user reset/unplug one monitor.
          if (this.GetMainWindow().IsOnScreen() == false)
          {
            this.GetMainWindow().Left = this.settingsService.DesktopLeftDefault;
            this.GetMainWindow().Top = this.settingsService.DesktopTopDefault;
            this.GetMainWindow().Width = width;
            this.GetMainWindow().Height = height;
            this.SaveWindowSettings();
          }
        }
        catch (Exception exception)
        {
          this.reportingService.ReportWarningAsync(exception);
        }
      }

      private void SaveWindowSettings()
      {
        if (this.settingsService == null)
          return;

        switch (this.settingsService.DesktopUi)
        {
          case DesktopUi.Full:
            this.settingsService.DesktopLeft = this.GetMainWindow().Left;
            this.settingsService.DesktopTop = this.GetMainWindow().Top;
            this.settingsService.DesktopWidth = this.GetMainWindow().Width;
            this.settingsService.DesktopHeight = this.GetMainWindow().Height;
            break;

          case DesktopUi.Mini:
            this.settingsService.DesktopLeftMini = this.GetMainWindow().Left;
            this.settingsService.DesktopTopMini = this.GetMainWindow().Top;
            this.settingsService.DesktopWidthMini = this.GetMainWindow().Width;
            this.settingsService.DesktopHeightMini = this.GetMainWindow().Height;
            break;
        }
      }

      private void ToggleDesktopUi()
      {
        this.SaveWindowSettings();
        this.settingsService.DesktopUi = this.settingsService.DesktopUi == DesktopUi.Full ? DesktopUi.Mini : DesktopUi.Full;
      }

      private void ChangeUi()
      {
        this.isChangingUi = true;
        Mvx.Resolve<IMvxAppStart>().Start(null);
        this.ApplyWindowSettings();
        this.isChangingUi = false;
      }

      private void LoadResources()
      {
        int index = 0;

        while (true)
        {
          string resourceName = "edt_star_x_16x16" + index;

          if (TryFindResource(resourceName) == null)
            break;

          index++;
        }
      }

      internal async Task HandleExceptionAsync(Exception exception)
      {
        if (this.exploding == true)
          return;

        if (exception is AggregateException && exception.InnerException?.StackTrace != null &&
            (exception.InnerException is UnauthorizedAccessException || exception.InnerException is IOException) &&
            exception.InnerException.StackTrace.Contains("System.IO.Pipes", StringComparison.InvariantCultureIgnoreCase))
          // WCF exception, what can you do...
          return;

        this.exploding = true;

        try
        {
          CrashReason cr = CrashReason.Unknown;

          switch (exception)
          {
            case DatabaseCreationException _:
              cr = CrashReason.Database;
              break;
            case OutOfMemoryException _:
              cr = CrashReason.OutOfMemory;
              break;
            case InvalidWmiException _:
              cr = CrashReason.HardwareError;
              break;
            case COMException _:
              cr = CrashReason.DXError;
              break;
            default:
              if (exception.IsWindowsDiskFull())
                cr = CrashReason.DiskFull;
              else if (exception is ClockManipulationException || exception.InnerException is ClockManipulationException)
                cr = CrashReason.Time;

              break;
          }

          if (cr == CrashReason.Unknown || cr == CrashReason.DXError)
          {
            await SendCrashReportAsync(exception);
            DorsaTiaExceptionHandlers.ReportToAnalytics(exception);
          }

          await this.ShowCrashDialogAsync(exception, cr);
        }
        catch (Exception)
        {
        }
        finally
        {
          this.SwitchOff();
        }
      }

      private TrayIcon CreateTrayIcon()
      {
        TrayIcon icon = new TrayIcon(this.settingsService, this.reportingService);

        icon.OpenRequested += this.OnTrayOpen;
        icon.ExitRequested += (a, e) => this.SwitchOff();
        icon.ToggleUiRequested += this.OnTrayToggleUi;
        icon.ShowRequested += (a, e) => this.GetMainWindow()?.BringToFront();
        icon.ShowHomeRequested += (a, e) =>
        {
          this.GetMainWindow()?.BringToFront();
          this.mainViewModel.CurrentPage = DorsaTiaPage.Home;
        };
        icon.ShowFavoritesRequested += this.OnTrayShowFavorites;
        icon.ShowTagsRequested += (a, e) =>
        {
          this.GetMainWindow()?.BringToFront();
          this.mainViewModel.CurrentPage = DorsaTiaPage.Tags;
        };
        icon.ShowHistoryRequested += this.OnTrayShowHistory;
        icon.SettingsRequested += (a, e) => this.mainViewModel.OpenSettingsCommand.Execute();
        icon.HelpRequested += OnTrayHelp;
        icon.WebsiteRequested += OnTrayWebsite;

        return icon;
      }

      private void OnTrayOpen(object sender, EventArgs e)
      {
        this.GetMainWindow()?.BringToFront();
      }

      private void OnTrayToggleUi(object sender, EventArgs e)
      {
        this.ToggleDesktopUi();
      }

      private void OnTrayShowFavorites(object sender, EventArgs e)
      {
        this.GetMainWindow()?.BringToFront();
        this.mainViewModel.CurrentPage = DorsaTiaPage.Favorites;
      }

      private void OnTrayShowHistory(object sender, EventArgs e)
      {
        this.GetMainWindow()?.BringToFront();
        this.mainViewModel.CurrentPage = DorsaTiaPage.History;
      }

      private static void OnTrayHelp(object sender, EventArgs e)
      {
        BrowserHelper.TryToOpenUrl(LocalizedText.arg(478711458), null, null);
      }

      private static void OnTrayWebsite(object sender, EventArgs e)
      {
        BrowserHelper.TryToOpenUrl(LocalizedText.arg(478711448), null, null);
      }

      private void InitializeBugSense()
      {
        try
        {
          ExceptionManager exceptionManager = new ExceptionManager(Application.Current);
          exceptionManager.DispatcherUnhandledException += this.OnDispatcherUnhandledException;
          BugSenseHandler.Instance.InitAndStartSession(exceptionManager, "YOUR_BUGSENSE_API_KEY",
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), LocalizedText.arg(478711402)));
        }
        catch (Exception ex)
        {
          Debussy.BreakIfAttached(ex);
        }
      }

      private static void LeaveLicenseBreadCrumb()
      {
        try
        {
          FileManager fileManager = new FileManager();
          IEncryptionService encryptionService = Mvx.Resolve<IEncryptionService>();
          IFileService fileService = Mvx.Resolve<IFileService>();
          LicensingSettings settings = new LicensingSettings(fileManager, encryptionService, fileService);
          settings.Load();
          string email = settings.Email;

          if (string.IsNullOrEmpty(email) == false)
            BugSenseHandler.Instance.LeaveBreadCrumb(email);
        }
        catch (Exception ex)
        {
          Debussy.BreakIfAttached(ex);
        }
      }

      private static async Task SendCrashReportAsync(Exception exception)
      {
        try
        {
          LeaveLicenseBreadCrumb();
          BugSenseHandler.Instance.LeaveBreadCrumb(exception.Exploit());
          await BugSenseHandler.Instance.SendExceptionAsync(exception, LocalizedText.arg(478710150), exception.Exploit());
        }
        catch (Exception ex)
        {
          Debussy.BreakIfAttached(ex);
        }
      }

      private async Task ShowCrashDialogAsync(Exception exception, CrashReason reason)
      {
        await this.InvokeWithRetryAsync(() =>
        {
          string text = DorsaTia.UI.Common.Res.dne_crash_title;
          string message = string.Format(DorsaTia.UI.Common.Res.dne_db_crash_message, DorsaTia.UI.Common.Res.app_name);
          string details = string.Empty;

          switch (reason)
          {
            case CrashReason.Database:
              message = string.Format(DorsaTia.UI.Common.Res.dne_db_crash_message_path, DorsaTia.UI.Common.Res.app_name);
              details = exception.Exploit();
              break;

            case CrashReason.OutOfMemory:
              text = DorsaTia.UI.Common.Res.dne_oom_crash_title;
              message = string.Format(DorsaTia.UI.Common.Res.dne_oom_crash_message, DorsaTia.UI.Common.Res.app_name);
              break;

            case CrashReason.DiskFull:
              text = DorsaTia.UI.Common.Res.dne_diskfull_crash_title;
              message = string.Format(DorsaTia.UI.Common.Res.dne_diskfull_crash_message, DorsaTia.UI.Common.Res.app_name);
              break;

            case CrashReason.Time:
              text = DorsaTia.UI.Common.Res.dne_crash_title_time;
              message = string.Format(DorsaTia.UI.Common.Res.dne_time_crash_message, DorsaTia.UI.Common.Res.app_name);
              break;

            case CrashReason.HardwareError:
              text = DorsaTia.UI.Common.Res.dne_hardware_crash_title;
              message = DorsaTia.UI.Common.Res.dne_hardware_crash_message;
              break;

            case CrashReason.DXError:
              text = DorsaTia.UI.Common.Res.dne_dxerror_crash_title;
              message = DorsaTia.UI.Common.Res.dne_dxerror_crash_message;
              break;

            case CrashReason.Unknown:
            default:
              details = exception.Exploit();
              break;
          }

          DorsaTiaDialog.ShowDialog(text, message, DialogButton.Ok, details);

          if (reason == CrashReason.HardwareError)
            this.browsingService.TryToOpenUrl("http://support-site.example/driverissue/", null, null);

          if (reason == CrashReason.DXError)
            this.browsingService.TryToOpenUrl("http://support-site.example/platformupdate/", null, null);
        }, false);
      }

      private void OnSessionEnded(object sender, SessionEndedEventArgs e)
      {
        SwitchOff();
      }

      private void OnSessionEnding(object sender, SessionEndingCancelEventArgs e)
      {
        SwitchOff();
      }

      private async void OnUnobservedTaskException(
        object sender,
        UnobservedTaskExceptionEventArgs e)
      {
        e.SetObserved();
        await this.HandleExceptionAsync(e.Exception);
      }

      private async void OnDispatcherUnhandledException(
        object sender,
        DispatcherUnhandledExceptionEventArgs e)
      {
        e.Handled = true;
        await this.HandleExceptionAsync(e.Exception);
      }

      private async Task InvokeWithRetryAsync(Action action, bool rethrow)
      {
        const int retryCount = 5;

        try
        {
          Retryable.RetryAction(() =>
            this.Dispatcher.Invoke(action), ThrowIf.RetryCountIs(retryCount), () =>
          {
            System.Threading.Thread.Sleep(1000);
          }, (attempt) => { }, null);
        }
        catch (Exception ex)
        {
          await BugSenseHandler.Instance.SendExceptionAsync(ex);

          if (rethrow == true)
            throw;
        }
      }

      private void SwitchOff()
      {
        if (switching == true)
          return;

        switching = true;

        try
        {
          this.clipboardService?.SwitchAsync(false);

          if (this.GetMainWindow() != null && !this.GetMainWindow().IsExiting())
            this.GetMainWindow().Close();

          TrayIcon icon = this.trayIcon;

          if (icon != null)
            icon.SafeDispose();

          this.localDatabase?.Unmount();

          this.analyticsService?.ReportAppEvent("app_shutdown", "application_state", null, 0);

          BugSenseHandler.Instance.CloseSession();
        }
        catch (Exception exception)
        {
          Debussy.BreakIfAttached(exception);
        }

        Process.GetCurrentProcess().Kill();
      }

      [DebuggerNonUserCode]
      [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
      public void InitializeComponent()
      {
        if (contentLoaded == true)
        {
          return;
        }
        contentLoaded = true;
        this.StartupUri = new System.Uri("Views/Windows/Desktop/DesktopView.xaml", System.UriKind.Relative);

        System.Uri resourceLocater = new System.Uri("/DorsaTia.Windows.Desktop;component/views/windows/desktop/app.xaml", System.UriKind.Relative);

        System.Windows.Application.LoadComponent(this, resourceLocater);
      }

      [DebuggerNonUserCode]
      [STAThread]
      [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
      public static void Main()
      {
        MainApplication app = new MainApplication();
        app.InitializeComponent();
        var result = app.Run();
      }

      private void OnDesktopUiChanged(
          object sender,
          ValueChangedEventArgs<DesktopUi> e)
      {
        if (this.isChangingUi == true)
        {
          return;
        }

        this.ChangeUi();
      }

      private void OnStayOnTopChanged(
          object sender,
          ValueChangedEventArgs<bool> e)
      {
        GetMainWindow().Topmost = e.Value;
      }

      private void OnHideFromTaskbarChanged(object sender,
          ValueChangedEventArgs<bool> e)
      {
        GetMainWindow().ShowInTaskbar = !e.Value;
      }
    }
}

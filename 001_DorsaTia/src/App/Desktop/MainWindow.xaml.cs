using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using DorsaTia.Core;
using DorsaTia.Core.Exceptions;
using DorsaTia.Logic.Exceptions;
using DorsaTia.Core.Services;
using DorsaTia.UI.Common;
using DorsaTia.Win.Common.Native;
using MvvmCross.Platform;

namespace App.Desktop
{
  public sealed partial class MainWindow : DraggableWindow
  {
    private static FieldInfo menuDropAlignmentField;

    private ISettingsService _settings;
    private IWindowService _windowService;
    private IHotkeyService _hotkeyService;
    private IKeyboardService _keyboardService;
    private IntPtr _handle;

    public MainWindow()
    {
      try
      {
        InitMenuDropAlignmentHack();
        this.InitializeComponent();

        System.Windows.Forms.Application.EnableVisualStyles();
        Title = StringResolver.Get(-1457204206);
      }
      catch (Exception ex)
      {
        ((DesktopApp)Application.Current).HandleException(ex);
      }
    } // MainWindow

    public IntPtr GetWindowHandle()
    {
      return this._handle;
    } // GetWindowHandle

    private void SetHandle(IntPtr value)
    {
      this._handle = value;
    } // SetHandle

    private static void InitMenuDropAlignmentHack()
    {
      menuDropAlignmentField = typeof(SystemParameters).GetField(StringResolver.Get(-1457204221), BindingFlags.NonPublic | BindingFlags.Static);
      MenuDropAlignmentHack();
      SystemParameters.StaticPropertyChanged += (s, e) => MenuDropAlignmentHack();
    }

    private static void MenuDropAlignmentHack()
    {
      if (SystemParameters.MenuDropAlignment && menuDropAlignmentField != null)
        menuDropAlignmentField.SetValue(null, false);
    }

    public static bool IsAppWindowForeground() => Application.Current.Windows.OfType<Window>().Any(i => i != null && NativeMethods.GetForegroundWindow32() == new WindowInteropHelper(i).Handle);

    protected override void OnInitialized(EventArgs e)
    {
      base.OnInitialized(e);
      
      RenderWorkarounds.DisableContentRenderingOptimization(this);
    } // OnInitialized

    protected override void OnRender(DrawingContext dc)
    {
      base.OnRender(dc);

      RenderWorkarounds.DisableContentRenderingOptimization(this);
    } // OnRender

    protected override void OnSourceInitialized(EventArgs e)
    {
      base.OnSourceInitialized(e);

      SetHandle(new WindowInteropHelper(this).Handle);
      InitializeServices();
      ApplySettings(true);
    } // OnSourceInitialized

    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
      e.Cancel = true;
      Visibility = System.Windows.Visibility.Hidden;
    } // OnClosing

    private void InitializeServices()
    {
      try
      {
        _settings = Mvx.Resolve<ISettingsService>();
        _windowService = Mvx.Resolve<IWindowService>();
        _hotkeyService = Mvx.Resolve<IHotkeyService>();

        _hotkeyService.GlobalHotkeyPressed += (sender, keyCombination) => BringToFront();
        _keyboardService = Mvx.Resolve<IKeyboardService>();
      }
      catch (MvvmCross.Platform.Exceptions.MvxIoCResolveException ex)
      {
        BugHandler.Report(new DorsaTiaException(StringResolver.Get(-1457204182), ex), null, false, true, true);
        throw;
      }

      SubscribeKeyboardShortcuts();
    } // InitializeServices

    private void SubscribeKeyboardShortcuts()
    {
      if (_settings.EnableTripleCtrl)
        _keyboardService.CtrlTriplePressed += CtrlTriple_Handler;

      _settings.EnableTripleCtrlChanged += (a, e) =>
      {
        if (!e.Value)
          _keyboardService.CtrlTriplePressed -= CtrlTriple_Handler;
        else
          _keyboardService.CtrlTriplePressed += CtrlTriple_Handler;
      };

      if (_settings.EnableCtrlCHoldDown)
        _keyboardService.CtrlCHoldDown += CtrlCHold_Handler;

      _settings.EnableCtrlCHoldDownChanged += (a, e) =>
      {
        if (e.Value)
          _keyboardService.CtrlCHoldDown += CtrlCHold_Handler;
        else
          _keyboardService.CtrlCHoldDown -= CtrlCHold_Handler;
      };
    }

    private void CtrlTriple_Handler(object sender, EventArgs e)
    {
      ShowOrBringToFront();
    }

    private void CtrlCHold_Handler(object sender, EventArgs e)
    {
      BringToFront();
    }

    public void BringToFront()
    {
      if (GetWindowHandle() == IntPtr.Zero)
        return;

      try
      {
        if (!IsVisible)
          Show();

        if (WindowState == WindowState.Minimized)
          WindowState = WindowState.Normal;

        Topmost = true;
        NativeMethods.SetForegroundWindow32(GetWindowHandle());
        NativeMethods.SetActiveWindow(GetWindowHandle());
        NativeMethods.MakeTopmost(GetWindowHandle());
        System.Threading.Thread.Sleep(50);
        Activate();

        if (_settings == null || !_settings.StayOnTop)
          Topmost = false;
      }
      catch (Exception e)
      {
        BugHandler.Report(e);
      }
    } // BringToFront

    public void HideWindow()
    {
      try
      {
        if (_settings.HideFromTaskbar && !_settings.StayOnTop)
          Hide();
        else
          _windowService.ReactivateLastTargetApp();
      }
      catch (Exception ex)
      {
        BugHandler.Report(ex);
        return;
      }
    } // HideWindow

    private void ShowOrBringToFront()
    {
      if (IsAppWindowForeground())
        HideWindow();
      else
        BringToFront();
    } // ShowOrBringToFront

    public void MinimizeOrHide()
    {
      if (ShowInTaskbar)
        WindowState = WindowState.Minimized;
      else if (_settings.HideWhenInactive)
      {
        Title = string.Empty;
        ShowInTaskbar = true;
        WindowState = WindowState.Minimized;
        ShowInTaskbar = false;
      }
      else
        Hide();
    } // MinimizeOrHide

    protected override void OnMoved(EventArgs e)
    {
      base.OnMoved(e);

      SaveDesktopBounds();
    }

    private bool IsWindowWithinVisibleScreen()
    {
      var windowCornerList = from i in System.Windows.Forms.Screen.AllScreens
                             select new {
                                          Screen = i,
                                          Rectangle = new Rectangle((int)Left, (int)Top, (int)Width, (int)Height)
                                        };

      var screensWhereWindowIsWithin = from i in windowCornerList
                                       where i.Screen.WorkingArea.Contains(i.Rectangle)
                                       select i.Screen;

      return screensWhereWindowIsWithin.Any();
    } // IsWindowWithinVisibleScreen

    public void ApplySettings(bool startup)
    {
      if (_settings == null)
      {
        Mvx.TryResolve(out _settings);

        if (_settings == null)
        {
          BugHandler.Report(new DorsaTiaException(StringResolver.Get(-1457204001)));
          return;
        }
      }

      var listOfFailures = string.Format(StringResolver.Get(-1457203971), startup);

      try
      {
        listOfFailures += StringResolver.Get(-1457204080);
        Topmost = _settings.StayOnTop;
        listOfFailures += StringResolver.Get(-1457204094);
        _settings.StayOnTopChanged += (s, e) => Topmost = e.Value;
        listOfFailures += StringResolver.Get(-1457204053);
        ShowInTaskbar = !_settings.HideFromTaskbar;
        listOfFailures += StringResolver.Get(-1457202337);
        _settings.HideFromTaskbarChanged += (s, e) => ShowInTaskbar = !e.Value;
        listOfFailures += StringResolver.Get(-1457202310);

        if (startup)
        {
          if (_settings.StartMinimized)
            Visibility = Visibility.Collapsed;
        }

        if (_settings.DesktopUi == DesktopUi.Mini)
        {
          listOfFailures += StringResolver.Get(-1457202323);
          MinWidth = _settings.DesktopMinWidthMiniDefault;
          listOfFailures += StringResolver.Get(-1457202402);
          MinHeight = _settings.DesktopMinHeightMiniDefault;
          listOfFailures += StringResolver.Get(-1457202418);
          Left = _settings.DesktopLeftMini;
          listOfFailures += StringResolver.Get(-1457202373);
          Top = _settings.DesktopTopMini;
          listOfFailures += StringResolver.Get(-1457202383);
          Width = _settings.DesktopWidthMini;
          listOfFailures += StringResolver.Get(-1457202387);
          Height = _settings.DesktopHeightMini;
        }
        else
        {
          listOfFailures += StringResolver.Get(-1457202323);
          MinWidth = _settings.DesktopMinWidthDefault;
          listOfFailures += StringResolver.Get(-1457202402);
          MinHeight = _settings.DesktopMinHeightDefault;
          listOfFailures += StringResolver.Get(-1457202418);
          Left = _settings.DesktopLeft;
          listOfFailures += StringResolver.Get(-1457202373);
          Top = _settings.DesktopTop;
          listOfFailures += StringResolver.Get(-1457202383);
          Width = _settings.DesktopWidth;
          listOfFailures += StringResolver.Get(-1457202387);
          Height = _settings.DesktopHeight;
        }

        if (IsWindowWithinVisibleScreen())
          return;

        listOfFailures += StringResolver.Get(-1457202216);
        listOfFailures += StringResolver.Get(-1457202418);
        Left = _settings.DesktopLeftDefault;
        listOfFailures += StringResolver.Get(-1457202373);
        Top = _settings.DesktopTopDefault;
        listOfFailures += StringResolver.Get(-1457202383);
        Width = _settings.DesktopUi == DesktopUi.Mini ? _settings.DesktopWidthMiniDefault : _settings.DesktopWidthDefault;
        listOfFailures += StringResolver.Get(-1457202387);
        Height = _settings.DesktopUi == DesktopUi.Mini ? _settings.DesktopHeightMiniDefault : _settings.DesktopHeightDefault;
        listOfFailures += StringResolver.Get(-1457202226);
        SaveDesktopBounds();
        listOfFailures += StringResolver.Get(-1457202191);
      }
      catch (Exception ex)
      {
        BugHandler.Report(ex, listOfFailures);
      }
    } // ApplySettings

    public void SaveDesktopBounds()
    {
      if (_settings == null)
        return;

      try
      {
        var desktopUi = _settings.DesktopUi;

        switch (desktopUi)
        {
          case DesktopUi.Default:
            _settings.DesktopLeft = Left;
            _settings.DesktopTop = Top;
            _settings.DesktopWidth = Width;
            _settings.DesktopHeight = Height;
            break;
          case DesktopUi.Mini:
            _settings.DesktopLeftMini = Left;
            _settings.DesktopTopMini = Top;
            _settings.DesktopWidthMini = Width;
            _settings.DesktopHeightMini = Height;
            break;
        }
      }
      catch (SQLite.SQLiteException sqlException)
      {
        BugHandler.Report(sqlException, StringResolver.Get(-1457202205));
      }
    } // SaveDesktopBounds

    private void Stay_Handler(object sender, ValueChangedEventArgs<bool> e)
    {
      Topmost = e.Value;
    } // Stay_Handler

    private void Hide_Handler(object sender, ValueChangedEventArgs<bool> e)
    {
      ShowInTaskbar = !e.Value;
    } // Hide_Handler
  } // class
} // namespace

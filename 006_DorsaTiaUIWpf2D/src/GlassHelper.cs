using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using DorsaTia.Logic;
using DorsaTia.Win.Common.Native;

namespace DorsaTia.UI.Wpf2D
{
    public static class GlassHelper
    {
        // We need to keep a reference to this so that we can delete
        // the handle when we no longer want transparency.  Failure
        // to do so could result in a memory leak.
        private static IntPtr _blurRegion = IntPtr.Zero;

        /// <summary>
        /// Returns false when the window is null or desktop composition is off; throws if the
        /// window has no handle yet.
        /// </summary>
        public static Boolean ExtendGlassFrame(Window window, Thickness thickness)
        {
            // if the window is null or composition is not enabled, bail.
            if (window == null || !NativeMethods.DwmIsCompositionEnabled32())
            {
                return false;
            }

            // get the window handle
            var windowHandle = new WindowInteropHelper(window).Handle;

            // If the handle is zero, the window hasn't been created yet,
            // in which case we can't extend the frame.  The handle is
            // created during or prior to the loaded event for a window.
            if (windowHandle == IntPtr.Zero)
            {
                throw new InvalidOperationException(Consts._1358);
            }

            // Both the WPF background and the HWND composition background must be transparent, or
            // the extended glass frame is painted over.
            window.Background = Brushes.Transparent;

            var windowsHandleSource = HwndSource.FromHwnd(windowHandle);
            windowsHandleSource.CompositionTarget.BackgroundColor = Colors.Transparent;

            var margins = new Margins(thickness);
            NativeMethods.DwmExtendFrameIntoClientArea32(windowHandle, margins);

            return true;
        }
        

        /// <summary>
        /// Only one region handle is kept for the whole process, so blurring a second window
        /// deletes the handle given to the first.
        /// </summary>
        public static void EnableBlurBehindWindow(Border element, Window window)
        {
            try
            {
                if (!NativeMethods.DwmIsCompositionEnabled32())
                {
                    return;
                }

                var windowHandle = new WindowInteropHelper(window).Handle;

                // If the handle is zero, the window hasn't been created yet.
                if (windowHandle == IntPtr.Zero)
                {
                    throw new InvalidOperationException(Consts._1359);
                }

                // Background color needs to be transparent as well
                window.Background = Brushes.Transparent;
                var windowsHandleSource = HwndSource.FromHwnd(windowHandle);
                windowsHandleSource.CompositionTarget.BackgroundColor = Colors.Transparent;

                if (_blurRegion != IntPtr.Zero)
                {
                    // The previous region is freed before a new one is created, so repeated calls
                    // do not leak GDI regions.
                    NativeMethods.DeleteObject32(_blurRegion);
                }

                // The region spans the element's margin box in device-independent units cast to
                // int, which can differ from pixels at non-96 DPI. Only the top-left radius is
                // used for both ellipse dimensions.
                _blurRegion = NativeMethods.CreateRoundRectRgn32((Int32) element.Margin.Left, (Int32) element.Margin.Top, (Int32) (element.ActualWidth + element.Margin.Left), (Int32) (element.ActualHeight + element.Margin.Top), (Int32) element.CornerRadius.TopLeft, (Int32) element.CornerRadius.TopLeft);
                var blurBehind = new DwmBlurBehind
                {
                    fEnable = true,
                    fTransitionOnMaximized = false,
                    hRgnBlur = _blurRegion,
                    dwFlags = DWM_BB.Enable | DWM_BB.BlurRegion | DWM_BB.TransitionMaximized
                };

                // The blur region handle is kept after this call and freed on the next one.
                NativeMethods.DwmEnableBlurBehindWindow32(windowHandle, ref blurBehind);
            }
            catch (DllNotFoundException)
            {
            }
        }
        
    }
}

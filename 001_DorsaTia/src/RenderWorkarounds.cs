/*
 * Static helpers that change how WPF renders and handles input, either for the whole process or
 * for one window. RestartFpuOnNextDispatcherCycle replaces a non-public static callback inside WPF
 * with DoWorkRestartFPU and stores the old delegate in s_doWorkHack. DoWorkRestartFPU forwards
 * every call to that stored delegate. When the call fails with a XamlParseException for which
 * Is<ArithmeticException>() holds, it resets the floating-point state and runs the call once more.
 * The other methods switch rendering to software, lower bitmap scaling quality, or remove tablet
 * devices through reflection.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using DorsaTia.Core.Exceptions;
using JanZeman.Com.System;

public static class RenderWorkarounds
{
    /// <summary>
    /// Resets the C runtime floating-point package to its default state.
    /// </summary>
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int _fpreset();

    /// <summary>
    /// Holds the callback that WPF had before the patch. DoWorkRestartFPU forwards to it, so it
    /// must be set before the field is swapped.
    /// </summary>
    static DispatcherOperationCallback s_doWorkHack;

    private static object DoWorkRestartFPU(object obj)
    {
        try
        {
            // First attempt. On success it returns at once and leaves the floating-point state as
            // it is.
            s_doWorkHack(obj);
            return null;
        }
        catch (XamlParseException ex) when (ex.Is<ArithmeticException>())
        {
        }

        // Reached only when the arithmetic failure was swallowed. It resets the FPU and runs the
        // same callback with the same argument. A failure here is reported and not rethrown, so
        // the result is null either way.
        try
        {
            _fpreset();
            s_doWorkHack(obj);
        }
        catch (Exception ex)
        {
            BugHandler.Report(ex, "", true, true, true);
        }
        return null;
    }

    /// <returns>
    /// <value>true</value> - if patch has been successfully applied
    /// </returns>
    public static bool RestartFpuOnNextDispatcherCycle()
    {
        try
        {
            _fpreset();
            FieldInfo field = typeof(UIElement).Assembly.GetType("MS.Internal.WindowsBase.ThunkVarEventArgs")?.GetField("DoWorkCallback", BindingFlags.Static | BindingFlags.NonPublic);
            if (field == null)
            {
                return false;
            }
            
            // Read before the swap so that calls can be forwarded to it. If the field holds no
            // such delegate, nothing is written and false is returned.
            var oldDoWorkHack = field.GetValue(null) as DispatcherOperationCallback;
            s_doWorkHack = oldDoWorkHack;

            if (oldDoWorkHack == null)
            {
                return false;
            } 
            // From here on WPF invokes DoWorkRestartFPU in place of the stored callback.
            field.SetValue(null, new DispatcherOperationCallback(DoWorkRestartFPU));
            return true;
        }
        catch (Exception ex)
        {
            BugHandler.ReportToAnalytics(ex, null, true);
        }
        return false;
    }
      
    public static void DisableContentRenderingOptimization(Visual targetVisual)
    {
        // A null visual switches the whole process to software rendering. Otherwise only the
        // window hosting the visual is switched, and nothing changes when it has no HwndSource.
        if (targetVisual == null)
        {
            RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;
        }
        else
        {
            var source = PresentationSource.FromVisual(targetVisual) as System.Windows.Interop.HwndSource;
            var hwndTarget = source?.CompositionTarget;
            if (hwndTarget != null)
            {
                hwndTarget.RenderMode = RenderMode.SoftwareOnly;
            }
        }
    }          
    
    public static void UseLowQualityBitmapScaling(Visual targetVisual)
    {
        RenderOptions.SetBitmapScalingMode(targetVisual, BitmapScalingMode.LowQuality);
    }

    public static void DisableTabletSupport()
    {
        var tdc = Tablet.TabletDevices;
        if (tdc.Count <= 0)
        {
            return;
        }

        // if InputManager.Current.StylusLogic == null - do nothing
        if (typeof(InputManager).InvokeMember("StylusLogic",
                                            BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty,
                                            null, InputManager.Current, null) == null)
        {
            return;
        }
       
        var tdcInternalType = tdc.GetType();
        // Expected count after each removal. Every call that removes index 0 must shrink the
        // collection by exactly one (2 → 1 → 0); if it does not, a Win32Exception stops the loop.
        int attempts = tdc.Count;
        
        while (tdc.Count > 0)
        {
            tdcInternalType.InvokeMember("RemoveTabletDevice",
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod,
                null, tdc, new object[] { 0U });
            
            attempts--;
            if (tdc.Count != attempts)
            {
                throw new Win32Exception("Something went wrong while removing tablet devices");
            }
        }
    }
}

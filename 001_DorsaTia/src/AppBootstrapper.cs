using System.Windows.Media;

/// <summary>
/// Process-wide WPF set-up done before the first window, through RenderWorkarounds.
/// </summary>
public static class AppBootstrapper
{
    public static bool Initialize()
    {
        return RenderWorkarounds.RestartFpuOnNextDispatcherCycle();
    }

    /// <summary>
    /// A null target switches the whole process to software rendering.
    /// </summary>
    public static void Configure(Visual targetVisual)
    {
        RenderWorkarounds.DisableContentRenderingOptimization(targetVisual);
    }
}

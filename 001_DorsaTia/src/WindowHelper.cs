using System.Windows;

public static class WindowHelper
{
    /// <summary>
    /// A maximized borderless window reaches past the screen by the resize border, so its content
    /// gets that border as margin; otherwise the margin is zero.
    /// </summary>
    public static void UpdateMargin(Window window)
    {
        var content = window.Content as FrameworkElement;
        if (content == null)
            return;

        var margin = window.WindowState == WindowState.Maximized ? SystemParameters.WindowResizeBorderThickness : new Thickness(0);
        if (content.Margin != margin)
            content.Margin = margin;
    }
}

using System.Windows;

namespace DorsaTia.UI.Common.CustomControls
{
    /// <summary>
    /// Borderless, fixed-size window that draws its own frame.
    /// </summary>
    public class DorsaTiaWindow : Window
    {
        public DorsaTiaWindow()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
        }
    }
}

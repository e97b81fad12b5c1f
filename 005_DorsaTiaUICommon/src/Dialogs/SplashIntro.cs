using System;
using System.Windows;
using System.Windows.Controls;
using DorsaTia.UI.Common.CustomControls;

namespace DorsaTia.UI.Common.Dialogs
{
    /// <summary>
    /// Intro window shown at start; a click or key closes it, then the given action runs.
    /// </summary>
    public class SplashIntro : DorsaTiaWindow
    {
        public SplashIntro(object settings, Action onClosed = null)
        {
            Width = 420;
            Height = 240;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Content = new TextBlock { Text = "DorsaTia", FontSize = 36, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            MouseLeftButtonUp += (s, e) => Close();
            KeyUp += (s, e) => Close();
            if (onClosed != null)
            {
                Closed += (s, e) => onClosed();
            }
        }
    }
}

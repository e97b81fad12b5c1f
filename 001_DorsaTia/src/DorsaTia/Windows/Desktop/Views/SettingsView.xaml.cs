/*
 * Code-behind for a settings dialog that reacts to pointer input. Moving over the layout root
 * pulls keyboard focus to the window. Releasing the mouse on the help or licensing tab moves focus
 * to the close button. Clicking a disabled social-highlighting control shows a licensing alert,
 * using a service resolved through the MvvmCross locator.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Chance.MvvmCross.Plugins.UserInteraction;
using DorsaTia.UI.Common;
using JanZeman.Com;
using MvvmCross.Platform;
using DorsaTia.UI.Common.CustomControls;
using Xceed.Wpf.Toolkit;
using Pair = System.Collections.Generic.KeyValuePair<string, string>;


namespace DorsaTia.Windows.Desktop.Views
{
    public partial class SettingsView : DialogWindow
    {
        public SettingsView()
        {
            InitializeComponent();


        }


        private void OnLayoutRootMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (!IsFocused)
            {
                Focus();
            }
        }

        private void OnTabControlMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var selectedTab = TabControl.SelectedItem;

            // Only these two tabs send focus to the close button; on other tabs focus stays with
            // whatever control already had it.
            if (selectedTab.Equals(TabItemAboutAndHelp) || selectedTab.Equals(TabLicensing))
            {
                ButtonClose.Focus();
            }
        }

        private void OnEnableSocialHighlightingPreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (EnableSocialHighlighting.IsEnabled)
            {
                return;
            }

            Mvx.Resolve<IUserInteraction>().AlertAsync("You must be licensed to use social sharing features of MISANIX", string.Empty, "OK");
        }
    }
}

/*
 * Code-behind that fakes a placeholder for the message box: on focus the description overlay hides
 * and the box turns fully opaque, and on blur with no user message the overlay returns over a
 * nearly transparent box. The view model is read as the share view model.
 */
using DorsaTia.Core.ViewModels.Social;

namespace DorsaTia.Windows.Desktop.Views.Social
{
    using System.Windows;

    public partial class FacebookShareView
    {
        public FacebookShareView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets view model itself
        /// </summary>
        public new FacebookShareViewModel ViewModel
        {
            // The cast throws if the base holds another view model type.
            get { return (FacebookShareViewModel)base.ViewModel; }
            set
            {
                base.ViewModel = value;
            }
        }

        private void MessageBox_GotFocus(object sender, RoutedEventArgs e)
        {
            MessageDescriptionBox.Visibility = Visibility.Hidden;
            MessageBox.Opacity = 1;
        }

        private void MessageBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Keeps any typed text visible instead of restoring the placeholder.
            if (ViewModel.IsUserMessageProvided)
            {
                return;
            }

            MessageDescriptionBox.Visibility = Visibility.Visible;
            MessageBox.Opacity = 0.01;
        }
    }
}

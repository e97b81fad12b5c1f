/*
 * Dialog view over an EnterLicenseViewModel: each render copies the view model's title to the
 * window and focuses the cancel button, while focus handlers hide each box's template overlay on
 * focus and restore it, dimmed, when the box is left blank.
 */
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using DorsaTia.Core.ViewModels;
using DorsaTia.UI.Common;

namespace DorsaTia.Windows.Desktop.Views
{
	public partial class EnterLicenseView : DialogWindow
	{
		public new EnterLicenseViewModel ViewModel
		{
			// The cast throws if the base view model is another type.
			get { return (EnterLicenseViewModel) base.ViewModel; }
			set { base.ViewModel = value; }
		}

		public EnterLicenseView()
		{
			InitializeComponent();
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			base.OnRender(drawingContext);

			// ViewModel must be set before the first render.
			Title = ViewModel.WindowTitle;
			Shift();

			CancelButton.Focus();
		}

		private void KeyBox_GotFocus(object sender, RoutedEventArgs e)
		{
			KeyTemplateBox.Visibility = Visibility.Hidden;
			KeyBox.Opacity = 1.0d;
		}

		private void KeyBox_LostFocus(object sender, RoutedEventArgs e)
		{
			// Whitespace-only text counts as empty, so the template reappears.
			if (!string.IsNullOrWhiteSpace(KeyBox.Text))
			{
				return;
			}

			KeyTemplateBox.Visibility = Visibility.Visible;
			KeyBox.Opacity = 0.25d;
		}

		private void EmailBox_GotFocus(object sender, RoutedEventArgs e)
		{
			EmailTemplateBox.Visibility = Visibility.Hidden;
			EmailBox.Opacity = 1.0d;
		}

		private void EmailBox_LostFocus(object sender, RoutedEventArgs e)
		{
			if (!string.IsNullOrWhiteSpace(EmailBox.Text))
			{
				return;
			}

			EmailTemplateBox.Visibility = Visibility.Visible;
			EmailBox.Opacity = 0.25d;
		}
	}
}

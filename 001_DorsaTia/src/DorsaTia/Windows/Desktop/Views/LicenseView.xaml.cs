/*
 * Dialog window that moves keyboard focus among its close, enter-key and trial buttons to follow
 * the FocusedAction value of its data. A dependency property is bound to the "FocusedAction" path
 * when the window renders. Each change to it runs a static callback that picks the matching button
 * and focuses it. Focus starts on the close button once the window is initialized.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using DorsaTia.Core.ViewModels;

namespace DorsaTia.Windows.Desktop.Views
{
	public partial class LicenseView : DialogWindow
	{
		/// <summary>
		/// With a default of None, a bound value that is still None raises no callback, so the
		/// initial close-button focus stays in place.
		/// </summary>
		public static readonly DependencyProperty FocusedActionDependencyProperty = DependencyProperty.Register(
			"FocusedAction", typeof(LicenseViewModel.Actions), typeof(LicenseView), new PropertyMetadata(LicenseViewModel.Actions.None, FocusedActionPropertyChangedCallback));

		public LicenseView()
		{
			InitializeComponent();
		}

		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);

			CloseButton.Focus();
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			base.OnRender(drawingContext);

			// The title is read from the view model again on every render pass.
			Title = ViewModel.WindowTitle;

			// Set Bindings
			var focusedActionBinding = new Binding("FocusedAction");
			// The binding has no source, so WPF resolves "FocusedAction" against the window's
			// DataContext.
			SetBinding(FocusedActionDependencyProperty, focusedActionBinding);
		}

		public new LicenseViewModel ViewModel
		{
			get { return (LicenseViewModel)base.ViewModel; }
			set { base.ViewModel = value; }
		}

		private static void FocusedActionPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
		{
			var focusedAction = (LicenseViewModel.Actions)eventArgs.NewValue;
			var licenseView = (LicenseView)dependencyObject;

			// The close button is the fallback: None or any value not matched below focuses it,
			// while Trial, for example, focuses TryButton.
			Control control = licenseView.CloseButton;
			switch (focusedAction)
			{
				case LicenseViewModel.Actions.EnterKey:
					control = licenseView.EnterKeyButton;
					break;

				case LicenseViewModel.Actions.Trial:
					control = licenseView.TryButton;
					break;
			}

			control.Focus();
		}
	}
}

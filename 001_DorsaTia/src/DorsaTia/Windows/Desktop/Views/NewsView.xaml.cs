/*
 * Dialog window for news that makes the close button the default once it is initialized and calls
 * Shift on every render.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DorsaTia.Core.ViewModels;

namespace DorsaTia.Windows.Desktop.Views
{
	public partial class NewsView : DialogWindow
	{
		public NewsView()
		{
			InitializeComponent();
		}

		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);

			SetDefaultButton(ButtonClose);
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			base.OnRender(drawingContext);

			// This runs on each render pass, not only the first one.
			Shift();
		}

		protected override void OnClosed(EventArgs e)
		{
			// However the window is closed, the news it showed count as read.
			ViewModel.MarkAsRead();
			base.OnClosed(e);
		}

		public new NewsViewModel ViewModel
		{
			get { return (NewsViewModel)base.ViewModel; }
			set { base.ViewModel = value; }
		}
	}
}

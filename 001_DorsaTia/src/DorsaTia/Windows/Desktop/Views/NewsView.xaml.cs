using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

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

			// Set only after base initialisation has run.
			SetDefaultButton(ButtonClose);
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			base.OnRender(drawingContext);

			// Shift runs after the base rendering, on every render pass.
			Shift();
		}
	}
}

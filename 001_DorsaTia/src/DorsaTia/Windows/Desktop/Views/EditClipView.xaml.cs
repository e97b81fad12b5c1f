/*
 * Sets the OK button as the dialog's default once initialization is done, and calls Shift after
 * each render pass.
 */
using System;
using System.Windows;

namespace DorsaTia.Windows.Desktop.Views
{
	public partial class EditClipView : DialogWindow
	{
		public EditClipView()
		{ 
			InitializeComponent();
		}

		protected override void OnInitialized (EventArgs e)
		{
			base.OnInitialized (e);
			this.SetDefaultButton (this.OkButton);
		}

		protected override void OnRender (System.Windows.Media.DrawingContext drawingContext)
		{
			base.OnRender (drawingContext);
			// This runs on every render, not only the first.
			this.Shift ();
		}
	}
}

/*
 * Dialog code-behind for an update notice that makes the update button its default once
 * initialized and calls Shift after each render pass of the base window.
 */
using System;
using System.Windows.Media;

namespace DorsaTia.Windows.Desktop.Views
{
    public partial class UpdateAvailableView : DialogWindow
    {
        public UpdateAvailableView()
        {
            InitializeComponent();
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            SetDefaultButton(ButtonUpdate);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            Shift();
        }
    }
}

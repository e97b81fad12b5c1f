/*
 * Dialog window for relaxing limitations. It makes the close button the default once initialized,
 * calls Shift on every render, and tells its view model to close when the window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DorsaTia.Core.ViewModels;

namespace DorsaTia.Windows.Desktop.Views
{
    public partial class RelaxLimitationsView : DialogWindow
    {
        public RelaxLimitationsView()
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
            // The view model is notified before base.OnClosed runs, so it hears of the close ahead
            // of whatever the base class does then.
            ViewModel.Close();
            base.OnClosed(e);
        }

        public new RelaxLimitationsViewModel ViewModel
        {
            get { return (RelaxLimitationsViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }
    }
}

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DorsaTia.UI.Common.Resources;

namespace DorsaTia.UI.Common.CustomControls
{
    /// <summary>
    /// Grip whose template (ResizeGripStyles) runs the resize commands; while a vertical resize
    /// runs, each mouse move raises VerticalSizeGrows or VerticalSizeShrinks.
    /// </summary>
    public class CustomResizeGrip : Control
    {
        public static readonly RoutedCommand StartResizeCommand = new RoutedCommand();
        public static readonly RoutedCommand EndResizeCommand = new RoutedCommand();
        public static readonly RoutedCommand UpdateSizeCommand = new RoutedCommand();
        public static readonly RoutedCommand StartVerticalResizeCommand = new RoutedCommand();
        public static readonly RoutedCommand EndVerticalResizeCommand = new RoutedCommand();
        public static readonly RoutedCommand UpdateVerticalSizeCommand = new RoutedCommand();

        public static readonly RoutedEvent VerticalSizeGrowsEvent = EventManager.RegisterRoutedEvent(
            "VerticalSizeGrows", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CustomResizeGrip));
        public static readonly RoutedEvent VerticalSizeShrinksEvent = EventManager.RegisterRoutedEvent(
            "VerticalSizeShrinks", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CustomResizeGrip));

        public CustomResizeGrip()
        {
            // Each grip loads its own ResizeGripStyles to take the vertical style from it.
            var styles = new ResizeGripStyles();
            styles.InitializeComponent();
            Style = (Style)styles["VerticalResizeGripStyle"];
            // Starting records the press point, so the first update compares against it.
            CommandBindings.Add(new CommandBinding(StartVerticalResizeCommand, (s, e) => MousePosition = GetMouseScreenPosition()));
            CommandBindings.Add(new CommandBinding(UpdateVerticalSizeCommand, OnUpdateVerticalSize));
        }

        public event RoutedEventHandler VerticalSizeGrows
        {
            add { AddHandler(VerticalSizeGrowsEvent, value); }
            remove { RemoveHandler(VerticalSizeGrowsEvent, value); }
        }

        public event RoutedEventHandler VerticalSizeShrinks
        {
            add { AddHandler(VerticalSizeShrinksEvent, value); }
            remove { RemoveHandler(VerticalSizeShrinksEvent, value); }
        }

        /// <summary>
        /// Mouse position on the screen at the last resize command.
        /// </summary>
        public static Point MousePosition { get; private set; }

        private Point GetMouseScreenPosition()
        {
            // Screen coordinates stay steady while the grip itself moves as the window resizes.
            return PointToScreen(Mouse.GetPosition(this));
        }

        private void OnUpdateVerticalSize(object sender, ExecutedRoutedEventArgs e)
        {
            // The previous Y must be kept before MousePosition is overwritten.
            double lastY = MousePosition.Y;
            MousePosition = GetMouseScreenPosition();
            // Moves with no vertical change raise nothing.
            if (MousePosition.Y != lastY)
            {
                // Screen Y grows downward: moving from 400 to 410 raises VerticalSizeGrows.
                RaiseEvent(new RoutedEventArgs(MousePosition.Y > lastY ? VerticalSizeGrowsEvent : VerticalSizeShrinksEvent, this));
            }
        }
    }
}

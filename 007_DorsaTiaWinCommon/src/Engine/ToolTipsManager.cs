/*
 * Sets tooltip defaults for every FrameworkElement: tooltips show on disabled elements, appear
 * after 1500 ms, stay open practically indefinitely, and are enabled or disabled by the argument.
 */
using System.Windows;
using System.Windows.Controls;

namespace DorsaTia.Win.Common.Engine
{
    public class ToolTipsManager
    {
        /// <summary>
        /// OverrideMetadata can run only once per property and type, so a second call throws, and
        /// the setting is fixed for the rest of the process.
        /// </summary>
        public static void SetToolTipBehavior(bool showToolTips)
        {
            ToolTipService.ShowOnDisabledProperty.OverrideMetadata(typeof(FrameworkElement),
                new FrameworkPropertyMetadata(true));
            ToolTipService.InitialShowDelayProperty.OverrideMetadata(typeof(FrameworkElement),
                new FrameworkPropertyMetadata(1500));
            ToolTipService.ShowDurationProperty.OverrideMetadata(typeof(FrameworkElement),
                new FrameworkPropertyMetadata(int.MaxValue));
            ToolTipService.IsEnabledProperty.OverrideMetadata(typeof(FrameworkElement),
                new FrameworkPropertyMetadata(showToolTips));
        }
    }
}

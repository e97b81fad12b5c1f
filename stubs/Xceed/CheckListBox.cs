// Stand-in for the Extended WPF Toolkit (not served here): a list whose items carry check boxes; checked items are the selected ones.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Xceed.Wpf.Toolkit
{
    public class CheckListBox : ListBox
    {
        public CheckListBox()
        {
            this.SelectionMode = SelectionMode.Multiple;
            var checkBox = new FrameworkElementFactory(typeof(CheckBox));
            checkBox.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsSelected")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(ListBoxItem), 1),
                Mode = BindingMode.TwoWay
            });
            checkBox.SetBinding(ContentControl.ContentProperty, new Binding());
            this.ItemTemplate = new DataTemplate { VisualTree = checkBox };
        }
    }
}

// Stand-in for the Extended WPF Toolkit (not served here): maps its XAML namespace to the controls below.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

// Stand-in for assembly attributes of the vendor's Navigation assembly that 002's files do not carry: the XAML
// namespace the product's views (077) use for the navigation controls.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.quaneniasoftware.com/winfx/xaml/navigation", "QuaneniaSoftware.Windows.Controls.Navigation")]

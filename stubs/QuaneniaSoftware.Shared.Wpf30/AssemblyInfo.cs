// Stand-in for the vendor's shared base assembly: assembly attributes, with the XAML namespace the product's views use.
using System.Windows.Markup;

[assembly: System.Reflection.AssemblyTitle("QuaneniaSoftware.Shared.Wpf30 (stand-in)")]
[assembly: System.Reflection.AssemblyVersion("9.2.515.0")]
[assembly: XmlnsDefinition("http://schemas.quaneniasoftware.com/winfx/xaml/shared", "QuaneniaSoftware.Windows.Controls")]
[assembly: XmlnsDefinition("http://schemas.quaneniasoftware.com/winfx/xaml/shared", "QuaneniaSoftware.Windows.Controls.ColorSelection")]

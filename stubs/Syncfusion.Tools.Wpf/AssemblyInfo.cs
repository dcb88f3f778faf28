// Stand-in for the Syncfusion WPF tools: the XAML namespace its controls are named by.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Windows.Tools.Controls")]

// Stand-in for assembly attributes of the vendor's Editors assembly that 001's files do not carry: the XAML namespace
// the product's views (043) use for the editors, and the test assembly that tests 001's internal mask engine.
using System.Runtime.CompilerServices;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.quaneniasoftware.com/winfx/xaml/editors", "QuaneniaSoftware.Windows.Controls.Editors")]
[assembly: InternalsVisibleTo("QuaneniaSoftware.Editors.Wpf30.Tests")]

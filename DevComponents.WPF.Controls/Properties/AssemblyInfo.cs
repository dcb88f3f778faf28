using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("DevComponents.WPF.Controls.Tests")]

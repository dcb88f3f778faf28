using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Daltemex.LicensingCallHome.Tests")]

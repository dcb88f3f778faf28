using System.Runtime.CompilerServices;

// The tests reach the Studio's internal classes that run below the window (licence filter, upgrade package,
// inactivity detector, news parser).
[assembly: InternalsVisibleTo("Studio.Tests")]

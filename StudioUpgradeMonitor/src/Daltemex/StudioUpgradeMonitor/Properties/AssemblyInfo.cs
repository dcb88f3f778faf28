using System.Runtime.CompilerServices;

// The monitor's classes are internal; its tests reach them below the window.
[assembly: InternalsVisibleTo("StudioUpgradeMonitor.Tests")]

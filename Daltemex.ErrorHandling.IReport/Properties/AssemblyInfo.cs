// Added for the build: lets the test project reach the internal classes the jobs run through.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Daltemex.ErrorHandling.IReport.Tests")]

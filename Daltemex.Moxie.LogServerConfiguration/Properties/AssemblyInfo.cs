using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Daltemex.Moxie.LogServerConfiguration.Tests")]

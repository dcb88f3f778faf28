using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Daltemex.Moxie.DSConfiguration.Tests")]

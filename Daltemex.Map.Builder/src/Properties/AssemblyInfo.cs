using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Daltemex.Map.Builder.Tests")]

using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Daltemex.Login.Tests")]

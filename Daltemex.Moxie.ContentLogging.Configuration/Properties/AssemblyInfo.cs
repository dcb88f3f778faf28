using System.Runtime.CompilerServices;

// The configuration wizard (060) shares this namespace and takes the standard cache folder from Common.
[assembly: InternalsVisibleTo("Daltemex.Moxie.LogServerConfiguration")]

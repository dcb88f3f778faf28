/*
 * Transport error codes where None is the zero default, UnknownError is the catch-all, and the
 * rest name specific file and IO failures.
 */
namespace Daltemex.Common
{
    public enum TransportError
    {
        None,
        FileNotFound, 
        TimedOut, 
        FileLocked, 
        Copy, 
        Crc,
        CouldNotWriteToFile, 
        DirectoryNotFound, 
        EndOfStream, 
        FileLoad, 
        PathToLong, 
        IOError,
        UnknownError
    };
}

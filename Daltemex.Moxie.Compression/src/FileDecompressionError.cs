namespace Daltemex.Moxie.Compression
{
    /// <summary>
    /// Why an <see cref="IFileCompressorService.TryDecompress"/> call failed; None on success.
    /// </summary>
    public enum FileDecompressionError
    {
        /// <summary>
        /// None is the zero value, so a default-initialized error reads as success; the raw service
        /// assigns it only on the success path.
        /// </summary>
        None = 0,
        /// <summary>
        /// The raw service reports every failure that is not an IOException as Undefined.
        /// </summary>
        Undefined,
        Unknown,
        Exception,
        IOException,
        IOExceptionSharingViolation,
        InputFileCorrupt,
        FileFormatIsNeitherTarOrGZip,
        FileCompressionCancelationRequested,
        PasswordSpecifiedButNotSupported,
        SourceFileNameIsNull,
        SourceFileNameIsInvalid,
        SourceFileNameDoesNotExist,
        TargetFolderIsNull,
        TargetFolderIsInvalid,
        TargetFolderDoesNotExist,
    }
}

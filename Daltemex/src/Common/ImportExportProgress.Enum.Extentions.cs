/*
 * Extension methods that turn the operation error and warning values of ImportExportProgress into
 * their member names as text.
 */
namespace Daltemex.Common
{
    public static class ImportExportEnumExtentions
    {
        #region --  Public methods  --

        /// <summary>
        /// The "G" format gives the member name, or the number as text for a value with no named
        /// member.
        /// </summary>
        public static string GetName( this ImportExportProgress.OperationError opError )
        {
            return opError.ToString( "G" );
        }

        public static string GetName( this ImportExportProgress.OperationWarning opWarning )
        {
            return opWarning.ToString( "G" );
        }
        #endregion ----
    }
}

namespace Daltemex.Common
{
    public static class ImportExportEnumExtentions
    {
        #region --  Public methods  --

        /// <summary>
        /// Returns the enum member name, not localized text; a value with no named member comes
        /// back as its number, and Flags combinations as a comma list.
        /// </summary>
        public static string GetName( this ImportExportProgress.OperationError opError )
        {
            string name = opError.ToString( "G" );
            return name;
        }

        public static string GetName( this ImportExportProgress.OperationWarning opWarning )
        {
            string name = opWarning.ToString( "G" );
            return name;
        }
        #endregion ----
    }
}

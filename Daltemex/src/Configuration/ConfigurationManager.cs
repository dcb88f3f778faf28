namespace Daltemex.Configuration
{
    /// <summary>
    /// Gives lazy, process-wide access to the application settings.
    /// </summary>
    public static class ConfigurationManager
    {
        #region private properties

        static IApplicationSettings _ApplicationConfig;

        #endregion

        #region public properties

        /// <value>Property <c>ApplicationConfig</c> gets a value.
        /// <para><c>get provides the Application Configuration 
        /// object</c>.</para>
        /// </value>
        public static IApplicationSettings ApplicationConfig
        {
            get
            {
                // There is no locking, so concurrent first calls may each create an instance, and
                // only the last one assigned is kept.
                if (_ApplicationConfig == null)
                {
                    _ApplicationConfig = new AppConfigSettings();
                }

                //return the property that contains an object that implements
                //the IApplicationSettings

                return _ApplicationConfig;
            }
        }
        #endregion
    }
}

namespace Daltemex.Controls.RelationshipLookup {
    /// <summary>
    /// Uses to store and retrieve user settings.
    /// </summary>
    public interface IBachelorModeService {
        /// <summary>
        /// Gets a user specific value for the specified setting.
        /// </summary>
        /// <param name="item">setting name.</param>
        /// <param name="defaultValue">Value to use if the setting is not found.</param>
        /// <returns>User specific value.</returns>
        int GetValue(string item,
                     int defaultValue);
        
        /// <summary>
        /// Sets a user specific value for the specified user setting.
        /// </summary>
        /// <param name="item">setting name.</param>
        /// <param name="value">Value to store for this setting.</param>
        void SetValue(string item, 
                      int value);
    }
}

namespace Daltemex.Services.Diagnostics {
    /// <summary>
    /// AddCategories has an empty body, so calling it registers nothing.
    /// </summary>
    public static class TraceCategories {

        /// <summary>
        /// Adds the categories.
        /// </summary>
        public static void AddCategories() {
        }
    }
}

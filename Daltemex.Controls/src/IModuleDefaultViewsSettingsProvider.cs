using System;
using System.Collections.Generic;

namespace Daltemex.Controls
{
    /// <summary>
    /// Interface for working with default views layout (which is provide on application load).
    /// </summary>
    public interface IModuleDefaultViewsSettingsProvider
    {
        /// <summary>
        /// Has an overload that takes a list and one that takes a single string, while reading
        /// always returns a single string.
        /// </summary>
        void SaveDefaultViewsSettings(IEnumerable<String> settingsToSave);

        void SaveDefaultViewsSettings(String settingsToSave);

        String GetDefaultViewsSettings();
    }
}

using System.ComponentModel;
using Infralution.Localization.Wpf;

/// <summary>
/// Enumeration values for types of manual run mode values.
/// </summary>
[TypeConverter(typeof(LocalizedEnumConverter))]
public enum ScriptManualModeType
{
    /// <summary>
    /// Represents none.
    /// </summary>
    None = 0,

    /// <summary>
    /// Represents a manual item type.
    /// </summary>
    Manual = 1,

    /// <summary>
    /// Represents a player manager item type.
    /// </summary>
    PlayerManager = 2,

    /// <summary>
    /// Represents a script action item type.
    /// </summary>
    ScriptAction = 3,

    /// <summary>
    /// The names the client task engine (031) uses for the same modes: a script action run is
    /// Hard, a manual run Soft, a player manager run Player; Undefined is a run whose mode the
    /// request did not say.
    /// </summary>
    Hard = ScriptAction,
    Soft = Manual,
    Player = PlayerManager,
    Undefined = 4
}

using System.ComponentModel;

namespace Daltemex.Script.Manager.Module
{
    /// <summary>
    /// Column names
    /// </summary>    
    [TypeConverter (typeof(LocalizedScriptEngineViewCommonEnumConverter))]
    public enum ScriptEngineColumnsEnum 
    { 
        /// <summary>
        /// Connected status
        /// </summary>
        Connected, 

        /// <summary>
        /// Name column
        /// </summary>
        Name, 

        /// <summary>
        /// Forest column
        /// </summary>
        Forest,

        /// <summary>
        /// Domain column
        /// </summary>            
        Domain, 

        /// <summary>
        /// Computer column
        /// </summary>
        Computer, 

        /// <summary>
        /// Script Engine version column
        /// </summary>
        Version, 

        /// <summary>
        /// Current status column
        /// </summary>
        CurrentStatus, 

        /// <summary>
        /// Install location column
        /// </summary>
        Location, 

        /// <summary>
        /// Is script task execution enabled
        /// </summary>
        ScriptTaskExecutionEnabled
    };
}

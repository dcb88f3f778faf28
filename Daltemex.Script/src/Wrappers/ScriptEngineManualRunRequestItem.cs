using System.Security.Permissions;
using Daltemex.Data;
using Daltemex.Script.Helpers;

namespace Daltemex.Script.Wrappers
{ 
    /// <summary>
    /// Helper ItemWrapper class to return a ScriptEngineManualRunRequestItem object.
    /// </summary>
    public class ScriptEngineManualRunRequestItem: ItemWrapper
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptEngineManualRunRequestItem"/> class.
        /// </summary>
        /// <param name="item">The item.</param>
        public ScriptEngineManualRunRequestItem(BackboneDataItem item)
            : base(item)
        {
        }
    }
}

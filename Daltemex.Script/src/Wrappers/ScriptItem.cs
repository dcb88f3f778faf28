using System.Security.Permissions;
using Daltemex.Data;
using Daltemex.Script.Helpers;

namespace Daltemex.Script.Wrappers
{
    /// <summary>
    /// Helper ItemWrapper class to return a ScriptItem object.
    /// </summary>
    public class ScriptItem : ItemWrapper
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptItem"/> class.
        /// </summary>
        /// <param name="item">The item.</param>
        public ScriptItem(BackboneDataItem item)
            : base(item)
        {
        }
    }
}

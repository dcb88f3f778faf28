/*
 * Base for property items that carry a group name. The constructor sets the name once, and the
 * group description reads it to place the item in a group.
 */
using Daltemex.Controls;

namespace Daltemex.Script.PropertyWindowHelper
{
    public abstract class GroupablePropertyItem: EditPropertyItem
    {
        #region private fields

        /// <summary>
        /// Starts empty and is replaced by whatever the constructor receives, null included.
        /// </summary>
        string _Group = string.Empty;

        #endregion

        #region public properties

        public string Group { get { return _Group; } private set { _Group = value; } }

        #endregion

        #region constructors

        public GroupablePropertyItem(string group)
        {
            Group = group;
        }

        #endregion
    }
}

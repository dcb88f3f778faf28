namespace Daltemex.Controls
{
    public partial class FilterField
    {
        /// <summary>
        /// A field that is not kept as XML; without newDefault it is a default field (010's player-ID view lists its fields
        /// so, naming the fields that are not defaults).
        /// </summary>
        public FilterField(string fieldName, string localizedString, string newFullName, string filterFieldType, string newTable, string newFormat, string group, bool newDefault = true)
            : this(fieldName, localizedString, newFullName, filterFieldType, newTable, newFormat, group, newDefault, false)
        {
        }
    }
}

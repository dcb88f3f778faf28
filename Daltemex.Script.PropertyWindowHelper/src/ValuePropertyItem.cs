using System.Windows;

namespace Daltemex.Script.PropertyWindowHelper
{
    /// <summary>
    /// Entry holding a plain value rather than a property; its editor starts from InitialValue and
    /// edits go nowhere.
    /// </summary>
    public abstract class ValuePropertyItem : GroupablePropertyItem
    {
        #region constructors

        public ValuePropertyItem(string name, object initialValue, string groupName)
            : base(groupName)
        {
            this.Name = name;
            this.InitialValue = initialValue;

            // Must follow setting InitialValue, since Initialize reads the source value back
            // through GetSourceValue.
            this.Editor = this.EditorTemplate;
            Initialize();
        }

        #endregion

        #region public properties

        public object InitialValue { get; private set; }

        /// <summary>
        /// The editor that will be used to edit this value.
        /// </summary>
        public abstract DataTemplate EditorTemplate { get; }

        #endregion

        #region methods

        protected override void CommitSourceValue(object value)
        {
            //A value item can't really be committed, since it has no
            //touch point to the property set.
        }

        /// <summary>
        /// Always returns the value given at construction, so reloading discards any edit.
        /// </summary>
        protected override object GetSourceValue()
        {
            this.IsModified = true;
            this.Transactional = true;
            this.UpdateOnCommit = true;
            this.Value = null;
            return InitialValue;
        }

        #endregion
    }
}

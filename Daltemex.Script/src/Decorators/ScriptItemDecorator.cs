using Daltemex.Data;

namespace Daltemex.Script.Decorators
{
    /// <summary>
    /// This enitity decorator decorates a BackboneDataItem with a ScriptItem object and attaches itself 
    /// to changes in the data value.
    /// </summary>
    public class ScriptItemDecorator : BackboneDataItemDecoratorBase<ScriptItem>
    {
        /// <summary>
        /// The base class builds and refreshes the ScriptItem through the overrides below.
        /// </summary>
        public ScriptItemDecorator(BackboneDataItem backboneDataItem) : base(backboneDataItem)
        {
        }

        /// <summary>
        /// Implementation of base method
        /// </summary>
        protected override ScriptItem GetItem(BackboneDataItem backboneDataItem)
        {
            return ScriptItemProcessor.GetScriptItem(backboneDataItem.Value.ToString());
        }

        /// <summary>
        /// Implementation of base method
        /// </summary>
        protected override void UpdateItem(ScriptItem item, BackboneDataItem backboneDataItem)
        {
            // The stored value is read as text and refreshes the existing ScriptItem in place
            // rather than replacing it.
            string contents = backboneDataItem.Value.ToString();
            ScriptItemProcessor.RefreshScriptItem(contents, item);
        }
    }
}

/*
 * Builds a ScriptItemDecorator for each backbone data item the base collection adds, and lets
 * callers look one up by the item's full path.
 */
using System.Linq;
using Daltemex.Data;

namespace Daltemex.Script.Decorators
{
    public class ScriptItemDecoratorCollection : BackboneDataItemDecoratorCollectionBase<ScriptItemDecorator, ScriptItem>
    {
        protected override ScriptItemDecorator GetNewItem(BackboneDataItem backboneDataItem)
        {
            return new ScriptItemDecorator(backboneDataItem);
        }

        /// <summary>
        /// Linear scan using exact, case-sensitive string equality; a locator that differs only in
        /// case returns false.
        /// </summary>
        public bool Contains(string scriptItemLocator)
        {
            return this.Any(item => item.BackboneDataItem.Pointer.FullPath == scriptItemLocator);
        }
    }
}

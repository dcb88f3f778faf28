/*
 * Turns a BackboneDataItem's Value into a ManualRunRequest for the base decorator. GetItem builds
 * the request once at construction. UpdateItem runs when the item's value changes and passes the
 * new text to ManualRunRequestProcessor to refresh that same request object. Keeping one instance
 * lets the collection's reference lookups by Item keep matching.
 */
using Daltemex.Data;
using Daltemex.Script.RunRequests;

namespace Daltemex.Script.Decorators
{
    /// <summary>
    /// A decorator for a Manual Run Request BackboneDataItem with WPF databinding.
    /// </summary>
    public class ManualRunRequestDecorator : BackboneDataItemDecoratorBase<ManualRunRequest>
    {
        #region Constructors

        public ManualRunRequestDecorator(BackboneDataItem backboneDataItem) : base(backboneDataItem)
        {
        }

        #endregion

        #region Abstract Method Implementations

        protected override ManualRunRequest GetItem(BackboneDataItem backboneDataItem)
        {
            return ManualRunRequestProcessor.GetManualRunRequest(backboneDataItem.Value.ToString());
        }

        protected override void UpdateItem(ManualRunRequest item, BackboneDataItem backboneDataItem)
        {
            var data = backboneDataItem.Value.ToString();
            ManualRunRequestProcessor.RefreshManualRunRequest(data, item);
        }

        #endregion
    }
}

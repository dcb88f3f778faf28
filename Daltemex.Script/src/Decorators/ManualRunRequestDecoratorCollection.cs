/*
 * Collects ManualRunRequestDecorators, building each one through GetNewItem, and adds
 * DetailsString, a text summary of all the requests. The summary is rebuilt on every read. For
 * that reason the constructor's CollectionChanged handler raises a DetailsString property change
 * after each add, remove or reset, so bound views read it again.
 */
using Daltemex.Data;
using Daltemex.Script.RunRequests;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace Daltemex.Script.Decorators
{
    /// <summary>
    /// A observable collection of ManualRunRequestDecorator.  Supports the ability to link the collection to a BackboneDataFolder as
    /// described in more detail in the BackboneDataItemDecoratorCollectionBase class.  A decorator will exist for every BackboneDataItem
    /// in the BackboneDataFolder.
    /// </summary>
    public class ManualRunRequestDecoratorCollection : BackboneDataItemDecoratorCollectionBase<ManualRunRequestDecorator, ManualRunRequest>
    {

        #region DetailsString

        public string DetailsString
        {
            get
            {
                StringBuilder details = new StringBuilder();
                // Writes one line per request in list order: the request time, formatted with
                // abbreviated month, day, year and 12-hour time with AM/PM designator, then the
                // event name. Lines are joined by newlines with none after the last, so an empty
                // collection yields an empty string.
                for (var i = 0; i < this.Count; i++)
                {
                    string line = this[i].Item.RequestDateTime.Value.ToString("MMM d, yyyy hh:mmtt") + " - " + this[i].Item.EventName;
                    if (i < this.Count - 1)
                    {
                        details.AppendLine(line);
                    }
                    else
                    {
                        details.Append(line);
                    }
                }
                return details.ToString();
            }
        }

        #endregion

        #region Constructors

        public ManualRunRequestDecoratorCollection() : base()
        {
            this.CollectionChanged += ManualRunRequestDecoratorCollection_CollectionChanged;
        }

        #endregion Constructors

        #region Event Handling

        private void ManualRunRequestDecoratorCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(new PropertyChangedEventArgs("DetailsString"));
        }

        #endregion

        #region Abstract Methods

        protected override ManualRunRequestDecorator GetNewItem(BackboneDataItem backboneDataItem)
        {
            return new ManualRunRequestDecorator(backboneDataItem);
        }

        #endregion
    }
}

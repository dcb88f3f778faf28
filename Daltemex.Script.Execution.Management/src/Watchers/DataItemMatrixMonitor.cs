/*
 * Uses the same grid-as-one-item scheme as DataItemMatrix, but serves as a script value monitor:
 * it rejects a null name or pointer, tolerates empty slots and entries that are not IDataItem, and
 * can be stopped. Cell changes are re-raised on ValueChanged with the changed cell as sender.
 * After StopValueMonitor the matrix neither forwards cell changes nor hooks items added later,
 * because its own CollectionChanged handler is removed as well.
 */
using Daltemex.BackboneShared;
using Daltemex.Data;
using IDataItem = Daltemex.Data.IDataItem;
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Text;

namespace Daltemex.Script.Execution.Management.Watchers
{
	public class DataItemMatrixMonitor : Matrix<IDataItem>, IDataItemScriptValueMonitor
	{
		private readonly string _name;
		private readonly IDataPointer _pointer;

		public DataItemMatrixMonitor(string name, IDataPointer pointer)
		{
			if (name == null)
			{
				throw new ArgumentNullException(nameof(name));
			}
			if (pointer == null)
			{
				throw new ArgumentNullException(nameof(pointer));
			}

			_name = name;
			_pointer = pointer;

			CollectionChanged += DataItemMatrix_CollectionChanged;
		}

		/// <summary>
		/// Walks every slot of the current size, skips empty ones and detaches the forwarding
		/// handler; a second call does nothing more, as removing an unattached handler has no
		/// effect.
		/// </summary>
		public void StopValueMonitor()
		{
			for (int x = 0; x < LengthX; ++x)
			{
				for (int y = 0; y < LengthY; ++y)
				{
					IDataItem currentItem = this[x, y];
					if (currentItem != null)
					{
						currentItem.ValueChanged -= dataItem_ValueChanged;
					}
				}
			}
			CollectionChanged -= DataItemMatrix_CollectionChanged;
		}

		private void DataItemMatrix_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
			case NotifyCollectionChangedAction.Add:
				// A null item list is ignored rather than enumerated.
				if (e.NewItems == null)
				{
					return;
				}
				foreach (object item in e.NewItems)
				{
					var dataItem = item as IDataItem;
					if (dataItem != null)
					{
						dataItem.ValueChanged += dataItem_ValueChanged;
					}
				}
				goto case NotifyCollectionChangedAction.Replace;

			case NotifyCollectionChangedAction.Remove:
				if (e.OldItems == null)
				{
					return;
				}
				foreach (object item in e.OldItems)
				{
					var dataItem = item as IDataItem;
					if (dataItem != null)
					{
						dataItem.ValueChanged -= dataItem_ValueChanged;
					}
				}
				goto case NotifyCollectionChangedAction.Replace;

			case NotifyCollectionChangedAction.Replace:
			case NotifyCollectionChangedAction.Move:
			case NotifyCollectionChangedAction.Reset:
				return;
			}
		}

		private void dataItem_ValueChanged(object sender, EventArgs e)
		{
			OnValueChanged(sender);
		}

		public string Name { get { return _name; } }
		public IDataPointer Pointer { get { return _pointer; } }
		/// <summary>
		/// Like DataItemMatrix.Value, but empty slots are skipped entirely and indexes use the
		/// invariant culture, so the text does not vary with the thread culture; a null value still
		/// gets no line break.
		/// </summary>
		public object Value
		{
			get
			{
				var valueString = new StringBuilder();
				for (int x = 0; x < LengthX; ++x)
				{
					for (int y = 0; y < LengthY; ++y)
					{
						IDataItem item = this[x, y];
						if (item != null)
						{
							object currentValue = item.Value;
							if (currentValue != null)
							{
								valueString.AppendLine(x.ToString(CultureInfo.InvariantCulture) + "," + y.ToString(CultureInfo.InvariantCulture) + ": " + currentValue);
							}
							else
							{
								valueString.Append(x.ToString(CultureInfo.InvariantCulture) + "," + y.ToString(CultureInfo.InvariantCulture) + ": (null)");
							}
						}
					}
				}
				return valueString.ToString();
			}
		}

		public event EventHandler ValueChanged;

		private void OnValueChanged(object sender)
		{
			if (ValueChanged != null)
			{
				ValueChanged(sender, EventArgs.Empty);
			}
		}
	}
}

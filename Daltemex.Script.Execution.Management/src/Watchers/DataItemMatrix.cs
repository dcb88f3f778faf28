/*
 * Presents a grid of data items as a single data item, as built for cell ranges by the extension
 * methods. Each item stored through Matrix.Add gets this matrix's handler on its ValueChanged, so
 * a change in any cell re-raises the matrix's ValueChanged with the changed cell, not the matrix,
 * as sender.
 */
using Daltemex.BackboneShared;
using Daltemex.Data;
using IDataItem = Daltemex.Data.IDataItem;
using System;
using System.Collections.Specialized;
using System.Text;

namespace Daltemex.Script.Execution.Management.Watchers
{
	public class DataItemMatrix : Matrix<IDataItem>, IDataItem
	{
		private string _Name;
		private IDataPointer _Pointer;

		public DataItemMatrix(string name, IDataPointer pointer)
		{
			Name = name;
			Pointer = pointer;

			CollectionChanged += DataItemMatrix_CollectionChanged;
		}

		private void DataItemMatrix_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
			case NotifyCollectionChangedAction.Add:
				foreach (IDataItem item in e.NewItems)
				{
					item.ValueChanged += dataItem_ValueChanged;
				}
				// Both the Add and Remove branches jump to the Replace case only to return; no
				// other action needs work.
				goto case NotifyCollectionChangedAction.Replace;

			case NotifyCollectionChangedAction.Remove:
				foreach (IDataItem item in e.OldItems)
				{
					item.ValueChanged -= dataItem_ValueChanged;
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

		public string Name
		{
			get { return _Name; }
			private set { _Name = value; }
		}

		public IDataPointer Pointer
		{
			get { return _Pointer; }
			private set { _Pointer = value; }
		}

		/// <summary>
		/// Renders each slot as 'x,y: value', column by column; a non-null value ends with a line
		/// break but a null value does not, so the next entry joins its line, e.g. '0,0: (null)0,1:
		/// 5'.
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
						object currentValue = this[x, y].Value;
						if (currentValue != null)
						{
							valueString.AppendLine(x + "," + y + ": " + currentValue);
						}
						else
						{
							valueString.Append(x + "," + y + ": (null)");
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
				ValueChanged(sender, new EventArgs());
			}
		}
	}
}

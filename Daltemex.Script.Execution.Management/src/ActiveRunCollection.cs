/*
 * Holds the runs currently in progress as an observable list; Contains reports whether any of them
 * belongs to the given script task, compared with ==.
 */
using System.Collections.ObjectModel;
using System.Linq;

using Daltemex.Script.Decorators;

namespace Daltemex.Script.Execution.Management
{
	public class ActiveRunCollection :
		ObservableCollection<ActiveRun>
	{
		protected override void InsertItem(int index, ActiveRun item)
		{
			base.InsertItem(index, item);
		}

		public bool Contains(ScriptTaskDecorator task)
		{
			return this.Any(item => item.ScriptEvent == task);
		}
	}
}

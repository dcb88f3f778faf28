/*
 * Lists queued runs; Contains reports whether any queued run belongs to the given script task,
 * compared with ==.
 */
using System.Collections.Generic;
using System.Linq;

using Daltemex.Script.Decorators;

namespace Daltemex.Script.Execution.Management
{
	public class PendingRunCollection :
		List<PendingRun>
	{
		public bool Contains(ScriptTaskDecorator task)
		{
			return this.Any(item => item.ScriptEvent == task);
		}
	}
}

/*
 * Turns manual run requests into simulation run requests. Each new request is matched to a script
 * task by the exact path of its backbone pointer, and RequestRun is raised with the request itself
 * as the token. A request whose task cannot be found goes onto a locked reprocess list, which the
 * timer retries. When a run ends with one of this manager's requests as its token, the backbone
 * item for that request is deleted on the connection's dispatcher.
 */
using System;
using System.Collections;
using System.Linq;
using System.Timers;
using System.Collections.Specialized;
using System.Windows.Threading;

using Daltemex.Data;
using Daltemex.Script.Decorators;
using Daltemex.Script.RunRequests;

namespace Daltemex.Script.Execution.Management.RunRequests
{
	public partial class ManualRunRequestManager
	{
		private void ProcessAll()
		{
			if (_ManualRunRequests != null)
			{
				// This method deletes manual run requests so we have to be careful with enumerating the list 
				for (int index = _ManualRunRequests.Count - 1; index >= 0; index--)
				{
					// Going from the last index down means a removal at the current index only
					// shifts items that have already been visited.
					Process(_ManualRunRequests[index]);
				}
			}
		}

		private void Process(IList manualRunRequests)
		{
			for (int index = manualRunRequests.Count - 1; index >= 0; index--)
			{
				// Items that are not ManualRunRequestDecorator become null through the as cast and
				// are skipped.
				var mrr = manualRunRequests[index] as ManualRunRequestDecorator;
				if (mrr != null)
					Process(mrr);
			}
		}

		private void ReprocessAll()
		{
			ManualRunRequestDecorator[] toReprocess = null;
			lock (_ReprocessList)
			{
				// The list is copied and cleared under the lock, and then processed outside it.
				// Requests that still find no task are re-added by Process and wait for the next
				// tick, so they are not retried again in this pass.
				toReprocess = _ReprocessList.ToArray();
				_ReprocessList.Clear();
			}

			if (toReprocess != null)
			{
				foreach (var mrr in toReprocess)
				{
					Process(mrr);
				}
			}
		}

		private void Process(ManualRunRequestDecorator mrr)
		{
			// If disabled, do not process additional requests, cancel this one out
			if (!IsEnabled)
				return;

			// The path comparison uses string ==, which is ordinal and case-sensitive; if several
			// tasks share the path, the first in collection order wins.
			var scriptTask = (from scriptTaskX in this.ScriptTasks where scriptTaskX.BackboneDataItem.Pointer.FullPath == mrr.Item.EventName select scriptTaskX).FirstOrDefault();
			if (scriptTask == null)
			{
				// Script task item not available. 
				lock (_ReprocessList) _ReprocessList.Add(mrr);
			}
			else
			{
				// Whitespace, empty or null locators fall back to the overload without a changed
				// item. Passing mrr as the token lets OnNotifyScriptTaskRunEnded recognise the
				// request when the run finishes.
				if (!string.IsNullOrWhiteSpace(mrr.Item.ChangedItemLocator))
					RequestRun(scriptTask, ScriptRunMode.Simulation, mrr.Item.ChangedItemLocator, mrr);
				else
					RequestRun(scriptTask, ScriptRunMode.Simulation, mrr);
			}
		}

		protected override void OnNotifyScriptTaskRunEnded(ScriptTaskDecorator scriptTask, DateTime? runStartDateTime, DateTime? runEndDateTime, object token)
		{
			base.OnNotifyScriptTaskRunEnded(scriptTask, runStartDateTime, runEndDateTime, token);

			var mrr = token as ManualRunRequestDecorator;
			if (mrr != null)
			{
				//Check to see if the mrr is ours and it has not been deleted
				if (ManualRunRequests.Any(item => item == mrr))
				{
					// Delete the backbone request
					Action deletItem = () =>
					{
						{
							if (mrr.BackboneDataItem == null)
							{
								throw new InvalidOperationException("Could not delete the manual run request. BackboneDataItem is null.");
							}
							if (mrr.BackboneDataItem.Pointer == null)
							{
								throw new InvalidOperationException("Could not delete the manual run request. BackboneDataItem.Pointer is null.");
							}
							try
							{
								// Any exception from TryDelete is rethrown wrapped in a plain
								// Exception, with the original kept as the inner exception.
								this.Connection.TryDelete(mrr.BackboneDataItem.Pointer);
							}
							catch (Exception ex)
							{
								throw new Exception("Failed to delete Manual Run Request.", ex);
							}
						}
					};
					// The delete runs as an action on the connection's dispatcher rather than on
					// the thread that reported the run end.
					this.Connection.Dispatcher.InvokeAndWait(deletItem);
				}
			}
		}

		private void ManualRunRequests_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				// Only additions are handled; removals, replacements, moves and resets change
				// nothing here.
				case NotifyCollectionChangedAction.Add:
					Process(e.NewItems);
					break;
			}
		}

		private void _ReprocessTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			// The timer is switched off while the tick runs, so ticks cannot overlap.
			// _IsProcessing keeps OnEnabled from attaching the handler a second time during the
			// tick.
			_IsProcessing = true;
			_ReprocessTimer.Enabled = false;
			try
			{
				ReprocessAll();
			}
			catch (Exception) { }

			if (IsEnabled)
				_ReprocessTimer.Enabled = true;

			_IsProcessing = false;
		}
	}
}

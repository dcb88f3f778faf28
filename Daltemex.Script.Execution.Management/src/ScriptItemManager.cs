/*
 * Keeps ScriptItems in step with the scripts named by ScriptTasks, polling once a second on a
 * System.Timers.Timer. Each pass first drops decorators whose script path no task names. Then, for
 * each distinct non-empty script name without a decorator, it runs a lookup on the connection's
 * dispatcher and wraps the first matching script-type data item. Exceptions from a pass are
 * swallowed, so polling keeps going.
 */
namespace Daltemex.Script.Execution.Management
{
	using System;
	using System.Diagnostics;
	using System.Linq;
	using System.Timers;

	using Daltemex.Data;
	using Daltemex.Script.Decorators;
	using Daltemex.Script.RunRequests;
	using Daltemex.Script;

	[Switch("Script Item Manager", typeof(SourceSwitch))]
	public class ScriptItemManager
	{
		private const int _FindScriptItemsInterval = 1000;
		/// <summary>
		/// Created with SourceLevels.Off, so nothing is traced unless configuration raises the
		/// level of this named source.
		/// </summary>
		private static readonly TraceSource _TraceSource = new TraceSource("Script Item Manager", SourceLevels.Off);

		public ScriptItemManager(BackboneConnection connection)
		{
			if(connection == null)
			{
				throw new ArgumentNullException("connection");
			}
			_Connection = connection;
			_FindScriptItemsTimer.Elapsed += _FindScriptItemsTimer_Elapsed;
			// Polling starts as soon as the manager is built; the first pass runs about one second
			// later.
			_FindScriptItemsTimer.Enabled = true;
		}

		public BackboneConnection Connection
		{
			get { return _Connection; }
		}

		public ScriptItemDecoratorCollection ScriptItems
		{
			get { return _ScriptItems; }
		}

		public ScriptTaskDecoratorCollection ScriptTasks
		{
			get { return _ScriptTasks; }
		}

		private readonly BackboneConnection _Connection;
		private readonly Timer _FindScriptItemsTimer = new Timer(_FindScriptItemsInterval);
		private readonly ScriptItemDecoratorCollection _ScriptItems = new ScriptItemDecoratorCollection();
		private readonly ScriptTaskDecoratorCollection _ScriptTasks = new ScriptTaskDecoratorCollection();

		private void _FindScriptItemsTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			// Disabled for the whole pass so that slow passes, which can block on the dispatcher,
			// do not pile up; AdjustScriptItems catches everything, so re-enabling is always
			// reached.
			_FindScriptItemsTimer.Enabled = false;
			AdjustScriptItems();
			_FindScriptItemsTimer.Enabled = true;
		}

		private void AdjustScriptItems()
		{
			_TraceSource.TraceData(TraceEventType.Verbose, 0, "Adjusting Script Items");

			try
			{
				// Snapshots let the loops below change the live collections.
				ScriptItemDecorator[] scripts = ScriptItems.ToArray();
				ScriptTaskDecorator[] tasks = ScriptTasks.ToArray();

				#region Remove Unused Scripts

				_TraceSource.TraceData(TraceEventType.Verbose, 0, "Removing Unused Scripts");
				// A script is unused when no task's ScriptName equals its full path exactly; the
				// comparison is case-sensitive.
				var unusedScripts = from ScriptItemDecorator script in scripts
									where tasks.Any(task => task.Item.ScriptName == script.BackboneDataItem.Pointer.FullPath) == false
									select script;

				foreach(ScriptItemDecorator scriptItem in unusedScripts)
				{
					_TraceSource.TraceData(TraceEventType.Verbose, 0, "Removing " + scriptItem.BackboneDataItem.Pointer.FullPath);
					ScriptItems.Remove(scriptItem);
				}

				#endregion Remove Unused Scripts

				#region Find Needed Scripts

				_TraceSource.TraceData(TraceEventType.Verbose, 0, "Finding Needed Scripts");
				// Compared against the snapshot taken before removal; removed paths are named by
				// no task, so none of them can reappear here. Two tasks naming the same script
				// lead to a single lookup.
				var neededScriptPaths
					= (from task in tasks
					   where scripts.Any(script => script.BackboneDataItem.Pointer.FullPath == task.Item.ScriptName) == false
					   select task.Item.ScriptName).Distinct();

				foreach(string neededScriptPath in neededScriptPaths)
				{
					Action action = null;
					try
					{
						if(string.IsNullOrEmpty(neededScriptPath))
						{
							continue;
						}

						_TraceSource.TraceData(TraceEventType.Information, 0, "Finding " + neededScriptPath);

						if(action == null)
						{
							action = delegate
							{
								// Runs on the connection dispatcher; the decorator is added only
								// when the pointer is valid and a script-type item matches, and
								// only the first match is used.
								var pointer = _Connection.ResolvePointer(neededScriptPath);
								if(pointer.IsValid)
								{
									_Connection.EnsureFullPath(neededScriptPath);
									var backboneDataItems = _Connection.FindItems(item => item.Pointer.FullPath == neededScriptPath && item.DataType == BackboneDataType.ScriptDataType);
									if(backboneDataItems != null
										&& backboneDataItems.Length > 0)
									{
										_TraceSource.TraceData(TraceEventType.Information, 0, "Found " + neededScriptPath);
										var script = new ScriptItemDecorator(backboneDataItems[0]);
										ScriptItems.Add(script);
									}
								}
							};
						}

						// Blocks this timer thread until the lookup ends; a TimeoutException skips
						// only this path until the next pass, while any other exception ends the
						// whole pass through the outer catch.
						_Connection.Dispatcher.InvokeAndWait(action);
					}
						#region try catch
					catch(TimeoutException)
					{
					}
					catch(Exception)
					{
						throw;
					}
					#endregion try catch
				}

				#endregion Find Needed Scripts
			}
			catch(Exception)
			{
				#region do not propagate
				#endregion do not propagate
			}
		}
	}
}

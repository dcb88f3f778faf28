/*
 * Event data carrying a map from each script locator to its command info, passed to a run-script
 * handler.
 */
using System.Collections.Generic;
using Daltemex.ScriptClientExtension;

namespace Daltemex.ScriptEngine.Service
{
	public class LocatorsEventArgs
	{
		private readonly Dictionary<string, ScriptCommandInfo> _scriptInfo = new Dictionary<string, ScriptCommandInfo>();

		public LocatorsEventArgs(Dictionary<string, ScriptCommandInfo> scriptList)
		{
            // The caller's dictionary is kept by reference, replacing the empty one from the field
            // initializer.
            _scriptInfo = scriptList;
        }

		public Dictionary<string, ScriptCommandInfo> Locators
		{
			get
			{
				return _scriptInfo;
			}
		}
    }
}

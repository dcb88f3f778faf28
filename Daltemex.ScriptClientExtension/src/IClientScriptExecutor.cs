/*
 * Declares the contract for a component that queues script run requests and can be enabled,
 * disabled or shut down.
 */
using System.Net.Configuration;
using System.Xml.XPath;
using Daltemex.Common;
using Daltemex.Configuration;
using Daltemex.Script.Api;
using Daltemex.Script.Common;
using Daltemex.Script.Decorators;
using Daltemex.Script.Execution;
using Daltemex.Script.RunRequests;

namespace Daltemex.ScriptClientExtension
{
    interface IClientScriptExecutor
    {
        void AddRunRequest(ScriptRunRequest req);
        void Enable();
        void Disable();
        void Shutdown();
    }
}

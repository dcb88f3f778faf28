using System.Net.Configuration;
using System.Xml.XPath;
using Daltemex.Common;
using Daltemex.Configuration;
using Daltemex.MoxieServiceModel.Types;
using Daltemex.Script.Api;
using Daltemex.Script.Common;
using Daltemex.Script.Core;
using Daltemex.Script.Decorators;
using Daltemex.Script.Execution;
using Daltemex.Script.Execution.Api;
using Daltemex.Script.Execution.Api.Requests;
using Daltemex.Script.Execution.Api.Responses;
using Daltemex.Script.Execution.Management.ObjectGraph.Communication;
using Daltemex.Script.Nodes.Instance;
using Daltemex.Script.RunRequests;
using Daltemex.Script.TaskDefinitions;
using Daltemex.Utilities;

namespace Daltemex.ScriptClientExtension
{
    /// <summary>
    /// Internal queue that accepts run requests; Enable and Disable gate execution, while Shutdown
    /// ends it.
    /// </summary>
    interface IClientScriptExecutor
    {
        void AddRunRequest(ScriptRunRequest req);
        void Enable();
        void Disable();
        void Shutdown();
    }
}

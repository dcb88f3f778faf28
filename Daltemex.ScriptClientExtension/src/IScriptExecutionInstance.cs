/*
 * Contract for one script execution: it returns its output and asynchronously builds an executable
 * request from a given one, taking a cancellation token.
 */
using Daltemex.Script.Execution;
using Daltemex.Script.RunRequests;
using System.Threading;
using System.Threading.Tasks;

namespace Daltemex.ScriptClientExtension
{
    public interface IScriptExecutionInstance
    {
        ScriptExecutionOutput GetExecutionOutput();

        Task<ScriptRunRequest> CreateExecutableRequest(ScriptRunRequest request, CancellationToken cancellationToken);
    }
}

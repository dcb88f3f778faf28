/*
 * Implements the service's two connection-state properties so both primary and backup always read
 * as connected.
 */
using System.Diagnostics.CodeAnalysis;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.DataPipe
{
    [ExcludeFromCodeCoverage]
    public partial class NullDataPipeService : IDataPipeService
    {
        public bool IsPrimaryConnected
        {
            // Fixed value: callers never see a disconnect here.
            get { return true; }
        }

        public bool IsBackupConnected
        {
            get { return true; }
        }

    }
}

/*
 * Bundles a backbone connection and a local backbone server into one WPF dependency object; both
 * are fixed by the constructor because their setters are private.
 */
using System.Windows;
using Daltemex.Data;
using Daltemex.Presentation;
using Daltemex.PlayerView.Common;
using Daltemex.Module.Support;

namespace Daltemex.SystemManager
{
    public sealed class SystemManagerCustomMetadata : DependencyObject
    {
        public BackboneConnection Connection { get; private set; }
        public LocalBackboneServer LocalServer { get; private set; }

        /// <summary>
        /// Arguments are stored as given, without null checks.
        /// </summary>
        public SystemManagerCustomMetadata(BackboneConnection connection, LocalBackboneServer localServer)
        {
            Connection = connection;
            LocalServer = localServer;
        }
    }
}

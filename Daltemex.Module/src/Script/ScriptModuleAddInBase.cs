using System;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;
using Daltemex.Data;
using Daltemex.Module;

namespace Daltemex.Script.Module.Core
{
    /// <summary>
    /// Base of the script modules: fills the module's properties from its overrides, hands the host
    /// its main, ribbon and options content when it is activated, and then starts the module's
    /// local server, connects to the first data server and, once the connection is initialized,
    /// wraps the module's application folder on the server in a decorator of type T (created with
    /// the connection, the folder and true, "create the missing sub-folders"). Each of these steps
    /// raises its Changed event. Unloading asks TryShutdown; unloading ends with OnUnload.
    /// </summary>
    public abstract class ScriptModuleAddInBase<T> : AddInBase where T : class
    {
        private LocalBackboneServer _Server;
        private BackboneConnection _Connection;
        private T _ApplicationFolderDecorator;

        public event EventHandler ServerChanged;

        public event EventHandler ConnectionChanged;

        public event EventHandler ApplicationFolderDecoratorChanged;

        public abstract string ApplicationName { get; }

        public abstract Guid ApplicationGuid { get; }

        public abstract string ModuleName { get; }

        public abstract string ModuleDescription { get; }

        public abstract Assembly ModuleAssembly { get; }

        public abstract BitmapImage LargeIcon { get; }

        public abstract BitmapImage SmallIcon { get; }

        protected abstract FrameworkElement MainContent { get; }

        protected virtual FrameworkElement RibbonContent
        {
            get { return null; }
        }

        protected virtual FrameworkElement OptionsContent
        {
            get { return null; }
        }

        /// <summary>The module's local server; null until the module is first activated.</summary>
        public LocalBackboneServer Server
        {
            get { return _Server; }
            private set
            {
                _Server = value;
                ServerChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool HasServer
        {
            get { return _Server != null; }
        }

        /// <summary>The connection to the data server; null until the local server knows one.</summary>
        public BackboneConnection Connection
        {
            get { return _Connection; }
            private set
            {
                _Connection = value;
                ConnectionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool HasConnection
        {
            get { return _Connection != null; }
        }

        /// <summary>The module's application folder on the server; null until the connection is initialized.</summary>
        public T ApplicationFolderDecorator
        {
            get { return _ApplicationFolderDecorator; }
            private set
            {
                _ApplicationFolderDecorator = value;
                ApplicationFolderDecoratorChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool HasApplicationFolderDecorator
        {
            get { return _ApplicationFolderDecorator != null; }
        }

        public override void Init()
        {
            base.Init();
            Properties.Name = ApplicationName;
            Properties.ModuleNameLocalized = ModuleName;
            Properties.Description = ModuleDescription;
            Properties.LargeIcon = LargeIcon;
            Properties.SmallIcon = SmallIcon;
            Properties.Activated += Properties_Activated;
            Properties.Unloading += Properties_Unloading;
            Properties.Unloaded += Properties_Unloaded;
        }

        /// <summary>Whether the module may unload; a module with unsaved work asks the user here.</summary>
        protected virtual bool TryShutdown()
        {
            return true;
        }

        /// <summary>The module unloads: it drops its decorator, connection and server.</summary>
        protected virtual void OnUnload()
        {
            if (HasApplicationFolderDecorator)
            {
                ApplicationFolderDecorator = null;
            }
            if (HasConnection)
            {
                _Connection.Initialized -= Connection_Initialized;
                Connection = null;
            }
            if (HasServer)
            {
                _Server.Initialized -= Server_Initialized;
                _Server.ShutdownServer();
                Server = null;
            }
        }

        private void Properties_Activated(object sender, ModuleEventArgs e)
        {
            e.Properties.MainContent = MainContent;
            e.Properties.RibbonContent = RibbonContent;
            e.Properties.OptionsContent = OptionsContent;
            if (!HasServer)
            {
                var server = new LocalBackboneServer();
                server.Initialized += Server_Initialized;
                Server = server;
                Assembly assembly = ModuleAssembly ?? GetType().Assembly;
                server.StartServer(ApplicationGuid, assembly, ApplicationName, assembly.GetName().Version);
            }
        }

        private void Properties_Unloading(object sender, ModuleEventArgs e)
        {
            if (!TryShutdown())
            {
                e.Cancel = true;
            }
        }

        private void Properties_Unloaded(object sender, ModuleEventArgs e)
        {
            OnUnload();
        }

        /// <summary>The local server knows its data servers: the module connects to the first.</summary>
        private void Server_Initialized(object sender, EventArgs e)
        {
            var server = sender as LocalBackboneServer;
            if (server == null || server != _Server || HasConnection || server.DataServers.Count == 0)
            {
                return;
            }
            var connection = server.Connect(server.DataServers[0]);
            connection.Initialized += Connection_Initialized;
            Connection = connection;
            if (connection.IsInitialized)
            {
                Connection_Initialized(connection, EventArgs.Empty);
            }
        }

        private void Connection_Initialized(object sender, EventArgs e)
        {
            var connection = sender as BackboneConnection;
            if (connection == null || connection != _Connection || HasApplicationFolderDecorator)
            {
                return;
            }
            BackboneDataFolder folder = connection.ApplicationRemoteFolder
                ?? connection.EnsureFullPath(connection.ApplicationRemoteFolderLocator);
            ApplicationFolderDecorator = (T)Activator.CreateInstance(typeof(T), connection, folder, true);
        }
    }
}

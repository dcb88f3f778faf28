/*
 * Hosts a playlist's display zone inside a WPF Border and exposes playback commands over it. The
 * constructor builds a PlaylistZone for the given Playlist, gives it a service container and a
 * resolver for "Player" variables, and subscribes to the parent playlist controller so each played
 * item is relayed as ItemPlayingEvent. Play, Pause, Next and Previous act on the zone's
 * PlaylistController. Play also rebuilds the services and restarts a TimeManager over the zone
 * timeline. Stop(true) tears all of this down, after which the commands do nothing. Layout sizes
 * the zone to the parent's actual size.
 */
using System;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Daltemex.Presentation.Zones;
using Daltemex.Presentation;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Streaming;
using Daltemex.Data;
using Daltemex.Presentation.Playlists;
using Daltemex.StaticWebServer;
using System.Windows.Data;
using DataSourceProvider = Daltemex.Presentation.Data.DataSourceProvider;
using EnvironmentService = Daltemex.Presentation.Design.EnvironmentService;

namespace Daltemex.Playlists.Builder
{
    public class PlaylistViewer : Border
    {
        #region Events
        /// <summary>
        /// Raised with empty EventArgs each time the parent playlist's controller reports a
        /// non-null play item.
        /// </summary>
        public event EventHandler ItemPlayingEvent;
        #endregion

        #region Members
        /// <summary>
        /// Replaced on every GetServices call, so at construction and again on each Play.
        /// </summary>
        private DataSourceProvider _DataSourceProvider;
        private LocalBackboneServer _LocalServer;
        private Playlist _ParentPlaylist;
        private PlaylistZone _PlaylistZone;
        private BackboneConnection _RemoteDataServer;
        /// <summary>
        /// Null until the first Play; Stop(true) stops it and clears it.
        /// </summary>
        private TimeManager _TimeManager;
        #endregion

        #region Properties
        /// <summary>
        /// Not assigned in this class; the provider actually handed to the zone is the
        /// _DataSourceProvider field.
        /// </summary>
        public IDataSourceProvider DataSourceProvider
        {
            get;
            set;
        }
        /// <summary>
        /// Falls back to Stopped when there is no zone or controller, as after Stop(true) or when
        /// built with a null playlist.
        /// </summary>
        public PlaylistController.ControllerState State
        {
            get
            {
                if (_PlaylistZone != null && _PlaylistZone.PlaylistController != null)
                    return _PlaylistZone.PlaylistController.CurrentState;
                return PlaylistController.ControllerState.Stopped;
            }
        }
        public PlaylistController PlaylistController
        {
            get
            {
                if (_PlaylistZone != null)
                    return _PlaylistZone.PlaylistController;
                return null;
            }
        }
        public PlayItem CurrentItem
        {
            get
            {
                if (_PlaylistZone != null)
                    return _PlaylistZone.PlaylistController.CurrentlySelectedItem;
                return null;
            }
        }
        #endregion

        #region Constructors/Destructors
        /// <summary>
        /// With a null playlist only an empty Border is shown and every field stays null, so the
        /// commands return null or do nothing and State reports Stopped.
        /// </summary>
        public PlaylistViewer(Playlist parentPlaylist, LocalBackboneServer localServer, BackboneConnection remoteDataServer)
        {
            if (parentPlaylist != null)
            {
                _LocalServer = localServer;
                _RemoteDataServer = remoteDataServer;
                _ParentPlaylist = parentPlaylist;
                if (_PlaylistZone == null)
                {
                    _PlaylistZone = new PlaylistZone(_ParentPlaylist);
                    // Services are built here and again on every Play, so each run gets a fresh
                    // data source provider and streaming locator.
                    _PlaylistZone.Services = GetServices();
                    _PlaylistZone.IsLogging = false;

                    _PlaylistZone.PlayerPropertyResolver = new PropertyResolver(PlayerPropertyResolver);
                    // Stop(true) must remove this subscription. Removing a newly created delegate
                    // works because C# delegate equality compares target and method.
                    _ParentPlaylist.Controller.PlayItemEvent += new PlaylistController.PlaylistPlayItemEventHandler(PlaylistController_PlayItemEvent);
                }
                this.Child = _PlaylistZone;
                this.VerticalAlignment = VerticalAlignment.Stretch;
                this.HorizontalAlignment = HorizontalAlignment.Stretch;
            }
            else
            {
                this.Child = new Border();
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Stop(false) only stops the controller and keeps the zone, so Play can start it again.
        /// Stop(true) detaches the resolver, stops the time manager, closes and removes the zone,
        /// unsubscribes, then stops the controller.
        /// </summary>
        public void Stop(bool destroy)
        {
            if (destroy)
            {
                if (_PlaylistZone != null)
                {
                    _PlaylistZone.PlayerPropertyResolver = null;
                    if (_TimeManager != null)
                    {
                        _TimeManager.Stop();
                        _TimeManager = null;
                    }

                    PlaylistZone pz = Child as PlaylistZone;
                    if (pz != null)
                    {
                        pz.Close();
                        pz = null;
                    }
                    this.Child = null;
                    _ParentPlaylist.Controller.PlayItemEvent -= new PlaylistController.PlaylistPlayItemEventHandler(PlaylistController_PlayItemEvent);
                    _ParentPlaylist.Controller.StopButKeepLinkedItems();
                    if (_PlaylistZone != null)
                    {
                        _PlaylistZone.Close();
                        _PlaylistZone = null;
                    }
                }
            }
            else
            {
                if (_ParentPlaylist != null)
                    _ParentPlaylist.Controller.StopButKeepLinkedItems();
            }
        }

        /// <summary>
        /// Returns the item that is selected after the pause, or null when there is no zone.
        /// </summary>
        public PlayItem Pause()
        {
            if (_PlaylistZone != null)
                _PlaylistZone.PlaylistController.Pause();
            return CurrentItem;
        }

        /// <summary>
        /// Advances and then pauses, so stepping leaves playback paused on the new item; the
        /// returned item is the one Next reported.
        /// </summary>
        public PlayItem Next()
        {
            if (_PlaylistZone != null)
            {
                PlayItem item = _PlaylistZone.PlaylistController.Next();
                _PlaylistZone.PlaylistController.Pause();

                return item;
            }
            return null;
        }

        /// <summary>
        /// Every call restarts timing, but only a Paused controller is told to start the running
        /// playlist. In other states the call only refreshes services and the time manager.
        /// </summary>
        public void Play()
        {
            if (_PlaylistZone != null && _PlaylistZone.PlaylistController != null)
            {
                _PlaylistZone.Services = GetServices();
                // A new time manager drives the zone timeline for this run; the one from an
                // earlier play is stopped before it is replaced.
                if (_TimeManager != null)
                    _TimeManager.Stop();
                _TimeManager = new TimeManager(_PlaylistZone.Timeline);
                _TimeManager.Run();
                // State is read after the new time manager is already running.
                if (State == PlaylistController.ControllerState.Paused)
                {
                    _PlaylistZone.PlaylistController.StartupRunningPlaylist();
                }
            }
        }

        public PlayItem Previous()
        {
            if (_PlaylistZone != null)
            {
                PlayItem item = _PlaylistZone.PlaylistController.Previous();
                _PlaylistZone.PlaylistController.Pause();

                return item;
            }
            return null;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// The zone is sized to the parent's actual size. A zero dimension falls back to
        /// arrangeBounds, e.g. parent 800x0 with bounds 640x480 gives 800x480.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            Size finalSize = base.ArrangeOverride(arrangeBounds);
            UIElement child = (UIElement)Child;
            if (child != null)
            {
                Size clientSize = GetClientSize(arrangeBounds);
                if (_PlaylistZone != null)
                {
                    _PlaylistZone.Width = (clientSize.Width > 0) ? clientSize.Width : arrangeBounds.Width;
                    _PlaylistZone.Height = (clientSize.Height > 0) ? clientSize.Height : arrangeBounds.Height;
                }
            }
            return finalSize;
        }

        /// <summary>
        /// A child that is a MediaZone is pinned to the available size before it is measured; other
        /// children are only measured.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            UIElement child = (UIElement)Child;
            if (child != null)
            {
                BaseZone zone = child as BaseZone;
                if (zone != null)
                {
                    if (zone as MediaZone != null)
                    {
                        zone.Width = availableSize.Width;
                        zone.Height = availableSize.Height;
                    }
                }
                child.Measure(new Size(availableSize.Width, availableSize.Height));
            }
            return base.MeasureOverride(availableSize);
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// The size comes from the parent's ActualWidth and ActualHeight; windowSize is not used.
        /// </summary>
        private Size GetClientSize(Size windowSize)
        {
            // With no parent or a parent that is not a FrameworkElement, a zero size is returned.
            FrameworkElement parent = this.Parent as FrameworkElement;
            if (parent == null)
                return new Size(0, 0);
            return new Size(parent.ActualWidth, parent.ActualHeight);
        }

        /// <summary>
        /// Builds a new container on each call. The map container service receives this same
        /// container. The environment gets the remote server before registration, and the streaming
        /// locator is built last.
        /// </summary>
        private IServiceProvider GetServices()
        {
            _DataSourceProvider = new DataSourceProvider(_LocalServer);
            ServiceContainer sc = new ServiceContainer();//Add services that are required to make the stream

            sc.AddService(typeof(IDataSourceProvider), _DataSourceProvider);
            sc.AddService(typeof(IValueConverter), new DataConverter());
            sc.AddService(typeof(IMapContainerService), new MapContainerService(sc, true));
            sc.AddService(typeof(IDataFormatterService), new DataFormaterService());
            EnvironmentService environment = new EnvironmentService(true);
            environment.DataServer = _RemoteDataServer;
            sc.AddService(typeof(IEnvironmentService), environment);
            sc.AddService(typeof(IStreamingPackageLocatorService), BuildStreamingManagerService());
            return sc;
        }

        private IStreamingPackageLocatorService BuildStreamingManagerService()
        {
            //Build the streaming package locator service and connect it
            IStreamingPackageLocatorService streamingPackageLocatorService = StreamingServicesFactory.BuildStreamingPackageLocatorService(_RemoteDataServer, StudioWebServerConfigurator.Instance);
            // Connect is called on the factory after the locator is built, so the returned service
            // is already connected.
            StreamingServicesFactory.ConnectStreamingPackageLocatorService();
            return streamingPackageLocatorService;
        }

        private void KillMediaZone()
        {
        }

        //######################################
        // Resolve the Zone Variables
        //######################################
        private BackboneData PlayerPropertyResolver(LocatorTokenCollection tokens)
        {
            // Resolves only two-token locators whose first token is an OptionalIndex named
            // "Player", compared case-insensitively, against the remote application folder. An
            // Index second token is looked up in UserMetadata and an OptionalIndex one in
            // SystemMetadata. For example [OptionalIndex "player", Index "Title"] returns
            // UserMetadata "Title" if present. Everything else returns null.
            if (tokens.Count == 2)
            {
                if (tokens[0].Type == LocatorTokenType.OptionalIndex)
                {
                    string name = tokens[0].Name;
                    if (string.Compare(name, "Player", true) == 0)
                    {
                        BackboneDataFolder container = _RemoteDataServer.ApplicationRemoteFolder;
                        if (container != null)
                        {
                            LocatorToken token = tokens[1];
                            string mdName = token.Name;
                            if (token.Type == LocatorTokenType.Index)
                            {
                                MetaDataField val;
                                if (container.UserMetadata.TryGetValue(mdName, out val))
                                {
                                    return val;
                                }
                            }
                            else if (token.Type == LocatorTokenType.OptionalIndex)
                            {
                                MetaDataField val;
                                if (container.SystemMetadata.TryGetValue(mdName, out val))
                                {
                                    return val;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        private void PlaylistController_PlayItemEvent(object sender, PlaylistPlayItemEventArgs e)
        {
            // Items that are null are ignored, so listeners hear only about actual items.
            if (e.PlayItem != null)
            {
                if (ItemPlayingEvent != null)
                    ItemPlayingEvent(this, new EventArgs() { });
            }
        }

        private void RefreshVisual()
        {
            this.InvalidateMeasure();
        }
        #endregion
    }
}

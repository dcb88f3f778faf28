/*
 * Holds the designer's state and the code that makes PNG thumbnails of the layout. Most properties
 * pass through to the current Designer and return fixed defaults or null when no design is loaded.
 * The PropertyDependencySource fields are enable flags with set starting states. The constructor
 * wires the selection collections, dialogs and editor converters. For zone thumbnails,
 * GenerateZoneThumbnails runs GetZoneThumbnailsToProcess on the current selection, clears the
 * selection, lets GenerateZoneSnapshots fill the static _thumbnailSnapShots, reselects, and then
 * writes the images to a folder the user picks. The last folder used is kept in
 * LocalBackboneServer.Private under _thumbnailFolderStr.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Daltemex.Data;
using Daltemex.Presentation;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Controls.Actions;
using Daltemex.Presentation.Design.Properties;
using Daltemex.Presentation.Zones;
using WPF = System.Windows.Media;
using System.Windows.Media.Animation;
using Daltemex.Controls;
using System.Windows.Shapes;
using Daltemex.Controls.Dialogs;

namespace Daltemex.Presentation.Design
{
	internal sealed partial class LayoutDesigner : IEffectManager, IRibbonZoneManager, IDesignSurfaceZoneManager, IServiceProvider, IDesignerManager, ITableEditorManager, ITimelineManager, ILayoutDesigner, IZoneActionManager, IActionManager,
												IZoneArrangeManager, IZoneEditorManager, IZoneManager, IZonePropertyManager, IPropertyManager
	{
		private event EventHandler _visualTreeModified;

		/// <summary>
		/// Created once in the constructor. GenerateZoneSnapshots moves this clock so hidden zones
		/// show for their snapshot, then puts it back to the time it had before.
		/// </summary>
		public ClockController ClockController
        {
			get;
			private set;
		}

		/// <summary>
		/// The setter also passes the connection to the dialog manager, so the dialogs use the same
		/// connection as the designer. Writing _currentConnection directly would leave the two out
		/// of step.
		/// </summary>
		public BackboneConnection CurrentConnection
		{
			get
			{
				return this._currentConnection;
			}
			set
			{
				this._currentConnection = value;
				this._dialogs.CurrentConnection = value;
			}
		}

		/// <summary>
		/// Only a different reference counts as a change. OnCurrentDesignChanging runs while the
		/// old design is still stored, then the field is replaced, and OnCurrentDesignChanged gets
		/// both old and new. Setting the same instance again does nothing.
		/// </summary>
		public Designer CurrentDesign
		{
			get
			{
				return this._currentDesign;
			}
			set
			{
				if (this._currentDesign != value)
				{
					Designer currentDesign = this._currentDesign;
					this.OnCurrentDesignChanging(currentDesign, value);
					this._currentDesign = value;
					this.OnCurrentDesignChanged(currentDesign, value);
				}
			}
		}

		/// <summary>
		/// Returns null and ignores assignments while no design is loaded.
		/// </summary>
		public ElementFactory CurrentFactory
		{
			get
			{
				if (!this.IsDesignerAvailable)
				{
					return null;
				}
				return this._currentDesign.CurrentFactory;
			}
			set
			{
				if(this.IsDesignerAvailable)
					this._currentDesign.CurrentFactory = value;
			}
		}

		public IDataSourceProvider DataProvider
		{
			get;
			private set;
		}

        /// <summary>
        /// Reads as Selection when no design is loaded. The setter writes the state and raises
        /// OnDesignStateChanged only when a design exists and the value differs, so setting the
        /// same state twice does not notify twice.
        /// </summary>
        public DesignSurfaceState DesignState
		{
			get
			{
				if (!this.IsDesignerAvailable)
				{
					return DesignSurfaceState.Selection;
				}
				return this._currentDesign.DesignState;
			}
			set
			{
				if (this.IsDesignerAvailable && this._currentDesign.DesignState != value)
				{
					this._currentDesign.DesignState = value;
					this.OnDesignStateChanged();
				}
			}
		}

		public ILayoutDialogManager Dialogs
		{
			get
			{
				return this._dialogs;
			}
		}

		public Dispatcher Dispatcher
		{
			get;
			private set;
		}

	    public string filename { get; set; }
        
		/// <summary>
		/// This is the guard every pass-through property here checks before it touches
		/// _currentDesign.
		/// </summary>
		public Boolean IsDesignerAvailable
		{ 
			get
			{ 
				return this._currentDesign != null; 
			} 
		}

		public LocalBackboneServer LocalBackboneServer
		{
			get;
			private set;
		}

		/// <summary>
		/// Null when no design is loaded, so callers must check before walking the zone tree.
		/// </summary>
		public ContainerZone RootContainer
		{
			get
			{
				if (!this.IsDesignerAvailable)
				{
					return null;
				}
				return this._currentDesign.RootContainer;
			}
		}

		public ObservableCollectionEx<Timeline> SelectedTimelines
		{
			get;
			private set;
		}

		public IList<BaseZone> SelectedZones
		{
			get
			{
				return this._selectedZones;
			}
		}

		public ZoneSnapManager SnapManager
		{
			get
			{
				if (!this.IsDesignerAvailable)
				{
					return null;
				}
				return this._currentDesign.SnapManager;
			}
		}

		/// <summary>
		/// Reads as 1 when no design is loaded, and assignments are dropped until one is.
		/// </summary>
		public Double TimelineZoom
		{
			get
			{
				if (!this.IsDesignerAvailable)
				{
					return 1;
				}
				return this._currentDesign.TimelineZoom;
			}
			set
			{
                if (this.IsDesignerAvailable)
                {
                    this._currentDesign.TimelineZoom = value;
                }
			}
		}

		/// <summary>
		/// Hands the property manager the same _selectedZones instance that SelectedZones returns,
		/// so both see one selection.
		/// </summary>
		IItemList<DependencyObject> IPropertyManager.SelectedItems
		{
			get
			{
				return this._selectedZones;
			}
		}

		/// <summary>
		/// Fields without an initializer start with whatever IsEnabled the PropertyDependencySource
		/// constructor gives. The fields with an initializer set their starting state explicitly,
		/// either false or true.
		/// </summary>
		private PropertyDependencySource _CaptureChannelEnabled = new PropertyDependencySource();

		private PropertyDependencySource _CaptureQAMChannelEnabled = new PropertyDependencySource();

		private PropertyDependencySource _ClockCountPastTargetEnabled = new PropertyDependencySource();

		private PropertyDependencySource _ClockTimeModeEnabled = new PropertyDependencySource();

		private PropertyDependencySource _ClockTimerModeEnabled = new PropertyDependencySource();

		private PropertyDependencySource _ClockTimerStartStopModeEnabled = new PropertyDependencySource();

		private PropertyDependencySource _ClockTimerTargetDateTime = new PropertyDependencySource();

		private PropertyDependencySource _ClockType = new PropertyDependencySource();

		private PropertyDependencySource _ClockTypeEnabled_Analog = new PropertyDependencySource();

		private PropertyDependencySource _ClockTypeEnabled_Analog_ShowFace = new PropertyDependencySource();

		private PropertyDependencySource _ClockTypeEnabled_Analog_ShowNumbers = new PropertyDependencySource();

		private PropertyDependencySource _ClockTypeEnabled_Analog_ShowSecondsHand = new PropertyDependencySource();

		private PropertyDependencySource _ClockTypeEnabled_Analog_ShowTicks = new PropertyDependencySource();

		private PropertyDependencySource _ClockTypeEnabled_Text = new PropertyDependencySource();

		/// <summary>
		/// The clock mode flag and the whole custom analog clock group below start disabled.
		/// </summary>
		private PropertyDependencySource _clockMode = new PropertyDependencySource
		{
			IsEnabled = false
		};

		private PropertyDependencySource _clockType_CustomAnalog = new PropertyDependencySource
		{
			IsEnabled = false
		};

		private PropertyDependencySource _clockType_CustomAnalog_FaceImages = new PropertyDependencySource
		{
			IsEnabled = false
		};

		private PropertyDependencySource _clockType_CustomAnalog_FaceColor = new PropertyDependencySource
		{
			IsEnabled = false
		};

		private PropertyDependencySource _clockType_CustomAnalog_Ticks = new PropertyDependencySource
		{
			IsEnabled = false
		};

		private PropertyDependencySource _clockType_CustomAnalog_Numbers = new PropertyDependencySource
		{
			IsEnabled = false
		};

		private PropertyDependencySource _clockType_CustomAnalog_Center_Image = new PropertyDependencySource
		{
			IsEnabled = false
		};

		private PropertyDependencySource _clockType_CustomAnalog_Center_Color = new PropertyDependencySource
		{
			IsEnabled = false
		};

		private PropertyDependencySource _clockType_CustomAnalog_Center_Size = new PropertyDependencySource
		{
			IsEnabled = false
		};

		private PropertyDependencySource _clockType_CustomAnalog_HandMH_Color = new PropertyDependencySource
		{
			IsEnabled = false
		};

		private PropertyDependencySource _clockType_CustomAnalog_HandMH_Image = new PropertyDependencySource
		{
			IsEnabled = false
		};

		private PropertyDependencySource _clockType_CustomAnalog_HandS_Color = new PropertyDependencySource
		{
			IsEnabled = false
		};

		private PropertyDependencySource _clockType_CustomAnalog_HandS_Image = new PropertyDependencySource
		{
			IsEnabled = false
		};

		private PropertyDependencySource _clockType_CustomAnalog_HandS_LenghtAndPivot = new PropertyDependencySource
		{
			IsEnabled = false
		};

		private PropertyDependencySource _DataFormatEnabled = new PropertyDependencySource();

		private PropertyDependencySource _FontsEnabled = new PropertyDependencySource();

		private PropertyDependencySource _GaugeBulletOptions = new PropertyDependencySource();

		private PropertyDependencySource _GaugeKindEnabled = new PropertyDependencySource
		{
			IsEnabled = false
		};

		/// <summary>
		/// Explicitly starts enabled, unlike most initialized flags around it.
		/// </summary>
		private PropertyDependencySource _GaugeScaleColorsOptions = new PropertyDependencySource
		{
			IsEnabled = true
		};

        private PropertyDependencySource _GaugeShowScaleEnabled = new PropertyDependencySource
        {
            IsEnabled = false
        };

        private PropertyDependencySource _GaugeShowScaleNumberFormatEnabled = new PropertyDependencySource
        {
            IsEnabled = true
        };

        private PropertyDependencySource _GaugeShowScalePropertiesEnabled = new PropertyDependencySource
        {
            IsEnabled = false
        };

        private PropertyDependencySource _GaugeShowScaleYesNoPropertyEnabled = new PropertyDependencySource
        {
            IsEnabled = true
        };

		private PropertyDependencySource _GaugeStepOptions = new PropertyDependencySource();

		private PropertyDependencySource _GaugeValuePlacementEnabled = new PropertyDependencySource();

		private PropertyDependencySource _ImageZoneDataRangeEnabled = new PropertyDependencySource
		{
			IsEnabled = false
		};

		private PropertyDependencySource _ContentZoneKenBurnsIsNotEnabled = new PropertyDependencySource
		{
			IsEnabled = true
		};

        private PropertyDependencySource _ContentZoneAllowTransitionsBetween = new PropertyDependencySource
        {
            IsEnabled = false
        };

		private PropertyDependencySource _ImageZoneKenBurnEnabled = new PropertyDependencySource
		{
			IsEnabled = false
		};

		private PropertyDependencySource _ImageZoneFolderEnabled = new PropertyDependencySource
		{
			IsEnabled = false
		};

		private PropertyDependencySource _LayoutZoneAnchorCellOptions = new PropertyDependencySource
		{
			IsEnabled = false
		};

		private PropertyDependencySource _LayoutZoneSequenceOptions = new PropertyDependencySource
		{
			IsEnabled = false
		};

		private PropertyDependencySource _MediaZoneAudio = new PropertyDependencySource();

		private PropertyDependencySource _MediaZoneBalance = new PropertyDependencySource();

		private PropertyDependencySource _MediaZoneMediaRenderer = new PropertyDependencySource
		{
			IsEnabled = true
		};

		private PropertyDependencySource _MediaZoneMediaPlayerType = new PropertyDependencySource();

		private PropertyDependencySource _MediaZoneRepeat = new PropertyDependencySource();

		private PropertyDependencySource _MediaZoneVideoSync = new PropertyDependencySource();

		private PropertyDependencySource _ReflectionEnabled = new PropertyDependencySource();

		private PropertyDependencySource _RouteDrawSpeedEnabled = new PropertyDependencySource();

		private PropertyDependencySource _ScrollingEnabled = new PropertyDependencySource();

		private PropertyDependencySource _SingleZoneSelectedEnabled = new PropertyDependencySource();

		private PropertyDependencySource _TextAutoDecreaseEnabled = new PropertyDependencySource();

		private PropertyDependencySource _TextAutoDecreaseMinEnabled = new PropertyDependencySource();

		private PropertyDependencySource _TextLeadingEnabled = new PropertyDependencySource
		{
			IsEnabled = false
		};

		private PropertyDependencySource _VideoSyncEnabled = new PropertyDependencySource();

		private PropertyDependencySource _tableAlternateRowColorsEnabled = new PropertyDependencySource();

		private PropertyDependencySource _wpfRendererCompatible = new PropertyDependencySource();

		private PropertyDependencySource _VideoCapture64ZoneSelectedEnabled = new PropertyDependencySource();

		private PropertyDependencySource _ShapeZoneBackgroundEnabled = new PropertyDependencySource
		{
			IsEnabled = false
		};

		private PropertyDependencySource _ShapeZoneRoundedCornersEnabled = new PropertyDependencySource
		{
			IsEnabled = true
		};

		private PropertyDependencySource _ShapeZoneCutoutBackgroundEnabled = new PropertyDependencySource
		{
			IsEnabled = false
		};

        private PropertyDependencySource _ShapeZoneCutoutBackgroundApplicationEnabled = new PropertyDependencySource
        {
            IsEnabled = false
        };

        private PropertyDependencySource _ShapeZoneBackgroundApplicationEnabled = new PropertyDependencySource
        {
            IsEnabled = false
        };

		private PropertyDependencySource _WebZoneZoneModernAutomationEnabled = new PropertyDependencySource
		{
			IsEnabled = false
		};

		/// <summary>
		/// Order matters here. The Dispatcher is taken from the thread running the constructor, and
		/// DataProvider must exist before the converters and GetService use it. The selection
		/// collections are created before their handlers are attached. PropertyWrappers is
		/// allocated before InitializePropertyWrappers fills it, and InitializeCommands runs last,
		/// once everything else is in place.
		/// </summary>
		public LayoutDesigner(LocalBackboneServer localBackboneServer, Window mainWindow, LayoutDesignerSettings settings)
		{
			this._designerSettings = settings;
			this.Dispatcher = Dispatcher.CurrentDispatcher;
			this.LocalBackboneServer = localBackboneServer;
			this.DataProvider = new Daltemex.Presentation.Data.DataSourceProvider(localBackboneServer);
			this._dialogs = new DialogManager(this, mainWindow)
			{
				Colors = settings.ColorSwatches
			};
			this._selectedZones = new ZoneCollection();
			this._selectedZones.CollectionChanged += new NotifyCollectionChangedEventHandler(this.SelectedZones_CollectionChanged);
			this.SelectedTimelines = new ObservableCollectionEx<Timeline>();
			this.SelectedTimelines.CollectionChanged += new NotifyCollectionChangedEventHandler(this.SelectedTimelines_CollectionChanged);
			this.ClockController = new ClockController();
			this.PropertyWrappers = new List<PropertyWrapper>();
			this.InitializePropertyWrappers();
			// These converters live in a shared template cache, so this designer gives them its
			// DataProvider. The type check skips the assignment when the entry is not of the
			// expected type.
			if (EditorTemplateCache.EditorDictionary["MediaSelectorStringConverter"] is MediaSelectorStringConverter)
			{
				((MediaSelectorStringConverter)EditorTemplateCache.EditorDictionary["MediaSelectorStringConverter"]).DataProvider = this.DataProvider;
			}
			if (EditorTemplateCache.EditorDictionary["DataReferenceStringConverter"] is DataReferenceStringConverter)
			{
				((DataReferenceStringConverter)EditorTemplateCache.EditorDictionary["DataReferenceStringConverter"]).DataProvider = this.DataProvider;
			}
			this._dialogs.SelectedItems = this.SelectedZones;
			this.InitializeCommands();
		}

		/// <summary>
		/// The data provider and the zone name resolver are answered directly. The resolver is the
		/// current design, which is null when none is loaded. Every other service type goes to
		/// GetServices().
		/// </summary>
		object System.IServiceProvider.GetService(Type serviceType)
		{
			if (serviceType == typeof(IDataSourceProvider))
			{
				return this.DataProvider;
			}
			if (serviceType == typeof(IZoneNameResolver))
			{
				return this.CurrentDesign;
			}
			return this.GetServices().GetService(serviceType);
		}

		/// <summary>
		/// Non-Data, non-Expression types clear the property extension on every target in one
		/// update batch and return true. Data opens the binding dialog and applies the result only
		/// if the user confirms. Expression returns false and changes nothing. The catch block
		/// rethrows unchanged.
		/// </summary>
		public Boolean TryChangePropertyType(IEnumerable<DependencyObject> targets, DependencyProperty property, PropertyType propertyType)
		{
			Boolean changed;
            PropertyBinding newBinding = null;
			try
			{
				if (propertyType != PropertyType.Data && propertyType != PropertyType.Expression)
				{
					this.BeginUpdate();
					foreach (DependencyObject target in targets)
					{
						this.ClearPropertyExtension(target, property);
					}
					this.EndUpdate();
					changed = true;
				}
				else if (propertyType == PropertyType.Data)
				{
					PropertyBinding binding = null;
					// The existing binding is preloaded only when there is exactly one target and
					// it is already data-bound. With several targets the dialog opens with no
					// binding.
					if (targets.Count<DependencyObject>() == 1)
					{
						binding = targets.Where<DependencyObject>((DependencyObject t) => PropertyExtensionManager.GetPropertyType(t, property) == PropertyType.Data).Select<DependencyObject, PropertyBinding>((DependencyObject t) => PropertyExtensionManager.GetBinding(t, property)).FirstOrDefault<PropertyBinding>();
					}
					if (this.Dialogs.SelectDataBinding(binding, property, targets, out newBinding, true))
					{
						this.BeginUpdate();
						foreach (DependencyObject dependencyObject in targets)
						{
							// Each target gets its own clone, so the targets never share one
							// binding instance.
							this.SetBinding(dependencyObject, property, newBinding.Clone());
						}
						this.EndUpdate();
						changed = true;
					}
					else
					{
						changed = false;
					}
				}
				else
				{
					changed = false;
				}
			}
			catch (Exception)
			{
				throw;
			}
			return changed;
		}

		//
		// Summary:
		//     This method will generate a PNG file for the current design. It will ask the
		//     user for a folder to save the thumbnail to.
		internal void GenerateLayoutThumbnail()
		{
			// The image is rendered at the root container's size cut to whole numbers (1920.7
			// becomes 1920), and this happens before the dialog is shown.
			BitmapSource bitmapSource = _currentDesign.RootContainer.CreateThumbnail(new Size((Int32)_currentDesign.RootContainer.Width, (Int32)_currentDesign.RootContainer.Height));
            // GetQuickLinkThumnailSize always returns 302x170, whatever the layout size. That size
            // is passed to SaveImage.
            Size imageThumbnailSize = GetQuickLinkThumnailSize((Int32)_currentDesign.RootContainer.Width, (Int32)_currentDesign.RootContainer.Height);
			_thumbnailSnapShotsToProcess = 1;
			// Empty when no folder has been stored yet, and used as the dialog's starting folder.
			String thumbnailFolder = this.LoadThumbnailFolderFromStorage();
			String layoutName = _currentDesign.DisplayName;
			TelvidorFolderBrowser folderBrowser = new TelvidorFolderBrowser(System.Windows.Application.Current.MainWindow)
			{
				Title = Properties.Resources.SaveThumbnail,
				Description = String.Format(Properties.Resources.ThumbnailLayoutDescription, String.Format("{0}.png", layoutName)),
				InitialFolder = thumbnailFolder
			};
			var dialogResult = folderBrowser.ShowDialog();
			// ShowDialog returns a nullable bool, and only an explicit true goes on. On cancel no
			// file is written and the stored folder stays as it was.
			if (dialogResult != null && dialogResult.Value)
			{
				thumbnailFolder = folderBrowser.SelectedFolder;
				// The path is the folder, the design name and ".png". For example, folder
				// C:\Thumbs and design Lobby give C:\Thumbs\Lobby.png. This local shadows the
				// filename property.
				String filename = String.Format("{0}.png", System.IO.Path.Combine(thumbnailFolder, layoutName));
				// If the file exists the user is asked Yes/No. No returns without writing and
				// without storing the folder. Yes deletes the old file, an IOException is
				// swallowed, and SaveImage is still called.
				if (File.Exists(filename))
				{
                    String existsMessage = String.Format(Properties.Resources.ThumbnailExists, System.IO.Path.GetFileName(filename) , Environment.NewLine);
					var transitionResult = System.Windows.Forms.MessageBox.Show(existsMessage, Properties.Resources.ThumbnailExistsTitle, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
					Boolean saveTransition = transitionResult == System.Windows.Forms.DialogResult.Yes;
					if (!saveTransition)
					{
						return;
					}
					try
					{
						File.Delete(filename);
					}
					catch (System.IO.IOException)
					{ 
					}
				}
				SaveImage(String.Empty, bitmapSource, filename, imageThumbnailSize);
				// The folder is stored only after SaveImage returns, so a throwing save leaves the
				// previous folder remembered.
				this.SaveThumbnailFolderToStorage(thumbnailFolder);
			}
		}

		//
		// Summary:
		//     This method will generate PNG files for each zone that is currently selected in the
		//     designer. It will ask the user for a folder to save the thumbnails to.
		internal void GenerateZoneThumbnails()
		{
			// IgnoreModifications stays true while zones are reselected and the clock moves, and
			// the finally block resets it even if a step throws. The work lists are created first
			// because the next calls fill and read them. The zones are gathered from the selection
			// before it is cleared, so each snapshot selects only its own zone.
			try
			{
				this._currentDesign.IgnoreModifications = true;
				this._thumbnailZonesToProcess = new List<BaseZone>();
				this._thumbnailZonesToReselect = new List<BaseZone>();
                ClearThumbnailSnapShots();
				this.GetZoneThumbnailsToProcess();
                _selectedZones.Clear();
				this.GenerateZoneSnapshots();
				this.ReselectAnyPreviouslySelectedZones();
				String thumbnailFolder = this.LoadThumbnailFolderFromStorage();
				// The first snapshot's key is used only for the example name in the dialog. Design
				// Lobby and zone Ticker give Lobby_Ticker.png. With no snapshots the key is null,
				// giving Lobby_.png.
				String zoneTag = _thumbnailSnapShots.FirstOrDefault().Key;
                zoneTag = String.Format("{0}_{1}.png", CurrentDesign.DisplayName, zoneTag);
				TelvidorFolderBrowser folderBrowser = new TelvidorFolderBrowser(System.Windows.Application.Current.MainWindow)
				{
					Title = Properties.Resources.SaveThumbnails,
					Description = Properties.Resources.ThumbnailDescription,
                    DescriptionExample = String.Format(Properties.Resources.ThumbnailDescriptionExample, zoneTag),
					InitialFolder = thumbnailFolder
				};
				var dialogResult = folderBrowser.ShowDialog();
				if (dialogResult != null && dialogResult.Value)
				{
					thumbnailFolder = folderBrowser.SelectedFolder;
					// On confirm the snapshots are written with the design name as prefix and the
					// folder is stored. On cancel they are cleared, so none carry over to the next
					// run.
					this.WriteSnapShotsToUserSelectedDestination(thumbnailFolder, this._currentDesign.DisplayName);
					this.SaveThumbnailFolderToStorage(thumbnailFolder);
				}
                else
                {
                    ClearThumbnailSnapShots();
                }
				// The work lists exist only while this call runs and are dropped here.
				_thumbnailZonesToProcess.Clear();
				_thumbnailZonesToProcess = null;
				_thumbnailZonesToReselect.Clear();
				_thumbnailZonesToReselect = null;
			}
			finally
			{
				this._currentDesign.IgnoreModifications = false;
			}
		}
        /// <summary>
        /// Removes the first entry again and again until the dictionary is empty. A null dictionary
        /// is left alone.
        /// </summary>
        private static void ClearThumbnailSnapShots()
        {
            while (_thumbnailSnapShots != null && _thumbnailSnapShots.Count > 0)
            {
                _thumbnailSnapShots.Remove(_thumbnailSnapShots.FirstOrDefault().Key);
            }
        }
		/// <summary>
		/// Copies changes in the design surface's selection into _selectedZones. It is skipped
		/// while _selectionUpdateFromMainList is set, so updates don't bounce between the two
		/// lists. _selectionUpdateFromDesigner stays set during the copy so other handlers can tell
		/// where the change came from, and the finally block resets it.
		/// </summary>
		private void Designer_SelectedZones_CollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
		{
			if (!this._selectionUpdateFromMainList)
			{
				try
				{
					this._selectionUpdateFromDesigner = true;
					switch (e.Action)
					{
						case NotifyCollectionChangedAction.Add:
						{
							// OfType drops any item that is not a BaseZone.
							this._selectedZones.AddRange(e.NewItems.OfType<BaseZone>());
							break;
						}
						case NotifyCollectionChangedAction.Remove:
						{
							this._selectedZones.RemoveRange(e.OldItems.OfType<BaseZone>());
							break;
						}
						case NotifyCollectionChangedAction.Replace:
						{
							this._selectedZones.RemoveRange(e.OldItems.OfType<BaseZone>());
							this._selectedZones.AddRange(e.NewItems.OfType<BaseZone>());
							break;
						}
						case NotifyCollectionChangedAction.Move:
						{
							// Order is not mirrored, so Move leaves _selectedZones untouched.
							break;
						}
						case NotifyCollectionChangedAction.Reset:
						{
							// Reset carries no item lists, so the mirror is rebuilt from the
							// designer's full selection.
							this._selectedZones.Clear();
							this._selectedZones.AddRange(this._currentDesign.SelectedZones);
							break;
						}
						default:
						{
							break;
						}
					}
				}
				finally
				{
					this._selectionUpdateFromDesigner = false;
				}
			}
		}

		/// <summary>
		/// Saves the clock time, renders one image per zone keyed by zone name, then puts the clock
		/// back.
		/// </summary>
		private void GenerateZoneSnapshots()
		{
			TimeSpan currentTime = this.ClockController.CurrentTime;
			foreach (BaseZone baseZone in this._thumbnailZonesToProcess)
			{
                try
                {
                    // A hidden zone gets the clock moved to one second past its begin time,
                    // followed by a 200 ms pause that blocks the calling thread. A begin time of
                    // 00:00:10 moves the clock to 00:00:11. Zones still hidden after that get no
                    // image.
                    if (!baseZone.IsVisible)
                    {
                        this.ClockController.PositionClock(baseZone.BeginTime.Add(new TimeSpan(0, 0, 0, 1)));
                        System.Threading.Thread.Sleep(200);
                    }
                    if (baseZone.IsVisible)
                    {
                        // Snapshot state is captured, the zone is added to the surface selection,
                        // and the whole root container is rendered at its size cut to whole
                        // numbers.
                        this._thumbnailZoneStates = this.BeginThumbnailSnapshot(baseZone);
                        this._currentDesign.DesignSurface.AddZoneSelection(baseZone);
                        _thumbnailSnapShots.Add(baseZone.Name, this._currentDesign.RootContainer.CreateThumbnail(new Size((Int32)this._currentDesign.RootContainer.Width, (Int32)this._currentDesign.RootContainer.Height)));
                    }
                } 
                finally
                {
                    // Runs for every zone, including those skipped, with whatever
                    // _thumbnailZoneStates currently holds.
                    this.EndThumbnailSnapshot(this._thumbnailZoneStates);
                }
			}
			this.ClockController.PositionClock(currentTime);
		}
		//
		// Summary:
		//     This method returns the Quick Link image thumbnail size
		//
		// Parameters:
		//   width:
		//     the current width of the layout
		//
		//   height:
		//     the current height of the layout
		private static Size GetQuickLinkThumnailSize(Int32 width, Int32 height)
		{
			// Returns 302x170 every time, and width and height do not affect the result.
			Size thumbnailSize = new Size(302, 170);
			return thumbnailSize;
		}
		//
		// Summary:
		//     This method builds a list of zones that are selected or children zones to be snapped.
		//     It also determines the zones to be re-selected as part of the snapshot operation.
		private void GetZoneThumbnailsToProcess()
		{
			// A selected container is reselected later, but its direct children are snapped
			// instead of the container itself. Other zones are both snapped and reselected.
			// Selecting container A (holding B and C) and zone D snaps B, C and D and reselects A
			// and D. Children that are containers are not expanded further.
			foreach (BaseZone baseZone in _selectedZones)
			{
				if (baseZone is ContainerZone)
				{
					_thumbnailZonesToReselect.Add(baseZone);
					// Copies the children into an array first, so the loop does not walk the live
					// Children collection.
					BaseZone[] children = (baseZone as ContainerZone).Children.ToArray<BaseZone>();
					foreach (BaseZone child in children)
					{
						_thumbnailZonesToProcess.Add(child);
					}
				} 
				else 
				{
					_thumbnailZonesToProcess.Add(baseZone);
					_thumbnailZonesToReselect.Add(baseZone);
				}
			}
		}
		//
		// Summary:
		//     This method gets the thumbnail directory stored in the backbone data repository
		//     for future use.
		private String LoadThumbnailFolderFromStorage()
		{
			// Looks up the stored folder by _thumbnailFolderStr. A missing item gives an empty
			// string, and a value that is not a string gives null through the as cast.
			BackboneDataItem jPEGFolder = LocalBackboneServer.Private.FindItem(_thumbnailFolderStr);
			if (jPEGFolder != null)
			{
				return jPEGFolder.Value as String;
			}
			return String.Empty;
		}
	}
}

/*
 * Holds the state a studio start page binds to, as WPF dependency properties: service and licence
 * status flags, data pipe connection states and ports, recent and getting-started items, button
 * collections and two news feed documents. Other code fills these values, and bindings are updated
 * through the dependency property system rather than through INotifyPropertyChanged. Because the
 * class derives from DependencyObject, its properties can be read and set only on the thread that
 * created the instance. The constructor puts a placeholder news document into both feed
 * properties, and the two static helpers build placeholder and failure documents with identical
 * formatting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Documents;
using Daltemex.Backbone;
using Daltemex.Common;
using Daltemex.Studio.Properties;
using Daltemex.Studio.RecentItems;
using Daltemex.Studio.SimplifiedUi;
using static Daltemex.Studio.SimplifiedUi.SimplifiedUiCommands;
using DataPointer = Daltemex.Data.BackboneDataPointer;
using DataPipeConnectionStatus = Daltemex.Common.DataPipeConnectionStatus;
using CommandId = Daltemex.Studio.SimplifiedUi.SimplifiedUiCommands.CommandId;

namespace Daltemex.Studio
{
	public sealed class StudioPageViewModel : DependencyObject
	{
		/// <summary>
		/// Each registration gives the name used in bindings, which must match the CLR wrapper
		/// below it; the metadata default is what the getter returns until the property is set.
		/// </summary>
		public static readonly DependencyProperty CommunicationsPortProperty =
			DependencyProperty.Register("CommunicationsPort", typeof(string), typeof(StudioPageViewModel),
			                            new UIPropertyMetadata(null));
		/// <summary>
		/// The bool? status properties default to null, so a binding sees three states: null until
		/// a value is set, then true or false.
		/// </summary>
		public static readonly DependencyProperty DataServerStatusProperty =
			DependencyProperty.Register("DataServerStatus", typeof(bool?), typeof(StudioPageViewModel),
			                            new UIPropertyMetadata(null));
		public static readonly DependencyProperty DedicatedDataPipePortProperty =
			DependencyProperty.Register("DedicatedDataPipePort", typeof(string), typeof(StudioPageViewModel),
			                            new UIPropertyMetadata(null));
		public static readonly DependencyProperty SqlServerStatusProperty =
			DependencyProperty.Register("SqlServerStatus", typeof(bool?), typeof(StudioPageViewModel),
			                            new UIPropertyMetadata(null));
		public static readonly DependencyProperty FileCacheStatusProperty =
			DependencyProperty.Register("FileCacheStatus", typeof(bool?), typeof(StudioPageViewModel),
			                            new UIPropertyMetadata(null));
		public static readonly DependencyProperty GettingStartedItemsProperty =
			DependencyProperty.Register("GettingStartedItems", typeof(IEnumerable), typeof(StudioPageViewModel),
			                            new UIPropertyMetadata(null));
		/// <summary>
		/// The connection status properties default to NotUsing rather than null because their
		/// getters unbox to a non-nullable enum, and unboxing null there would throw.
		/// </summary>
		public static readonly DependencyProperty GlobalDataPipeStatusProperty =
			DependencyProperty.Register("GlobalDataPipeStatus", typeof(DataPipeConnectionStatus), typeof(StudioPageViewModel),
			                            new UIPropertyMetadata(DataPipeConnectionStatus.NotUsing));
		public static readonly DependencyProperty HomePageButtonsProperty =
			DependencyProperty.Register("HomePageButtons", typeof(ObservableCollection<CommandId>),
			                            typeof(StudioPageViewModel), new UIPropertyMetadata(null));
		public static readonly DependencyProperty LicenseStatusProperty =
			DependencyProperty.Register("LicenseStatus", typeof(bool?), typeof(StudioPageViewModel),
			                            new UIPropertyMetadata(null));
		public static readonly DependencyProperty PermissionStatusProperty =
			DependencyProperty.Register("PermissionStatus", typeof(bool?), typeof(StudioPageViewModel),
			                            new UIPropertyMetadata(null));
		public static readonly DependencyProperty LocalDataPipeStatusProperty =
			DependencyProperty.Register("LocalDataPipeStatus", typeof(DataPipeConnectionStatus), typeof(StudioPageViewModel),
			                            new UIPropertyMetadata(DataPipeConnectionStatus.NotUsing));
		public static readonly DependencyProperty RecentItemsProperty =
			DependencyProperty.Register("RecentItems", typeof(IEnumerable<RecentItem>), typeof(StudioPageViewModel),
			                            new UIPropertyMetadata(null));
		/// <summary>
		/// DateTime.Now is read once, when the static fields are initialised, so every instance
		/// that never sets RSSFeedDate reports that same moment rather than its own creation time.
		/// </summary>
		public static readonly DependencyProperty RSSFeedDateProperty =
			DependencyProperty.Register("RSSFeedDate", typeof(DateTime), typeof(StudioPageViewModel),
			                            new UIPropertyMetadata(DateTime.Now));
		/// <summary>
		/// There are two feed document properties, and a FlowDocument can have only one parent in
		/// the element tree, so each view bound to one of them needs its own instance.
		/// </summary>
		public static readonly DependencyProperty RSSFeedDocumentProperty =
			DependencyProperty.Register("RSSFeedDocument", typeof(FlowDocument), typeof(StudioPageViewModel),
			                            new UIPropertyMetadata(null));
		public static readonly DependencyProperty RSSFeedDocumentClassicProperty =
			DependencyProperty.Register("RSSFeedDocumentClassic", typeof(FlowDocument), typeof(StudioPageViewModel),
			                            new UIPropertyMetadata(null));
		public static readonly DependencyProperty SimplifiedUiButtonsProperty =
			DependencyProperty.Register("SimplifiedUiButtons", typeof(ObservableCollection<ImageButtonWithCaption>),
			                            typeof(StudioPageViewModel), new UIPropertyMetadata(null));
		public static readonly DependencyProperty UsingDedicatedDataPipeProperty =
			DependencyProperty.Register("UsingDedicatedDataPipe", typeof(DataPipeConnectionStatus), typeof(StudioPageViewModel),
			                            new UIPropertyMetadata(DataPipeConnectionStatus.NotUsing));
		public static readonly DependencyProperty UsePlayerIdProperty =
			DependencyProperty.Register("UsePlayerId", typeof(bool?), typeof(StudioPageViewModel),
			                            new UIPropertyMetadata(null));
		public static readonly DependencyProperty UsePassphraseProperty =
			DependencyProperty.Register("UsePassphrase", typeof(bool?), typeof(StudioPageViewModel),
			                            new UIPropertyMetadata(null));

		/// <summary>
		/// Calls the factory twice so each feed property starts with its own document showing the
		/// updating-news text, until the properties are set again.
		/// </summary>
		public StudioPageViewModel()
		{
			RSSFeedDocument = GetUpdatingNewsFlowDocument();
			RSSFeedDocumentClassic = GetUpdatingNewsFlowDocument();
		}

		public string CommunicationsPort
		{
			// Uses as rather than a cast, so any non-string value yields null instead of throwing.
			get { return GetValue(CommunicationsPortProperty) as string; }
			set { SetValue(CommunicationsPortProperty, value); }
		}

		public bool? DataServerStatus
		{
			// Casting the boxed value to bool? succeeds for null as well as for true and false.
			get { return (bool?)GetValue(DataServerStatusProperty); }
			set { SetValue(DataServerStatusProperty, value); }
		}

		public bool? SqlServerStatus
		{
			get { return (bool?)GetValue(SqlServerStatusProperty); }
			set { SetValue(SqlServerStatusProperty, value); }
		}

		public bool? FileCacheStatus
		{
			get { return (bool?)GetValue(FileCacheStatusProperty); }
			set { SetValue(FileCacheStatusProperty, value); }
		}

		public string DedicatedDataPipePort
		{
			get { return GetValue(DedicatedDataPipePortProperty) as string; }
			set { SetValue(DedicatedDataPipePortProperty, value); }
		}

		public IEnumerable GettingStartedItems
		{
			// Typed only as IEnumerable, so any sequence, a plain array included, can be assigned.
			get { return (IEnumerable)GetValue(GettingStartedItemsProperty); }
			set { SetValue(GettingStartedItemsProperty, value); }
		}

		public DataPipeConnectionStatus GlobalDataPipeStatus
		{
			get { return (DataPipeConnectionStatus)GetValue(GlobalDataPipeStatusProperty); }
			set { SetValue(GlobalDataPipeStatusProperty, value); }
		}

		/// <summary>
		/// Replacing the collection notifies bindings through the dependency property; adding or
		/// removing CommandId entries in the existing collection notifies them through the
		/// collection's own change events instead.
		/// </summary>
		public ObservableCollection<CommandId> HomePageButtons
		{
			get { return (ObservableCollection<CommandId>)GetValue(HomePageButtonsProperty); }
			set { SetValue(HomePageButtonsProperty, value); }
		}

		public bool? LicenseStatus
		{
			get { return (bool?)GetValue(LicenseStatusProperty); }
			set { SetValue(LicenseStatusProperty, value); }
		}

		public bool? PermissionStatus
		{
			get { return (bool?)GetValue(PermissionStatusProperty); }
			set { SetValue(PermissionStatusProperty, value); }
		}

		public bool? UsePlayerId
		{
			get { return (bool?)GetValue(UsePlayerIdProperty); }
			set { SetValue(UsePlayerIdProperty, value); }
		}

		public bool? UsePassphrase
		{
			get { return (bool?)GetValue(UsePassphraseProperty); }
			set { SetValue(UsePassphraseProperty, value); }
		}

		public DataPipeConnectionStatus LocalDataPipeStatus
		{
			get { return (DataPipeConnectionStatus)GetValue(LocalDataPipeStatusProperty); }
			set { SetValue(LocalDataPipeStatusProperty, value); }
		}

		public IEnumerable<RecentItem> RecentItems
		{
			// The cast succeeds on null, which is the default, so readers must handle an unset
			// list.
			get { return (IEnumerable<RecentItem>)GetValue(RecentItemsProperty); }
			set { SetValue(RecentItemsProperty, value); }
		}

		public DateTime RSSFeedDate
		{
			get { return (DateTime)GetValue(RSSFeedDateProperty); }
			set { SetValue(RSSFeedDateProperty, value); }
		}

		public FlowDocument RSSFeedDocument
		{
			get { return (FlowDocument)GetValue(RSSFeedDocumentProperty); }
			set { SetValue(RSSFeedDocumentProperty, value); }
		}

		public FlowDocument RSSFeedDocumentClassic
		{
			get { return (FlowDocument)GetValue(RSSFeedDocumentClassicProperty); }
			set { SetValue(RSSFeedDocumentClassicProperty, value); }
		}

		public ObservableCollection<ImageButtonWithCaption> SimplifiedUiButtons
		{
			get { return (ObservableCollection<ImageButtonWithCaption>)GetValue(SimplifiedUiButtonsProperty); }
			set { SetValue(SimplifiedUiButtonsProperty, value); }
		}

		public DataPipeConnectionStatus UsingDedicatedDataPipe
		{
			get { return (DataPipeConnectionStatus)GetValue(UsingDedicatedDataPipeProperty); }
			set { SetValue(UsingDedicatedDataPipeProperty, value); }
		}

		/// <summary>
		/// Returns a new document on every call, so calling it twice can fill both feed properties;
		/// the resource text is set in 12-unit Segoe UI with 10 units of padding on every side.
		/// </summary>
		public static FlowDocument GetFailedNewsFlowDocument()
		{
			return new FlowDocument(new Paragraph(new Run(StudioPageResources.NewsDownloadFailed)))
			       	{
			       		FontFamily = new System.Windows.Media.FontFamily("Segoe UI"),
			       		FontSize = 12,
			       		PagePadding = new Thickness(10)
			       	};
		}

		/// <summary>
		/// Same formatting as the failure document, so swapping one for the other changes only the
		/// message text.
		/// </summary>
		public static FlowDocument GetUpdatingNewsFlowDocument()
		{
			return new FlowDocument(new Paragraph(new Run(StudioPageResources.UpdatingNews)))
			       	{
			       		FontFamily = new System.Windows.Media.FontFamily("Segoe UI"),
			       		FontSize = 12,
			       		PagePadding = new Thickness(10)
			       	};
		}
	}
}

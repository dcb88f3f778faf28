/*
 * Drives a status window that lists, in a list box, the progress of getting a license updated
 * through a backbone connection. The constructor wires four connection events, creates three
 * one-shot timers and calls Startup. Each step arms the next: the alias event starts the
 * data-server timer, and the data-server event starts the license timer and requests the update.
 * Every handler reaches the controls through Dispatcher.Invoke. Each timer fires once, lists a
 * failure if its matching static flag is still false, and nulls its field. If no successful update
 * is reported within 45 seconds, each parsed server alias is tried through the Studio instead.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using Daltemex.Backbone.Service;

namespace Daltemex.LicensingCallHome
{
	///<summary>
	///Interaction logic for LicensingCallHomeMain.xaml
	///</summary>
	public partial class CallHomeMain : Window
	{
		#region Connection Messages
		/// <summary>
		/// Result lines start with spaces so they appear indented under the "Making..." or
		/// "Attempting..." line before them; ListBoxEntries maps each StatusCodes value to one of
		/// these strings.
		/// </summary>
		private const string				ConnectedToAgent								= "    Connected to Moxie Agent";
		private const string				MakingAgentConnection						    = "Making a connection to Moxie Agent...";

		private const string				MakingServerConnection							= "Making a connection to Moxie Data Server";
		private const string				ConnectedToDS									= "    Connected to Moxie Data Server";
		private const string				FailedToConnectToDS								= "    Failed to connect to Moxie Data Server";

		private const string                UpdatingLicenseViaDS							= "Attempting to update license via Moxie Data Server...";
		private const string                SuccessfullyUpdatedLicenseViaDS					= "    Successfully updated license via Moxie Data Server";
		private const string                FailedToUpdateLicenseViaDS					    = "    Failed to update license via Moxie Data Server";

		private const string				AttemptingToUpdateLicenseViaStudio				= "Attempting to update license via Moxie Studio...";
		private const string				SuccessfullyUpdatedLicenseViaStudio				= "    Successfully updated license via Moxie Studio";
		private const string				FailedToUpdateLicenseViaStudio					= "    Failed to update license via Moxie Studio";
		
		private const string                CouldNotUpdateLicense							= "Your license could not be updated. Check that you have a connection to the Internet and check your Proxy Settings.";

		private const string				FailedToConnectToAgent							= "   Failed to connect to Moxie Agent. Make sure your Moxie Agent is running.";
		private const string				SwitchToLocalRequest							= "Switching to local request, please wait...";
		#endregion

		#region Private variables
		/// <summary>
		/// Created in the constructor and kept until the Closing handler unsubscribes from it and
		/// disposes it.
		/// </summary>
		private TelvidorBackboneConnection			_Connection;
		private DispatcherTimer					_AgentConnectionTimer;
		/// <summary>
		/// The three flags are static, so every CallHomeMain instance shares them, and they start
		/// false; each is set by an event handler and read by the matching timer's Tick.
		/// </summary>
		private static Boolean					IsConnectedToAgent;
		private DispatcherTimer					_DSConnectionTimer;
		private static Boolean					IsConnectedToDS;
		private DispatcherTimer					_DSUpdateLicenseTimer;
		private static Boolean					IsLicenseUpdated;
		#endregion

		#region Delegates
		/// <summary>
		/// Both delegates let a lambda be passed to Dispatcher.Invoke together with one argument,
		/// which the dispatcher hands back as the lambda's parameter.
		/// </summary>
		private delegate void ActionAlias(List<String> servers);
		private delegate void UpdateConnectionStatus(StatusCodes statusCodes);
		#endregion

		public CallHomeMain()
		{
			InitializeComponent();
			_ButtonClose.Click += new RoutedEventHandler(_ButtonClose_Click);
			this.Loaded += new RoutedEventHandler(CallHomeMain_Loaded);
			Closing += new System.ComponentModel.CancelEventHandler(LicensingCallHomeMain_Closing);

			//Initialize timers
			InitializeAgentConnectionTimer();
			// These two timers are only created here; the alias and data-server events start them
			// later, whereas the agent timer starts at once.
			InitializeDSConnectionTimer();
			InitializeDsLicenseTimer();

			this._Connection = new TelvidorBackboneConnection();
			this._Connection.ConnectEventHandler += new TelvidorBackboneConnection.OnConnect(this._Connection_ConnectEventHandler);
			this._Connection.AliasEventHandler += new TelvidorBackboneConnection.AliasDelegate(this._Connection_AliasEventHandler);
			this._Connection.DataServerConnectedEventHandler += new TelvidorBackboneConnection.DataServerConnectedDelegate(_Connection_DataServerConnectedEventHandler);
			this._Connection.UpdatedLicenseResponseEventHandler += new TelvidorBackboneConnection.UpdatedLicenseResponseDelegate(_Connection_UpdatedLicenseResponseEventHandler);

			//Add status messages to listbox
			ListBoxEntries(StatusCodes.MakingAgentConnection);
			// The handlers are attached before Startup so events raised during or after it reach
			// them; Startup sits between the two status lines, so the agent line is listed before
			// the server line.
			this._Connection.Startup();
			ListBoxEntries(StatusCodes.MakingServerConnection);
		}

		#region Timers with Events
		private void InitializeDsLicenseTimer()
		{
			this._DSUpdateLicenseTimer = new DispatcherTimer();
			// The 45 seconds count from the data-server connect event: connected at 5 s means the
			// Studio fallback is decided at 50 s.
			this._DSUpdateLicenseTimer.Interval = new TimeSpan(0, 0, 45);
			this._DSUpdateLicenseTimer.Tick += _DSUpdateLicenseTimer_Tick;
		}

		private void _DSUpdateLicenseTimer_Tick(object sender, EventArgs e)
		{
			// Stopping first makes the timer fire only once; the field is nulled at the end so the
			// close button skips it.
			this._DSUpdateLicenseTimer.Stop();

			if (!IsLicenseUpdated)
			{
				// Invoke runs the lambda synchronously with AttemptingToUpdateLicenseViaStudio as
				// s, so that heading is listed before any per-server result.
				_ListBoxStatus.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new UpdateConnectionStatus(s => {
					ListBoxEntries(s);

					for (int i = 0; i < _Connection.ListOfServerAliases.Count; i++)
					{
						String server = String.Empty;
						String alias = String.Empty;

						// server and alias both start empty, so an entry that ParseOutConnection
						// leaves without either part is skipped by the check below.
						this._Connection.AliasHelper.ParseOutConnection(this._Connection.ListOfServerAliases[i], ref server, ref alias);

						if (server != String.Empty && alias != String.Empty)
						{
							// Each alias is tried on its own: three usable aliases can give three
							// result lines, and every failure adds the general advice line after
							// its own failure line.
							if (this._Connection.UpdateLicenseAtStudio(server, alias))
								ListBoxEntries(StatusCodes.SuccessfullyUpdatedLicenseViaStudio);
							else
							{
								ListBoxEntries(StatusCodes.FailedToUpdateLicenseViaStudio);
								ListBoxEntries(StatusCodes.CouldNotUpdateLicense);
							}
						}
					}
				}), StatusCodes.AttemptingToUpdateLicenseViaStudio);
			}

			this._DSUpdateLicenseTimer = null;
		}

		/// <summary>
		/// Only a true reply sets IsLicenseUpdated, which stops the 45-second timer from falling
		/// back to the Studio. A false reply just lists the failure and the switch to a local
		/// request, leaving the fallback to that timer.
		/// </summary>
		private void _Connection_UpdatedLicenseResponseEventHandler(Boolean updated)
		{
			if (!updated)
			{
				_ListBoxStatus.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new UpdateConnectionStatus(s => {
					ListBoxEntries(s);
					ListBoxEntries(StatusCodes.SwitchingToLocalRequest);
				}), StatusCodes.FailedToUpdateLicenseViaDS);
			}
			else
			{
				_ListBoxStatus.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new UpdateConnectionStatus(s => {
					IsLicenseUpdated = true;
					ListBoxEntries(s);
				}), StatusCodes.SuccessfullyUpdatedLicenseViaDS);
			}
		}

		/// <summary>
		/// Setting IsConnectedToDS keeps the 15-second data-server timer from listing a failure.
		/// The license timer is started before the update is requested, so the timeout covers the
		/// whole request.
		/// </summary>
		private void _Connection_DataServerConnectedEventHandler(bool connected)
		{
			IsConnectedToDS = true;

			if (IsConnectedToDS)
			{
				_ListBoxStatus.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new UpdateConnectionStatus(s => {
					this._DSUpdateLicenseTimer.Start();
					
					ListBoxEntries(s);

					// The update is requested with an empty server and alias; the reply comes back
					// through _Connection_UpdatedLicenseResponseEventHandler.
					this._Connection.UpdateLicenseAtDataServer(String.Empty, String.Empty);									
				}), StatusCodes.ConnectedToDS);
			}
		}

		private void InitializeDSConnectionTimer()
		{
			this._DSConnectionTimer = new DispatcherTimer();
			this._DSConnectionTimer.Interval = new TimeSpan(0, 0, 15);
			this._DSConnectionTimer.Tick += _DSConnectionTimer_Tick;
		}

		/// <summary>
		/// Fires once, 15 seconds after the alias list arrives: aliases at 3 s and no data-server
		/// event by 18 s lists the failure.
		/// </summary>
		private void _DSConnectionTimer_Tick(object sender, EventArgs e)
		{
			this._DSConnectionTimer.Stop();

			if (!IsConnectedToDS)
				_ListBoxStatus.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new UpdateConnectionStatus(s => { ListBoxEntries(s); }), StatusCodes.FailedToConnectToDS);

			this._DSConnectionTimer = null;
		}

		/// <summary>
		/// Unlike the other two timers, this one starts during construction, so the agent has 15
		/// seconds from window creation to raise the connect event.
		/// </summary>
		private void InitializeAgentConnectionTimer()
		{
			this._AgentConnectionTimer = new DispatcherTimer();
			this._AgentConnectionTimer.Interval = new TimeSpan(0, 0, 15);
			this._AgentConnectionTimer.Tick += _ConnectionTimer_Tick;
			this._AgentConnectionTimer.Start();
		}

		private void _ConnectionTimer_Tick(object sender, EventArgs e)
		{
			this._AgentConnectionTimer.Stop();

			if (!IsConnectedToAgent)
				_ListBoxStatus.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new UpdateConnectionStatus(s => { ListBoxEntries(s); }), StatusCodes.FailedToConnectToAgent);

			this._AgentConnectionTimer = null;
		}

		/// <summary>
		/// Receiving the server list only starts the 15-second data-server timer on the UI thread;
		/// the Studio fallback later reads the aliases from _Connection.ListOfServerAliases.
		/// </summary>
		private void _Connection_AliasEventHandler(List<String> servers)
		{
			_ListBoxStatus.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ActionAlias((serversInternal) => {
				_DSConnectionTimer.Start();
			}), servers);
		}
		#endregion

		private void CallHomeMain_Loaded(object sender, RoutedEventArgs e)
		{
		}
		
		#region Window Bottons
		/// <summary>
		/// Stops any timer still pending so none ticks after the window closes; timers that already
		/// fired are null and skipped. Close then raises Closing, which releases the connection.
		/// </summary>
		private void _ButtonClose_Click(object sender, RoutedEventArgs e)
        {
			if (_AgentConnectionTimer != null)
			{
				_AgentConnectionTimer.Stop();
				_AgentConnectionTimer = null;
			}

			if (_DSConnectionTimer != null)
			{
				_DSConnectionTimer.Stop();
				_DSConnectionTimer = null;
			}

			if (_DSUpdateLicenseTimer != null)
			{
				_DSUpdateLicenseTimer.Stop();
				_DSUpdateLicenseTimer = null;
			}

			Close();
        }
		#endregion

		/// <summary>
		/// Closing event for the wnd. Clean up the bindings by removing the
		/// events from the referenced object.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void LicensingCallHomeMain_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			//Remove event handlers
			if (this._Connection != null)
			{
				// Removing with new delegate instances works because delegates compare equal when
				// their target and method match.
				this._Connection.ConnectEventHandler -= new TelvidorBackboneConnection.OnConnect(this._Connection_ConnectEventHandler);
				this._Connection.AliasEventHandler -= new TelvidorBackboneConnection.AliasDelegate(this._Connection_AliasEventHandler);
				this._Connection.DataServerConnectedEventHandler -= new TelvidorBackboneConnection.DataServerConnectedDelegate(_Connection_DataServerConnectedEventHandler);
				this._Connection.UpdatedLicenseResponseEventHandler -= new TelvidorBackboneConnection.UpdatedLicenseResponseDelegate(_Connection_UpdatedLicenseResponseEventHandler);

				this._Connection.Dispose();
			}
		}

		/// <summary>
		/// Our callback from the backbone connection signals that
		/// we're all connected and we can update the wnd to show
		/// that you can close it down.
		/// </summary>
		private void _Connection_ConnectEventHandler()
		{
			// SetButton changes controls, so it is sent to the button's dispatcher.
			this._ButtonClose.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(this.SetButton));
		}

		private void SetButton()
		{
			// Set before the agent timer's 15 seconds run out, this keeps that timer from listing
			// its failure message.
			IsConnectedToAgent = true;

			this._ButtonClose.SetValue(IsEnabledProperty, true);

			ListBoxEntries(StatusCodes.ConnectedToAgent);
		}

		#region ListBox Entries
		/// <summary>
		/// Appends the message that matches the code; a code with no case falls to default and adds
		/// nothing.
		/// </summary>
		private void ListBoxEntries(StatusCodes index)
		{
			switch (index)
			{
				default:
					break;
				case StatusCodes.MakingAgentConnection:
					this._ListBoxStatus.Items.Add(MakingAgentConnection);
					break;
				case StatusCodes.ConnectedToAgent:
					this._ListBoxStatus.Items.Add(ConnectedToAgent);
					break;
				case StatusCodes.FailedToConnectToAgent:
					this._ListBoxStatus.Items.Add(FailedToConnectToAgent);
					break;
				case StatusCodes.MakingServerConnection:
					this._ListBoxStatus.Items.Add(MakingServerConnection);
					break;
				case StatusCodes.ConnectedToDS:
					this._ListBoxStatus.Items.Add(ConnectedToDS);
					break;
				case StatusCodes.FailedToConnectToDS:
					this._ListBoxStatus.Items.Add(FailedToConnectToDS);
					break;
				case StatusCodes.UpdatingLicenseViaDS:
					this._ListBoxStatus.Items.Add(UpdatingLicenseViaDS);
					break;
				case StatusCodes.SuccessfullyUpdatedLicenseViaDS:
					this._ListBoxStatus.Items.Add(SuccessfullyUpdatedLicenseViaDS);
					break;
				case StatusCodes.FailedToUpdateLicenseViaDS:
					this._ListBoxStatus.Items.Add(FailedToUpdateLicenseViaDS);
					break;
				case StatusCodes.AttemptingToUpdateLicenseViaStudio:
					this._ListBoxStatus.Items.Add(AttemptingToUpdateLicenseViaStudio);
					break;
				case StatusCodes.SuccessfullyUpdatedLicenseViaStudio:
					this._ListBoxStatus.Items.Add(SuccessfullyUpdatedLicenseViaStudio);
					break;
				case StatusCodes.FailedToUpdateLicenseViaStudio:
					this._ListBoxStatus.Items.Add(FailedToUpdateLicenseViaStudio);
					break;
				case StatusCodes.CouldNotUpdateLicense:
					this._ListBoxStatus.Items.Add(CouldNotUpdateLicense);
					break;
				case StatusCodes.SwitchingToLocalRequest:
					this._ListBoxStatus.Items.Add(SwitchToLocalRequest);
					break;
			}
		}
		#endregion
	}
}

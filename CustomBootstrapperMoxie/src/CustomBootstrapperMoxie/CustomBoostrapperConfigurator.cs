/*
 * Runs the installer's WPF wizard inside a WiX bootstrapper application: Welcome, EULA, component
 * and folder choice, install progress, then Finish. Configure builds the view models and pages,
 * binds their commands, and shows the window. It then blocks in Dispatcher.Run until the window
 * closes. Meanwhile a background task unpacks the bundle to check it and read the MSI bitness.
 * Engine variables, the bitness and the install folder are set along the way, so Plan(Install)
 * runs only after the user has passed through the components page. Background threads change the
 * UI only by posting to the captured dispatcher.
 */
namespace CustomBootstrapperMoxie
{
	using System;
	using System.Windows;
	using System.Windows.Forms;
	using System.Windows.Input;
	using CustomBootstrapperShared;
	using CustomBootstrapperMoxie.Properties;

	using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
	using System.IO;
	using Microsoft.Tools.WindowsInstallerXml;
	using System.Threading.Tasks;
	using System.Diagnostics;
	using System.Threading;
	using System.Windows.Threading;

	public class CustomBoostrapperConfigurator
	{
		#region constants

		/// <summary>
		/// Error code that Bootstrapper_Error checks for, to flag on the progress view model that
		/// elevation failed.
		/// </summary>
		private const int Failedtoelevate = 1602;
		/// <summary>
		/// Threshold compared with ComponentsViewModel.FreeSpace; below it the install is blocked
		/// and a warning shown.
		/// </summary>
		private const double MinimumDiskSpace = 2.0;
		/// <summary>
		/// Process name that IsHelpShown looks for to tell whether a help viewer is already
		/// running.
		/// </summary>
		private const string Helpprocess = "hh";
		private const string DefaultInstallFolder64Bit = @"C:\Program Files\Daltemex";
		/// <summary>
		/// Not readonly because EulaGoNext overwrites it with the 64-bit path when a 32-bit package
		/// runs on a 32-bit OS.
		/// </summary>
		private string DefaultInstallFolder32Bit = @"C:\Program Files (x86)\Daltemex";
		/// <summary>
		/// Filled through a ref argument by IsProgramInstalled when an existing installation is
		/// found.
		/// </summary>
		private string InstallDirectory = string.Empty;

		#endregion constants

		#region fields

		private readonly BootstrapperApplication _BootsrapperApp;
		private readonly Engine _Engine;
		/// <summary>
		/// Path the engine reports for the original bundle executable; ExtractComponentsFromBundle
		/// unpacks it or falls back to its file name.
		/// </summary>
		private string _BundlePath;

		#endregion fields

		#region widnows

		private MainWindow _MainWindow;
		private Welcome _WelcomePage;
		private Eula _EulaPage;
		private Components _ComponentsPage;
		private InstallProgress _InstallProgressPage;
		private Finish _FinishPage;

		#endregion windows

		#region view models

		private MainViewModel _MainViewModel;
		private WelcomeViewModel _WelcomeViewModel;
		private EulaViewModel _EulaViewModel;
		private ComponentsViewModel _ComponentsViewModel;
		private InstallProgressViewModel _InstallProgressViewModel;
		private FinishViewModel _FinishViewModel;
		/// <summary>
		/// Set on the background extraction thread, to "x64" from the file name or to the MSI's
		/// MOXIEBITNESS value, and read later by UpdateValidStatus and the continuation in
		/// Configure.
		/// </summary>
		private string msiBitnessProperty;

		#endregion view models

		public CustomBoostrapperConfigurator(BootstrapperApplication bootstrapperApp)
		{
			this._BootsrapperApp = bootstrapperApp;
			this._Engine = this._BootsrapperApp.Engine;
			// Read once here, before any UI exists.
			this._BundlePath = this._Engine.StringVariables["WixBundleOriginalSource"];

		}

		/// <summary>
		/// UI thread dispatcher, stored so background threads and error handlers can post page
		/// changes back onto it.
		/// </summary>
		public static Dispatcher BootstrapperDispatcher { get; private set; }

		public void Configure()
		{
		
			// Checks the .NET Framework first; if it is too old the user only sees a message and
			// the engine quits before any window is built.
			if (!RegistryDetection.DetectNET461orNewerInstalled())
			{
				MessageBoxResult result = System.Windows.MessageBox.Show(String.Format(CustomBootstrapperMoxie.Properties.Resources.NetFrameworkUpgradeMessage, Environment.NewLine), CustomBootstrapperMoxie.Properties.Resources.NetFrameworkUpgradeTitle, MessageBoxButton.OK);
				if (result == MessageBoxResult.OK)
				{
					_Engine.Quit(0);
					return;
				}
			}

		
			this._Engine.Log(LogLevel.Verbose, "Launching custom Bootstrapper UX");

			// Must be captured on this thread before Dispatcher.Run, because every later
			// BeginInvoke targets it.
			BootstrapperDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
			// The apply step takes its parent window from Application.Current: this is that
			// application, and the first window built becomes its MainWindow.
			new System.Windows.Application();

			// Order matters: pages need the view models as DataContext, and WireSequence needs
			// both to exist.
			this.BuildViewModels();
			this.BuildPages();
			this.WireSequence();

			// Bundle validation runs off the UI thread so the window can show while unpacking
			// proceeds; its result reaches the UI only through UpdateValidStatus.
			Task.Factory.StartNew(() =>
			{
				bool isValid = ExtractComponentsFromBundle();
				UpdateValidStatus(isValid);
			}).ContinueWith((next) => {
				// Runs after the extraction task finishes, whatever it returned, and stops a
				// 64-bit package on a 32-bit OS.
				if (msiBitnessProperty.Equals("x64") && !OSInfo.Is64BitOperatingSystem)
				{
					
						UpdateInvalidInstall();
						MessageBoxResult result = System.Windows.MessageBox.Show(string.Format(CustomBootstrapperMoxie.Properties.Resources.Win32MSI64Message, Environment.NewLine, Environment.NewLine), CustomBootstrapperMoxie.Properties.Resources.NetFrameworkUpgradeTitle, MessageBoxButton.OK);
						if (result == MessageBoxResult.OK)
						{
							_Engine.Quit(0);
						}
				
				}

			});

			this.ShowWelcomePage();

			// Closing the window by any route copies the logs, stops the dispatcher loop started
			// below, and quits the engine.
			this._MainWindow.Closed += (sender, e) =>
			{
				this.CopyLogs();
				CustomBoostrapperConfigurator.BootstrapperDispatcher.InvokeShutdown();
				this._Engine.Quit(0);
			};

		

			this.WireBootstrapperErrorEvent();
			this._MainWindow.Show();
			// Blocks this thread in the message loop until InvokeShutdown is called from the
			// Closed handler.
			System.Windows.Threading.Dispatcher.Run();

		}

		#region exteact components & update valid statue 
		/// <summary>
		/// Returns true when the bundle unpacks and its MSI can be read. As a side effect it sets
		/// msiBitnessProperty and the engine's VC redistributable variables, each set to 0 when
		/// that runtime is already detected and 1 when it is not.
		/// </summary>
		private bool ExtractComponentsFromBundle()
		{
		
			this._Engine.Log(LogLevel.Verbose, "extracting bundle to verify it is not corrupt");
			// When the bundle file is not found at that path, nothing is unpacked: bitness is
			// taken from the file name and the bundle is treated as valid.
			if (!File.Exists(_BundlePath))
			{
				this._Engine.Log(LogLevel.Verbose, "Using Bundle Path: " + _BundlePath);			
				// For example "C:\Setup 64-bit.exe" holds the match at index 9, which is greater
				// than 1, so the x64 MSI is chosen; other names leave the bitness unset here.
				if (_BundlePath.IndexOf("64-bit.exe", StringComparison.OrdinalIgnoreCase) > 1)
				{
					//Bundle has 64 in the name so we use the x64 msi
					msiBitnessProperty = "x64";
					this._Engine.NumericVariables["VCPlusInstall2013"] = (InstalledProgramsDetection.IsRedistributableInstalled("12.", true) ? 0 : 1);
					this._Engine.NumericVariables["VCPlusInstall2019"] = (InstalledProgramsDetection.IsRedistributableInstalled("14.1", false) ? 0 : 1);
					this._Engine.NumericVariables["VCPlusInstall32"] = 0;
				}

				Dispatcher.CurrentDispatcher.Invoke(new Action(() => Thread.Sleep(5000)), System.Windows.Threading.DispatcherPriority.Background);

				return true;
			}

			this._Engine.Log(LogLevel.Verbose, "Bundle Path  " + _BundlePath);

			// Fixed scratch folder under the all-users application data directory; it is deleted
			// again after unbinding.
			string extractDirectoryTemp = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Daltemex\\$MoxieInstaller$\\Bundle";

			try
			{
				// A failure here is only logged; the Unbind call below then reports any real
				// problem.
				if (!Directory.Exists(extractDirectoryTemp))
					Directory.CreateDirectory(extractDirectoryTemp);
			}
			catch (Exception e)
			{
				_Engine.Log(LogLevel.Error, "Could not create bundle extract directory" + extractDirectoryTemp + "\n" + e.Message);
			}

			bool isValid = false;
			Unbinder unbinder = null;
			try
			{
				unbinder = new Unbinder();
				// Unbinding is the validity test: if it throws, the bundle is treated as corrupt
				// and isValid ends up false.
				unbinder.Unbind(this._BundlePath, OutputType.Bundle, extractDirectoryTemp);
				this._Engine.Log(LogLevel.Verbose, "bundle was extracted successfully");
				isValid = true;

			


				// The MSI is expected inside the unpacked attached container under this exact file
				// name; its MOXIEBITNESS property drives the 32-bit or 64-bit choices made later.
				string msiPath = Path.Combine(extractDirectoryTemp, "AttachedContainer", "Daltemex Moxie Setup.msi");

				msiBitnessProperty = MSIPropertyReader.GetMsiPropertyUsingLINQ(msiPath, "MOXIEBITNESS");

				_Engine.Log(LogLevel.Verbose, " msi bitness is " + msiBitnessProperty);
				// Tells the client package which bitness it is, so EulaGoNext can later pick the
				// default folder from it.
				this._MainViewModel.ClientPackage.SetPackageBitness(msiBitnessProperty);

				this._Engine.NumericVariables["VCPlusInstall2013"] = (InstalledProgramsDetection.IsRedistributableInstalled("12.", true) ? 0 : 1);
				this._Engine.NumericVariables["VCPlusInstall2019"] = (InstalledProgramsDetection.IsRedistributableInstalled("14.1", false) ? 0 : 1);
				this._Engine.NumericVariables["VCPlusInstall32"] = 0;
			}
			catch (Exception e)
			{
				this._Engine.Log(LogLevel.Error, "Failed to extract bundle\n" + e.Message);
				isValid = false;
			}
			finally
			{
				//This must be called to clean up temp files created by the unbinder
				//Otherwise, the the temp folder will stay in the users machine forever
				if (unbinder != null)
					unbinder.DeleteTempFiles();
			}

			// Runs whether or not extraction worked, so the scratch folder does not stay behind;
			// failure to delete is only logged.
			try
			{
				if (Directory.Exists(extractDirectoryTemp))
					Directory.Delete(extractDirectoryTemp, true);
			}
			catch (Exception e)
			{
				_Engine.Log(LogLevel.Error, "Could not remove bundle extract directory " + extractDirectoryTemp + "\n" + e.Message);
			}

			return isValid;


		}
		/// <summary>
		/// Posts the validation result to the UI thread. A valid bundle gets its bitness appended
		/// to the version shown, an engine Detect, and the install button in place of the
		/// validation indicator; an invalid one gets a message and the engine quits.
		/// </summary>
		private void UpdateValidStatus(bool isValid)
		{
			// Notify on the dispatcher queue.
			BootstrapperDispatcher.BeginInvoke(new Action(() =>
			{
				if (isValid)
				{
					// For example MSIVersion "2.1" becomes "2.1 64-bit" for x64 and "2.1 32-bit"
					// for any other value.
					string bitness = "x64".Equals(msiBitnessProperty) ? " 64-bit" : " 32-bit";
					this._MainViewModel.MSIVersion += bitness;

					// Detection is started only once the bundle has been validated.
					this._Engine.Detect();
					this._WelcomeViewModel.InstallValidate = Visibility.Hidden;

					this._WelcomeViewModel.InstallVisible = Visibility.Visible;

					this._WelcomeViewModel.StatusLabel = Resources.WelcomeInstallButtonLabel;
				}
				else
				{
					DialogResult retryExtraction = System.Windows.Forms.MessageBox.Show(string.Format(Resources.ExtractMessageBundle, Environment.NewLine, Environment.NewLine), Resources.ExtractMessageBundleTitle, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
					if (retryExtraction == System.Windows.Forms.DialogResult.OK)
					{
						this._Engine.Quit(0);
					
					}
				}
			}));
		}
		#endregion

		/// <summary>
		/// Posted to the UI thread because it is called from the background continuation in
		/// Configure.
		/// </summary>
		private void UpdateInvalidInstall()
		{
		
			BootstrapperDispatcher.BeginInvoke(new Action(() =>
			{
				this._WelcomeViewModel.IsInstallEnabled = false;
			}));
		
		}

		private void WireBootstrapperErrorEvent()
		{
			this._MainViewModel.Bootstrapper.Error += this.Bootstrapper_Error;
		}

		/// <summary>
		/// Handles engine errors raised during the install. It logs the package and code, flags
		/// elevation or main package failures for the progress view, hides the launch option, and
		/// jumps to the Finish page.
		/// </summary>
		private void Bootstrapper_Error(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorEventArgs e)
		{
			this._Engine.Log(LogLevel.Error, "Error is detected");
			string errorMessage = e.PackageId + " failed with error code  " + e.ErrorCode + " " + e.ErrorMessage;

			this._Engine.Log(LogLevel.Error, errorMessage);

			if (e.ErrorCode == Failedtoelevate)
			{
				//User refused to give the custom action permissions to access Windows Installer Runtime
				this._InstallProgressViewModel.IsFailedToElevate = true;
			}

			string packageId = e.PackageId;

			// Only an error from the package whose Id matches the Moxie resource string sets the
			// main install failure flag.
			if (!string.IsNullOrEmpty(packageId) && packageId.Equals(Resources.Moxie, StringComparison.InvariantCultureIgnoreCase))
			{
				this._InstallProgressViewModel.IsMoxieInstallErrorOccured = true;
			}

			string message = string.Format(Resources.InstallationErrorMessage, packageId, this._MainViewModel.ClientPackage.Id, Environment.NewLine);

		

			this._FinishViewModel.LaunchClientVisible = Visibility.Hidden;
		
			// The page switch is posted to the UI dispatcher from a new thread, because the engine
			// raises this event off the UI thread.
			var thread = new Thread(() => BootstrapperDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
			{
				this._MainWindow.PagesHolder.Children.Clear();
				this._MainWindow.PagesHolder.Children.Add(this._FinishPage);
				this._MainViewModel.InstallationInstallState = InstallState.Completed;
				this._MainViewModel.DoneInstallState = InstallState.Present;
				this._MainViewModel.InstallStage = InstallStage.Done;

			})));

			thread.Start();
		}

		/// <summary>
		/// ComponentsViewModel and InstallProgressViewModel take the main view model, so it must be
		/// created first.
		/// </summary>
		private void BuildViewModels()
		{
			this._MainViewModel = new MainViewModel(this._BootsrapperApp);
			this._WelcomeViewModel = new WelcomeViewModel();
			this._EulaViewModel = new EulaViewModel();
			this._ComponentsViewModel = new ComponentsViewModel(this._MainViewModel);
			this._InstallProgressViewModel = new InstallProgressViewModel(this._ComponentsViewModel, this._MainViewModel);
			// When the progress view model reports completion, the wizard moves to the Finish
			// page.
			this._InstallProgressViewModel.InstallationCompleted += this.ProgressViewModelOnInstallationCompleted;
			this._FinishViewModel = new FinishViewModel(this._MainViewModel);
		}

		/// <summary>
		/// Moves to the Finish page and marks the installation step completed, posting through the
		/// UI dispatcher as Bootstrapper_Error does.
		/// </summary>
		private void ProgressViewModelOnInstallationCompleted(object sender, EventArgs eventArgs)
		{
			this._ComponentsViewModel.InstallationCompleted -= this.ProgressViewModelOnInstallationCompleted;

			var finishPageThread = new Thread(() => BootstrapperDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
			{
				this._MainWindow.PagesHolder.Children.Clear();
				this._MainWindow.PagesHolder.Children.Add(this._FinishPage);
				this._MainViewModel.InstallationInstallState = InstallState.Completed;
				this._MainViewModel.DoneInstallState = InstallState.Present;
				this._MainViewModel.InstallStage = InstallStage.Done;

			})));

			finishPageThread.Start();

		}

		private void BuildPages()
		{
			this._MainWindow = new MainWindow
			{
				DataContext = this._MainViewModel,

			};
			this._WelcomePage = new Welcome
			{
				DataContext = this._WelcomeViewModel
			};
			this._EulaPage = new Eula
			{
				DataContext = this._EulaViewModel
			};
			this._ComponentsPage = new Components
			{
				DataContext = this._ComponentsViewModel
			};
			this._InstallProgressPage = new InstallProgress
			{
				DataContext = this._InstallProgressViewModel
			};
			this._FinishPage = new Finish
			{
				DataContext = this._FinishViewModel
			};

			// Assigned again after the initializer; both set the same view model.
			this._MainWindow.DataContext = this._MainViewModel;

		}

		/// <summary>
		/// Attaches each page's Next, Previous and Browse actions to its view model; the Welcome
		/// page has no Previous command.
		/// </summary>
		private void WireSequence()
		{
			//help
			this._MainWindow.CommandBindings.Add(new CommandBinding(ApplicationCommands.Help, this.ExecuteHelp));
		
			this._MainViewModel.HelpCommand = this.BuildHelpCommand();
			this._MainViewModel.MinimizeCommand = this.BuildMinimizeCommand();
			this._MainViewModel.CloseCommand = this.BuildCloseCommand();

			//welcome
			this._WelcomeViewModel.NextCommand = this.BuildWelcomeNextCommand();
			this._WelcomeViewModel.PreviousCommand = null;

			//eula
			this._EulaViewModel.PreviousCommand = this.BuildEulaPreviousCommand();
			this._EulaViewModel.NextCommand = this.BuildEulaNextCommand();

			//components
			this._ComponentsViewModel.PreviousCommand = this.BuildComponentsPreviousCommand();
			this._ComponentsViewModel.NextCommand = this.BuildComponentsNextCommand();
			this._ComponentsViewModel.BrowseCommand = this.BuildComponentsBrowseCommand();

			//Finish
			this._FinishViewModel.FinishCommand = this.BuildFinishCommand();
		}

		private void ExecuteHelp(object sender, ExecutedRoutedEventArgs e)
		{
			//Show help file
			ShowHelp();
		}
	
		
		private ICommand BuildHelpCommand()
		{			
			return new DelegateCommand<object>((s) => ShowHelp(), (s) => CanShowHelp());
		}

		private ICommand BuildMinimizeCommand()
		{
			return new DelegateCommand<object>((s) => Minimize(), (s) => CanMinimize());
		}
		private ICommand BuildCloseCommand()
		{
			return new DelegateCommand<object>((s) => Close(), (s) => CanClose());
		}
		private ICommand BuildWelcomeNextCommand()
		{
			return new DelegateCommand<object>((s) => WelcomeGoNext(), (s) => CanGoToNextPage());
		}

		private ICommand BuildEulaPreviousCommand()
		{
			return new DelegateCommand<object>((s) => EulaGoBack(), (s) => CanGoToPreviousPage());
		}

		private ICommand BuildEulaNextCommand()
		{
			return new DelegateCommand<object>((s) => EulaGoNext(), (s) => CanGoToNextPage());
		}

		private ICommand BuildComponentsPreviousCommand()
		{
			return new DelegateCommand<object>((s) => ComponentsGoBack(), (s) => CanGoToPreviousPage());
		}

		private ICommand BuildComponentsNextCommand()
		{
			return new DelegateCommand<object>((s) => ComponentsGoNext(), (s) => CanGoToNextPage());
		}

		private ICommand BuildComponentsBrowseCommand()
		{
			return new DelegateCommand<object>((s) => ComponentsGoBrowse(), (s) => CanGoBrowse());
		}

		private ICommand BuildFinishCommand()
		{
			return new DelegateCommand<object>((s) => this.Finish(), (s) => this.CanFinish());
		}

		/// <summary>
		/// Every CanExecute predicate here returns true, so enabling and disabling is left to the
		/// view model properties, such as IsInstallEnabled.
		/// </summary>
		private bool CanGoToPreviousPage()
		{
			return true;
		}

		private bool CanGoToNextPage()
		{
			return true;
		}

		private bool CanGoBrowse()
		{
			return true;
		}

		private bool CanShowHelp()
		{
			return true;
		}
		private bool CanMinimize()
		{
			return true;
		}
		private bool CanClose()
		{
			return true;
		}
		private void Minimize()
		{
			this._MainViewModel.WindowState = WindowState.Minimized;
		}

		/// <summary>
		/// Asks for confirmation; on Yes it marks the run as cancelled by the user and goes through
		/// the same shutdown as Finish.
		/// </summary>
		private void Close()
		{
			MessageBoxResult exitResult = System.Windows.MessageBox.Show(Resources.ConfirmExitMessage,
																		 string.Format(Resources.ConfirmExitMessageTitle, string.Empty),
																		 MessageBoxButton.YesNo);
			if (exitResult == MessageBoxResult.Yes)
			{
				this._MainViewModel.IsUserCancelled = true;
				this.CompleteFinalSteps();
			}

		}
		/// <summary>
		/// Opens the package's help file through the shell, but only when no process named by
		/// Helpprocess is running, so one viewer at a time is opened.
		/// </summary>
		private void ShowHelp()
		{
		
				string helpFilePath = this._MainViewModel.ClientPackage.HelpFile;
				if (!string.IsNullOrEmpty(helpFilePath))
				{
					try
					{
						if (!IsHelpShown())
						{
							Thread thread = new Thread(() =>
							{
								// Process.Start runs on the UI dispatcher, so exceptions it throws
								// there are not caught by the surrounding try.
								BootstrapperDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => Process.Start(helpFilePath)));
							});
							thread.Start();
						}

					}
					catch (Exception e)
					{
						this._Engine.Log(LogLevel.Error, "Failed to show help file: " + e.Message);
					}
				}
				else
				{
					this._Engine.Log(LogLevel.Verbose, "There was a problem getting the file path of help file");
				}
		}
		private bool IsHelpShown()
		{
			//Checking if the HH.exe is active
			Process[] pname = Process.GetProcessesByName(Helpprocess);
			if (pname.Length == 0)
				return false;
			else
				return true;
		}

		private void WelcomeGoNext()
		{
			this.ShowEulaPage();
		}

		/// <summary>
		/// Chooses the install folder, switches to the components page, then checks for other
		/// installed products and disk space.
		/// </summary>
		private void EulaGoNext()
		{
			// On a 32-bit OS a 32-bit package uses the same "C:\Program Files\Daltemex" path as
			// the 64-bit default.
			if (!this._MainViewModel.ClientPackage.PackageBitness.Equals("x64"))
			{
				if (!OSInfo.Is64BitOperatingSystem)
					DefaultInstallFolder32Bit = DefaultInstallFolder64Bit;
			}

			this._ComponentsViewModel.InstallFolder = this._MainViewModel.ClientPackage.PackageBitness.Equals("x64") ? DefaultInstallFolder64Bit : DefaultInstallFolder32Bit;

			this._Engine.Log(LogLevel.Verbose, "Checking if daltemex moxie is installed");

			if (InstalledProgramsDetection.IsProgramInstalled("Daltemex Moxie", ref InstallDirectory))
			{
				this._Engine.Log(LogLevel.Verbose, "daltemex moxie is installed at " + InstallDirectory);
				// An existing installation fixes the folder: browsing is disabled and its parent
				// folder is used.
				this._ComponentsViewModel.IsInstallFolderBrowseable = false;
				try
				{
					// Takes the part before the separator that precedes the last "Moxie"; for
					// example "C:\Program Files\Daltemex\Moxie\" becomes "C:\Program
					// Files\Daltemex". Without "Moxie", LastIndexOf returns -1 and Substring
					// throws, which is logged and leaves the default folder.
					this._ComponentsViewModel.InstallFolder = InstallDirectory.Substring(0, InstallDirectory.LastIndexOf("Moxie") - 1);
				}
				catch (Exception ex)
				{
					this._Engine.Log(LogLevel.Error, ex.Message);
				}
			}
			else
			{
				this._Engine.Log(LogLevel.Verbose, "daltemex moxie is not installed");
			}

			// The components page is shown before the checks below, so their warnings appear over
			// it.
			this.ShowComponentsPage();

			// Enum.Parse throws if the package Id is not a MoxieProduct member name.
			MoxieProduct _moxieProduct = (MoxieProduct)Enum.Parse(typeof(MoxieProduct), this._MainViewModel.ClientPackage.Id);

			bool anotherMoxieInstalled = InstalledProgramsDetection.IsAnotherMoxieProductInstalled(_moxieProduct);

			this._ComponentsViewModel.IsAnotherMoxieProductInstalled = anotherMoxieInstalled;

			if (anotherMoxieInstalled)
			{
				this._ComponentsViewModel.MoxieCanBeInstalled = false;

				System.Windows.MessageBox.Show(string.Format(Resources.PreviouslyInstalledMoxieWarning, this._MainViewModel.ClientPackage.Id,
					Environment.NewLine, Environment.NewLine, string.Empty), Resources.PreviouslyInstalledMoxieWarningTitle, MessageBoxButton.OK);
			}
			else if (this._ComponentsViewModel.MoxieCanBeInstalled)
			{
				this.VerifySufficientFreeDiskSpace();
			}
		}

		/// <summary>
		/// Blocks the install and warns when free space is below MinimumDiskSpace; it is run again
		/// after each folder change made with Browse.
		/// </summary>
		private void VerifySufficientFreeDiskSpace()
		{
			if (this._ComponentsViewModel.FreeSpace < MinimumDiskSpace)
			{
				this._ComponentsViewModel.MoxieCanBeInstalled = false;
				System.Windows.MessageBox.Show(string.Format(Resources.InsufficientDiskSpace, Environment.NewLine, MinimumDiskSpace, Environment.NewLine, Environment.NewLine),
					Resources.InsufficientDiskSpaceWarningTitle, MessageBoxButton.OK);
			}
		}

		private void EulaGoBack()
		{
			this.ShowWelcomePage();
		}

		private void ComponentsGoBack()
		{
			this.ShowEulaPage();
		}

		/// <summary>
		/// Passes the chosen folder to the engine and starts planning the install. For example
		/// "C:\Program Files\Daltemex" sets DALTEMEXDIRECTORY to that path and APPLICATIONFOLDER to
		/// "C:\Program Files\Daltemex\Moxie\".
		/// </summary>
		private void ComponentsGoNext()
		{
			this._Engine.NumericVariables["ClientInstall"] = 1;
			this._MainViewModel.ClientPackage.BuildExecutable(this._ComponentsViewModel.InstallFolder);
			this._Engine.StringVariables["DALTEMEXDIRECTORY"] = this._ComponentsViewModel.InstallFolder;
			this._Engine.StringVariables["APPLICATIONFOLDER"] = this._ComponentsViewModel.InstallFolder + "\\Moxie\\";
			// Going back is disabled once the plan has been started.
			this._ComponentsViewModel.IsBackButtonEnabled = false;
			this._Engine.Plan(LaunchAction.Install);

			this.ShowProgressPage();

		}

		private void ComponentsGoBrowse()
		{
			// When an existing installation fixed the folder, browsing only shows a message.
			if (this._ComponentsViewModel.IsInstallFolderBrowseable)
			{
				using (var folderBrowserDialog = new FolderBrowserDialog())
				{
					DialogResult dialogResult = folderBrowserDialog.ShowDialog();
					if (dialogResult == DialogResult.OK)
					{
						this._ComponentsViewModel.InstallFolder = folderBrowserDialog.SelectedPath;
						this.VerifySufficientFreeDiskSpace();
					}
				}
			}
			else
			{
				System.Windows.MessageBox.Show(Resources.InstallFolderISNotBrowsableMessage, string.Format(Resources.InstallFolderISNotBrowsableMessageTitle, this._MainViewModel.ClientPackage.Id));
			}
		}

		/// <summary>
		/// Launches the installed client first if that option was ticked, then shuts everything
		/// down.
		/// </summary>
		private void Finish()
		{
			if (this._FinishViewModel.IsLaunchClient)
			{
				this.LaunchClient();
			}

			this.CompleteFinalSteps();
		}

		/// <summary>
		/// Detaches the error handler first, so later engine errors no longer redirect to the
		/// Finish page. Closing the window also runs the Closed handler from Configure, which
		/// copies the logs again and stops the dispatcher. Any exception during shutdown is
		/// ignored.
		/// </summary>
		private void CompleteFinalSteps()
		{
			this._MainViewModel.Bootstrapper.Error -= this.Bootstrapper_Error;
			this.CopyLogs();
			try
			{
				this._MainWindow.Close();
				this._Engine.Quit(0);
				System.Windows.Application.Current.Shutdown();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Starts the executable path built in ComponentsGoNext; if the file does not exist nothing
		/// happens, and a start failure is only logged.
		/// </summary>
		private void LaunchClient()
		{
			string executable = this._MainViewModel.ClientPackage.Executable;
			if (File.Exists(executable))
			{
				try
				{
					this._Engine.Log(LogLevel.Verbose, "Launch " + executable);
					Process.Start(executable);
				}
				catch (Exception e)
				{
					this._Engine.Log(LogLevel.Error, e.Message);
				}
			}
		}

		/// <summary>
		/// Each entry in Logs names an engine string variable holding a log path. Every existing
		/// file is copied into the package's log directory under the same file name, overwriting,
		/// and per-file failures are logged.
		/// </summary>
		private void CopyLogs()
		{
			try
			{
				this._MainViewModel.Bootstrapper.Engine.Log(LogLevel.Verbose, "Copy log files");

				foreach (string log in this._MainViewModel.Logs)
				{
					if (this._MainViewModel.Bootstrapper.Engine.StringVariables.Contains(log))
					{
						string logPath = this._MainViewModel.Bootstrapper.Engine.StringVariables[log];
						if (File.Exists(logPath))
						{
							try
							{
								FileInfo logFile = new FileInfo(logPath);
								logFile.CopyTo(Path.Combine(this._MainViewModel.ClientPackage.LogDirectory, logFile.Name), true);
							}
							catch (Exception e)
							{
								this._Engine.Log(LogLevel.Error, e.Message);
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}


		private bool CanFinish()
		{
			return true;
		}

		/// <summary>
		/// Each Show method swaps the single child of PagesHolder and updates the step states that
		/// the main window shows.
		/// </summary>
		private void ShowWelcomePage()
		{
			this._MainWindow.PagesHolder.Children.Clear();
			this._MainWindow.PagesHolder.Children.Add(this._WelcomePage);
			this._MainViewModel.WelcomeInstallState = InstallState.Present;
			this._MainViewModel.EulaInstallState = InstallState.NotPresent;
			// The Welcome view model's InstallStage carries the package's background image, not a
			// stage value.
			this._WelcomeViewModel.InstallStage = _MainViewModel.ClientPackage.BackgroundImage;
		}

		private void ShowEulaPage()
		{
			this._MainWindow.PagesHolder.Children.Clear();
			this._MainWindow.PagesHolder.Children.Add(this._EulaPage);
			this._MainViewModel.WelcomeInstallState = InstallState.Completed;
			this._MainViewModel.EulaInstallState = InstallState.Present;
			this._MainViewModel.InstallationInstallState = InstallState.NotPresent;
			this._MainViewModel.InstallStage = InstallStage.Eula;
		}

		private void ShowComponentsPage()
		{
			this._MainWindow.PagesHolder.Children.Clear();
			this._MainWindow.PagesHolder.Children.Add(this._ComponentsPage);
			this._MainViewModel.EulaInstallState = InstallState.Completed;
			this._MainViewModel.ComponentSelectionInstallState = InstallState.Present;
			this._MainViewModel.InstallStage = InstallStage.Install;
		}

		private void ShowProgressPage()
		{
			this._MainWindow.PagesHolder.Children.Clear();
			this._MainWindow.PagesHolder.Children.Add(this._InstallProgressPage);
			this._MainViewModel.ComponentSelectionInstallState = InstallState.Completed;
			this._MainViewModel.InstallationInstallState = InstallState.Present;
			// The install stage stays Install on the progress page, the same value set on the
			// components page.
			this._MainViewModel.InstallStage = InstallStage.Install;
		}
	}
}

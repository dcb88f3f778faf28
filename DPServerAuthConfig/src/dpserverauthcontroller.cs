/*
 * Drives the tool from the UI side. It wires every command on the main view model, loads client
 * records from the repository file into the list, and runs the PowerShell scripts that generate a
 * certificate or remove records. Both script flows follow one pattern: show a ProgressWindow, run
 * a PowershellSession on the thread pool through Task.Run, then marshal the follow-up work back
 * through the progress window's Dispatcher, where the records are reloaded from file. The generate
 * flow runs inside a modal dialog and shares state with it through _lastUsedPassword,
 * _generateCertficateCmd and _generationRunning.
 */
using System;
using System.Windows;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Threading;

using System.Threading.Tasks;
using System.Linq;
using DPServerAuthConfig;
using DPServerAuthConfig.Models;
using DPServerAuthConfig.ViewModel;
using DPServerAuthConfig.Views;
using DPServerAuthConfig.Properties;



namespace DPServerAuthConfig
{
   sealed class DPServerAuthController
    {
        /// <summary>
        /// The records file name is joined onto the chosen storage folder in three places: to
        /// repoint the repository, to pass to the generate script, and to pass to the remove
        /// script.
        /// </summary>
        const string DataPipeServerClientRecordsFileName = "DataPipeServer.ClientListIdentifier";
        const string PowershellGenerateClientCertFileName = "GenerateCertificate.ps1";
        const string PowershellRemoveClientRecordFileName = "RemoveDPSClientRecord.ps1";
        const string CertificateExportFileNameExtension = ".pfx";


        private DPSClientRecordFileRepository _repository;
        private DPSClientRecordsViewModel _recordsViewModel;
        string _lastCertificateExportPath = "";
       
        /// <summary>
        /// Mirrors the dialog's password box through the window's password action. Both the
        /// can-execute check and the generate step read it, and it is cleared once the dialog
        /// closes.
        /// </summary>
        private string _lastUsedPassword;
        /// <summary>
        /// Kept so the background job can raise can-execute changes on the dialog's generate
        /// command. It is only set while that dialog is open.
        /// </summary>
        private DelegateCommand<object> _generateCertficateCmd;
        /// <summary>
        /// Shared by the generate and remove flows, and each run replaces it with a new window.
        /// </summary>
        private ProgressWindow _progress;
        /// <summary>
        /// True from the moment generation starts until it finishes or fails, and it keeps the
        /// generate command disabled in between.
        /// </summary>
        private bool _generationRunning;
        public DPServerAuthController(MainWindow form)
        {
            string storageFilePath = string.Empty;
            _repository = new DPSClientRecordFileRepository(storageFilePath);
            _lastCertificateExportPath = Environment.CurrentDirectory;
            _recordsViewModel = new DPSClientRecordsViewModel()
            {
                StorageFilePath = storageFilePath
            };

            _recordsViewModel.PowershellScriptsPath = Environment.CurrentDirectory;

            // Each command is a lambda that calls back into this controller. Their parameters are
            // ignored.
            _recordsViewModel.SelectStorageFilePathCommand = new DelegateCommand<object>((_) => { ChangeStorageFilePath(_recordsViewModel); });
            _recordsViewModel.SelectPowershellScriptsPathCommand = new DelegateCommand<object>((_) => { Helper.SelectPowershellFilePath(_recordsViewModel); });
            _recordsViewModel.GenerateCertificateCommand = new DelegateCommand<object>((_) => { BeginGenerateCertificateFlow(form); });
            _recordsViewModel.RemoveClientRecordCommand = new DelegateCommand<object>((_) => { RemoveClientRecords(_recordsViewModel); });
            _recordsViewModel.RefreshCommand = new DelegateCommand<object>((_) => { LoadStateFromRepository(); });

            form.DataContext = _recordsViewModel;
            // The main window reports its current selection as a list, which RemoveClientRecords
            // later reads.
            form.SetSelectionChangeAction((IList d) =>
            {
                _recordsViewModel.SelectedRecords = d;
            });

            // The window is shown here, so App only has to call LoadStateFromRepository after
            // constructing the controller.
            form.Show();

        }

        /// <summary>
        /// Rebuilds the record list from the repository file. It runs at startup, on refresh, after
        /// the storage folder changes, after the dialog closes, and after a generate or remove job.
        /// </summary>
        public void LoadStateFromRepository()
        {
            //load saved client records     
            _repository.LoadFile();

            //updates the view-model only after successfull file load
            _recordsViewModel.AllClientRecords.Clear();

            foreach (var nextRecord in _repository.Records)
            {
                // Blank lines in the file are skipped without a message.
                if (string.IsNullOrEmpty(nextRecord)) continue;

                ClientRecordModel convertedRecord = ClientRecordConveter.GetClientRecord(nextRecord);
                // A line the converter cannot parse is reported and skipped, so one bad line does
                // not stop the rest from loading.
                if (convertedRecord == null)
                {
                    MessageBox.Show(string.Format("[{0}] could not be parsed.", nextRecord));
                    continue;
                }
                _recordsViewModel.AllClientRecords.Add(convertedRecord);

            }// foreach
        }

        private void ChangeStorageFilePath(DPSClientRecordsViewModel viewModel)
        {
            Helper.SelectStorageFilePath(viewModel, DataPipeServerClientRecordsFileName);

            // Helper leaves the folder unchanged on cancel, so the repository is only repointed
            // once some folder has been chosen.
            if (string.IsNullOrEmpty(viewModel.StorageFilePath)) return;

            _repository.ChangeFilePath(System.IO.Path.Combine(viewModel.StorageFilePath, DataPipeServerClientRecordsFileName));
            LoadStateFromRepository();
        }

        /// <summary>
        /// Opens the modal dialog for a new certificate with a fresh record and its own commands.
        /// It blocks in ShowDialog until the dialog closes, then tears down the per-dialog state.
        /// </summary>
        private void BeginGenerateCertificateFlow(MainWindow form)
        {
            // A missing generate script stops the flow before any window opens. The check has
            // already shown the message.
            if (PowershellScriptIsMissing(_recordsViewModel.PowershellScriptsPath, PowershellGenerateClientCertFileName)) return;


            var generateForm = new GenerateClientCertificateWindow();

            ClientRecordModel recordData = new ClientRecordModel();
            var viewModel = new ClientRecordViewModel()
            {
                Data = recordData,
                CertificateExportFilePath = _lastCertificateExportPath,
                CloseCommand = new DelegateCommand<object>((_) => { CloseWindow(generateForm); })
            };


            // Whether the command can run depends on both the dialog's view model and the
            // controller's _generationRunning and _lastUsedPassword.
            _generateCertficateCmd = new DelegateCommand<object>((_) => { GenerateCertficate(viewModel, (DPSClientRecordsViewModel)_recordsViewModel); }, (_) => { return CanExecuteGenerateCertificate(viewModel); });
            viewModel.GenerateCertificateCommand = _generateCertficateCmd;

            viewModel.SelectCertificateExportPathCommand = new DelegateCommand<object>((_) => { Helper.SelectExportCertificatePath(viewModel, form, CertificateExportFileNameExtension); }, (_) => { return CanExecuteSelectExportPath(viewModel); });
            viewModel.ClearCommand = new DelegateCommand<object>((_) => { ClearGenerateCertificateFormFields(viewModel, generateForm); }, (_) => { return CanExecuteClearGenerateCertificateForm(viewModel); });


            // The password is not bound to the view model, so every change is pushed into
            // _lastUsedPassword instead.
            generateForm.SetPasswordChangedAction((string p) => { _lastUsedPassword = p; });
            generateForm.DataContext = viewModel;
            generateForm.Owner = form;
            generateForm.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            // ShowDialog returns true only when CloseWindow sets DialogResult. In that case the
            // list is reloaded to pick up the new record.
            var res = generateForm.ShowDialog();
            if (res.HasValue && res.Value == true)
            {
                LoadStateFromRepository();//a new client record is available。 Reload the state
            }
            generateForm.Owner = null;

            // Dropping the commands and the password ensures a later dialog starts with no state
            // left from this one.
            viewModel.GenerateCertificateCommand = null;
            viewModel.CloseCommand = null;
            viewModel.SelectCertificateExportPathCommand = null;
            _generateCertficateCmd = null;
            _lastUsedPassword = null;
        }

        /// <summary>
        /// Empties the record fields, the password box and the date box. Resetting
        /// GenerateCertificateCompleted makes the generate and export-folder commands available
        /// again for another certificate.
        /// </summary>
        private void ClearGenerateCertificateFormFields(ClientRecordViewModel viewmodel, GenerateClientCertificateWindow form)
        {
            viewmodel.Data.FriendlyName = String.Empty;
            viewmodel.Data.Subject = String.Empty;
            viewmodel.Data.Thumbprint = String.Empty;
            viewmodel.Data.AddedBy = String.Empty;
            
            form._password.Clear();
            form._txtAddDate.Clear();

            viewmodel.GenerateCertificateCompleted = false;
            viewmodel.GenVisibility = Visibility.Hidden;
        }

        private bool CanExecuteClearGenerateCertificateForm(ClientRecordViewModel viewmodel)
        {
            return true;
        }
        
        /// <summary>
        /// Validates the form, then runs the generate script in the background. On success it fills
        /// the dialog with the thumbprint, AddedBy and AddedDate of the record the script wrote to
        /// the file.
        /// </summary>
        private void GenerateCertficate(ClientRecordViewModel viewModel, DPSClientRecordsViewModel mainViewModel)
        {

            ClientRecordModel recordToAdd = viewModel.Data;
            //these tests should be performed before executing command
            //anyway test it again
            if (string.IsNullOrEmpty(recordToAdd.FriendlyName))
            {
                MessageBox.Show("Invalid friendly name");
                return;
            }
            if (string.IsNullOrEmpty(recordToAdd.Subject))
            {
                MessageBox.Show("Invalid Subject");
                return;
            }

            if (string.IsNullOrEmpty(_lastUsedPassword))
            {
                MessageBox.Show("Invalid password");
                return;
            }


            // Generation is marked as running and the command is re-queried before the job starts.
            // Because CanExecuteGenerateCertificate returns false while it runs, a second click
            // cannot start another run.
            viewModel.CanExecuteGenerate = false;
            _generationRunning = true;
            _generateCertficateCmd.RaiseCanExecuteChanged();
            _progress = new ProgressWindow();
            _progress.Owner = (Window)Application.Current.MainWindow;
            _progress.ShowProgress("Generating client certificate");

            // The worker writes this value and postGenAction reads it. The continuation only
            // dispatches postGenAction after the task has finished, so the write comes first.
            string lastThumbprint = null;
            Action action = new Action(() =>
            {
                var filePath = System.IO.Path.Combine(mainViewModel.StorageFilePath, DataPipeServerClientRecordsFileName);
                var scriptPath = System.IO.Path.Combine(mainViewModel.PowershellScriptsPath, PowershellGenerateClientCertFileName);
                var commandArgs = PowershellSession.BuildGenerateCommandArguments(viewModel, filePath, _lastUsedPassword);
                var gs = new PowershellSession(scriptPath, commandArgs);
                // Both events are raised from ExecuteCommand after the process exits, which means
                // on the worker thread.
                gs.ErrorOccurred += GenerateSession_ErrorOccurred;
                gs.OutputOccurred += GenerateSession_OutputOccurred;
                lastThumbprint = gs.ExecuteCommand();
            });

            // Runs on the UI thread once the script has succeeded. GenerateCertificateCompleted
            // becomes true, which keeps the generate and export-folder commands disabled until
            // Clear is used.
            Action postGenAction = new Action(() =>
            {
                _progress.StopProgress();
                _progress.Owner = null;
                _generationRunning = false;
                viewModel.GenerateCertificateCompleted = true;
                viewModel.GenVisibility = Visibility.Visible;
                // The reload has to come before the search, so that the newly written record is
                // already in AllClientRecords.
                LoadStateFromRepository();
                //load stats for last generated thumbprint
                foreach (var nextRecord in mainViewModel.AllClientRecords)
                {
                    if (nextRecord.Thumbprint == lastThumbprint)
                    {
                        viewModel.Data.Thumbprint = nextRecord.Thumbprint;
                        viewModel.Data.AddedBy = nextRecord.AddedBy;
                        viewModel.Data.AddedDate = nextRecord.AddedDate;
                    }
                }

            });


            Action<Dispatcher> threadDispatch = new Action<Dispatcher>(d =>
            {
                d.BeginInvoke(DispatcherPriority.Normal, postGenAction);

            });

            // The continuation runs on a thread-pool thread, so all UI work is sent through the
            // progress window's dispatcher.
            Task.Run(action).ContinueWith(r =>
                {
                    // On failure, GenerateCertificateCompleted stays false. Clearing
                    // _generationRunning and re-querying the command lets the user retry, and the
                    // innermost exception's message is shown.
                    if (r.IsFaulted)
                    {
                        _progress.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            _progress.StopProgress();
                            _progress.Owner = null;
                            _generationRunning = false;
                            if (_generateCertficateCmd != null) _generateCertficateCmd.RaiseCanExecuteChanged();
                            MessageBox.Show(r.Exception.GetBaseException().Message, "Error", MessageBoxButton.OK);
                        }));
                        return;
                    }
                    threadDispatch(_progress.Dispatcher);

                }
            );
        }


        /// <summary>
        /// Receives the script's lines that begin with "tool:", with that prefix already removed.
        /// </summary>
        private void GenerateSession_OutputOccurred(object sender, PowershellOutputErrorArgs e)
        {
            MessageBox.Show(e.Errors, "Error", MessageBoxButton.OK);
        }

        /// <summary>
        /// Receives everything the script wrote to standard error. The session has already logged
        /// it to error.log.
        /// </summary>
        private void GenerateSession_ErrorOccurred(object sender, PowershellOutputErrorArgs e)
        {
            MessageBox.Show(e.Errors, "Powershell detected the following errors", MessageBoxButton.OK);
        }

        /// <summary>
        /// Asks for confirmation, then runs the remove script once per selected record in the
        /// background, and reloads the list afterwards.
        /// </summary>
        private void RemoveClientRecords(DPSClientRecordsViewModel mainViewModel)
        {
            string message = Properties.Resources.ConfirmDeleteMessage;
            string caption = Properties.Resources.ConfirmDeleteTitle;
            var result = System.Windows.Forms.MessageBox.Show(message, caption, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning);
            // Only an explicit No stops the removal here.
            if (result == System.Windows.Forms.DialogResult.No)
            {
                return;
            }

            // If nothing has ever been selected, the confirmation is shown but nothing else
            // happens.
            if (_recordsViewModel.SelectedRecords != null)
            {
                if (PowershellScriptIsMissing(_recordsViewModel.PowershellScriptsPath, PowershellRemoveClientRecordFileName)) return;

                var dpsClientRecordsFullFilePath = System.IO.Path.Combine(mainViewModel.StorageFilePath, DataPipeServerClientRecordsFileName);
                var scriptFilePath = System.IO.Path.Combine(mainViewModel.PowershellScriptsPath, PowershellRemoveClientRecordFileName);
                // The selection is copied to an array so that later selection changes cannot
                // affect the background loop.
                var recordsToRemove = _recordsViewModel.SelectedRecords.OfType<ClientRecordModel>().ToArray();
                _progress = new ProgressWindow();
                _progress.Owner = (Window)Application.Current.MainWindow;
                _progress.ShowProgress("Removing records");


                // Records are removed one at a time, and each one starts its own PowerShell
                // process against the same records file.
                Action action = new Action(() =>
               {
                   foreach (var tempRecord in recordsToRemove)
                   {
                       var commandArgs = PowershellSession.BuildRemoveClientRecordCommandArguments(tempRecord, dpsClientRecordsFullFilePath);
                       var gs = new PowershellSession(scriptFilePath, commandArgs);
                       gs.ExecuteCommand();
                   }
               });

                Action postRemoveAction = new Action(() =>
                {
                    LoadStateFromRepository(); //reload the viewmodel
                    _progress.StopProgress();
                });


                Action<Dispatcher> threadDispatch = new Action<Dispatcher>(d =>
                {
                    d.BeginInvoke(DispatcherPriority.Normal, postRemoveAction);

                });

                // The task's outcome is not checked here, so the reload and the progress stop
                // happen whether or not a removal failed.
                Task.Run(action).ContinueWith(r =>
                {
                    threadDispatch(_progress.Dispatcher);

                }
                );
            }


        }

        /// <summary>
        /// Returns false once a certificate has been generated or while a run is in progress.
        /// Otherwise it checks friendly name, subject and password.
        /// </summary>
        private bool CanExecuteGenerateCertificate(ClientRecordViewModel viewModel)
        {
            if (viewModel.GenerateCertificateCompleted)
            {
                return false;
            }
            if (_generationRunning)
            {
                return false;
            }

            // The flag starts as true and each failed check clears it. The result is also stored
            // on the view model as CanExecuteGenerate.
            viewModel.CanExecuteGenerate = true;
            if (string.IsNullOrEmpty(viewModel.Data.FriendlyName))
            {
                viewModel.CanExecuteGenerate = false;
            }
            if (string.IsNullOrEmpty(viewModel.Data.Subject))
            {
                viewModel.CanExecuteGenerate = false;
            }
            if (string.IsNullOrEmpty(_lastUsedPassword))
            {
                viewModel.CanExecuteGenerate = false;
            }


            return viewModel.CanExecuteGenerate;
        }

        private bool CanExecuteSelectExportPath(ClientRecordViewModel viewModel)
        {
            if (viewModel.GenerateCertificateCompleted)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Shows the missing path itself, so callers only need to return when this is true.
        /// </summary>
        private bool PowershellScriptIsMissing(string folderPath, string fileName)
        {
            var filePath = System.IO.Path.Combine(folderPath, fileName);
            if (!System.IO.File.Exists(filePath))
            {
                MessageBox.Show(string.Format("File [{0}] is missing", filePath));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Setting DialogResult to true is what makes ShowDialog in BeginGenerateCertificateFlow
        /// return true.
        /// </summary>
        private void CloseWindow(GenerateClientCertificateWindow w)
        {
            w.DialogResult = true;
            w.Close();
        }
    }
}

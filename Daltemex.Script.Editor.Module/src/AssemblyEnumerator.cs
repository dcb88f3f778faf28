/*
 * Walks a directory tree from a root path supplied by a subclass and reads the assembly name of
 * every DLL it finds into an observable collection that is exposed read-only. Each directory and
 * each DLL raises an event before it is processed. Because files and subdirectories are both
 * handled with Parallel.ForEach, these events fire concurrently on worker threads. When
 * UIDispatcher is set, each add is posted to that dispatcher; otherwise the collection is written
 * directly. Any failure on the root, a subdirectory or a file that is not an assembly is
 * swallowed, so a load reports no errors and just yields fewer names.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Daltemex.Script.Editor.Module
{
    public abstract class AssemblyEnumerator : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private EventHandler<DirectoryEventArgs> _EnumeratingDirectory;
        public event EventHandler<DirectoryEventArgs> EnumeratingDirectory
        {
            add { _EnumeratingDirectory += value; }
            remove { _EnumeratingDirectory -= value; }
        }

        private void OnEnumeratingDirectory(DirectoryInfo directory)
        {
            if (_EnumeratingDirectory != null)
                _EnumeratingDirectory(this, new DirectoryEventArgs(directory));
        }

        private EventHandler<FileEventArgs> _EvaluatingFile;
        public event EventHandler<FileEventArgs> EvaluatingFile
        {
            add { _EvaluatingFile += value; }
            remove { _EvaluatingFile -= value; }
        }

        private void OnEvaluatingFile(FileInfo file)
        {
            if (_EvaluatingFile != null)
                _EvaluatingFile(this, new FileEventArgs(file));
        }

        /// <summary>
        /// The only mutable store; Assemblies wraps it once, so consumers keep seeing later changes
        /// through the same instance.
        /// </summary>
        private readonly ObservableCollection<AssemblyName> _InternalAssemblies = new ObservableCollection<AssemblyName>();
        private ReadOnlyObservableCollection<AssemblyName> _Assemblies;
        public ReadOnlyObservableCollection<AssemblyName> Assemblies
        {
            get { return _Assemblies; }
            private set
            {
                _Assemblies = value;
                OnPropertyChanged("Assemblies");
            }
        }

        protected abstract string RootPath { get; }

        public Dispatcher UIDispatcher { get; set; }

        /// <summary>
        /// Wrapping here makes Assemblies non-null before any load and keeps it the same object
        /// across reloads.
        /// </summary>
        public AssemblyEnumerator()
        {
            Assemblies = new ReadOnlyObservableCollection<AssemblyName>(_InternalAssemblies);
        }
        public void LoadAssemblies()
        {
            // A repeat call starts from an empty list, so its results replace earlier ones rather
            // than being appended to them.
            _InternalAssemblies.Clear();

            try
            {
                // If RootPath does not exist, the directory listing throws, the catch below takes
                // it, and the collection stays empty.
                var root = new DirectoryInfo(RootPath);
                EnumerateDirectory(root);
            }
            catch (Exception)
            {

            }
        }
        private void EnumerateDirectory(DirectoryInfo directory)
        {
            this.OnEnumeratingDirectory(directory);

            //Enumerate DLLs and process
            var dlls = new List<FileInfo>();
            // Only files directly in this directory are listed; deeper levels are reached through
            // the recursion below.
            dlls.AddRange(directory.GetFiles("*.dll"));


            Action<FileInfo> dllAction = (FileInfo dllFile) =>
            {
                OnEvaluatingFile(dllFile);

                try
                {
                    // GetAssemblyName reads the file's metadata without loading it; a native DLL
                    // throws BadImageFormatException, which is caught and the file is skipped.
                    var an = AssemblyName.GetAssemblyName(dllFile.FullName);

                    // The lambda adds the captured an; the argument BeginInvoke passes in is that
                    // same object.
                    Action<AssemblyName> actionInternalAssemblies = (AssemblyName a) =>
                    {
                        _InternalAssemblies.Add(an);
                    };
                    if (this.UIDispatcher != null)
                        UIDispatcher.BeginInvoke(actionInternalAssemblies, an);
                    else
                        _InternalAssemblies.Add(an);
                }
                catch (Exception)
                {

                }
            };
            // Returns only once every file here has been processed, so subdirectories start after
            // this directory's files, though posted adds may still be pending.
            Parallel.ForEach(dlls, dllAction);

            //Enumerate sub directories using Parallel
            Action<DirectoryInfo> directoryAction = (DirectoryInfo subDirectory) =>
            {
                try
                {
                    EnumerateDirectory(subDirectory);
                }
                catch (Exception)
                {
                    ;
                }
            };
            // Each subdirectory is wrapped in its own try, so one unreadable branch, such as one
            // denied access, does not stop its siblings.
            Parallel.ForEach(directory.GetDirectories(), directoryAction);
        }
    }
}

/*
 * Walks the references of an assembly recursively and returns the assembly with its dependencies
 * as a flat list, loading everything into a separate AppDomain. For each reference that loads,
 * ExaminingAssembly fires, followed either by SkippingAssembly with a reason or by AddingAssembly
 * and recursion into that assembly's own references. Subclasses call InternalGetAssemblies and
 * work on the returned array.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace Daltemex.Reflection
{
    public abstract class AssemblyDependencyExtractorBase
    {
        /// <summary>
        /// Set by InternalGetAssemblies and used by every later Load in the walk, so all
        /// dependencies are loaded into the same domain as the starting assembly; each call
        /// replaces it with a new domain.
        /// </summary>
        private AppDomain _CurrentAppDomain;
        
        private EventHandler<AssemblyEventArgs> _ExaminingAssembly;
        public event EventHandler<AssemblyEventArgs> ExaminingAssembly{
            add{this._ExaminingAssembly += value;}
            remove{this._ExaminingAssembly -= value;}
        }
        private void OnExaminingAssembly(Assembly assembly){
            if(this._ExaminingAssembly != null)
                this._ExaminingAssembly(this, new AssemblyEventArgs(assembly));
        }
            
        private EventHandler<AssemblyEventArgs> _AddingAssembly;
        public event EventHandler<AssemblyEventArgs> AddingAssembly{
            add{this._AddingAssembly += value;}
            remove{this._AddingAssembly -= value;}
        }
        private void OnAddingAssembly(Assembly assembly){
            if(this._AddingAssembly != null)
                this._AddingAssembly(this, new AssemblyEventArgs(assembly));
        }
        
        private EventHandler<SkippedAssemblyEventArgs> _SkippingAssembly;
        public event EventHandler<SkippedAssemblyEventArgs> SkippingAssembly{
            add{this._SkippingAssembly += value;}
            remove{this._SkippingAssembly -= value;}
        }
        private void OnSkippingAssembly(Assembly assembly, SkipAssemblyReasons reason){
            if(this._SkippingAssembly != null)
                this._SkippingAssembly(this, new SkippedAssemblyEventArgs(assembly, reason));
        }

        /// <summary>
        /// The starting assembly is loaded by the AssemblyName read from its file, not by path, and
        /// is placed first in the list without raising any event.
        /// </summary>
        protected Assembly[] InternalGetAssemblies(string startingAssemblyPath, bool includeStartingAssembly, bool includeFrameworkAssemblies, bool includeGacAssemblies){
        
            // if app domain is released assemblies won't be available...
            this._CurrentAppDomain = AppDomain.CreateDomain("Blah " + DateTime.Now.ToString());

            FileInfo fileInfo = new FileInfo(startingAssemblyPath);
            AssemblyName assemblyName = AssemblyName.GetAssemblyName(startingAssemblyPath);
            Assembly startingAssembly = this._CurrentAppDomain.Load(assemblyName);

            return this.GetAssemblies(startingAssembly, includeStartingAssembly, includeFrameworkAssemblies, includeGacAssemblies);
        }

        private Assembly[] GetAssemblies(Assembly startingAssembly, bool includeStartingAssembly, bool includeFrameworkAssemblies, bool includeGacAssemblies){
            List<Assembly> assemblyList = new List<Assembly>();

            if(includeStartingAssembly)
                assemblyList.Add(startingAssembly);

            this.AddDependentAssemblies(
                startingAssembly, 
                assemblyList, 
                includeFrameworkAssemblies, 
                includeGacAssemblies);

            return assemblyList.ToArray();
        }

        /// <summary>
        /// Depth-first: an assembly's whole dependency tree is added before its next reference is
        /// examined. The list doubles as the visited set, so a cycle or a shared dependency is
        /// added once, and later encounters raise SkippingAssembly with AssemblyAlreadyExtracted.
        /// References that fail to load are skipped without any event.
        /// </summary>
        private void AddDependentAssemblies(Assembly assembly, List<Assembly> assemblyList, bool includeFrameworkAssemblies, bool includeGacAssemblies)
        {
            AssemblyName[] names = assembly.GetReferencedAssemblies();
            foreach (AssemblyName name in names)
            {
                Assembly dependedAssembly = null;
                try
                {
                    dependedAssembly = this._CurrentAppDomain.Load(name);
                }catch (FileNotFoundException)
                {
                }
                catch (Exception)
                {
                }
				if (dependedAssembly != null)
                {
                    this.OnExaminingAssembly(dependedAssembly);
                    // The checks run in this order, so an assembly already in the list is reported
                    // as already extracted even if it is also a GAC or framework assembly; when
                    // GAC assemblies are excluded, a framework assembly in the GAC is reported as
                    // a GAC assembly.
                    if (assemblyList.Contains(dependedAssembly))
                        this.OnSkippingAssembly(dependedAssembly, SkipAssemblyReasons.AssemblyAlreadyExtracted);
                    else if(!includeGacAssemblies && dependedAssembly.GlobalAssemblyCache)
                        this.OnSkippingAssembly(dependedAssembly, SkipAssemblyReasons.AssemblyIsGacAssembly);
                    else if(!includeFrameworkAssemblies && this.IsFrameworkAssembly(dependedAssembly))
                        this.OnSkippingAssembly(dependedAssembly, SkipAssemblyReasons.AssemblyIsFrameworkAssembly);
                    else{
                        this.OnAddingAssembly(dependedAssembly);
                        assemblyList.Add(dependedAssembly);
                        this.AddDependentAssemblies(dependedAssembly, assemblyList, includeFrameworkAssemblies, includeGacAssemblies);
                    }
                }
            }
        }

        /// <summary>
        /// An assembly counts as a framework assembly when its file lies under the parent of the
        /// registry's .NET Framework InstallRoot, compared without case. If InstallRoot is
        /// X\Microsoft.NET\Framework\, the prefix is X\Microsoft.NET, which also covers sibling
        /// folders such as Framework64.
        /// </summary>
        private bool IsFrameworkAssembly(Assembly assembly){
            FileInfo fileInfo = new FileInfo(Regex.Replace(assembly.CodeBase, "^file:///", ""));
            string regKey = @"Software\Microsoft\.NetFramework";
            RegistryKey net = Registry.LocalMachine.OpenSubKey(regKey, false);
            DirectoryInfo installDir = new DirectoryInfo(net.GetValue("InstallRoot").ToString());
            
            return fileInfo.FullName.ToUpper().StartsWith(installDir.Parent.FullName.ToUpper());
        }
    }
}

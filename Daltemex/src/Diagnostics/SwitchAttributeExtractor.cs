/*
 * Gathers the switch attributes declared by an assembly and by the assemblies it references, using
 * the base class to load the starting assembly and walk its dependencies. Each assembly raises
 * ExtractingSwitches before it is read, and an assembly whose attributes cannot be read is skipped
 * without stopping the rest.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using Daltemex.Reflection;

namespace Daltemex.Diagnostics
{
    public class SwitchAttributeExtractor : AssemblyDependencyExtractorBase
    {
        private EventHandler<AssemblyEventArgs> _ExtractingSwitches;
        public event EventHandler<AssemblyEventArgs> ExtractingSwitches{
            add{this._ExtractingSwitches += value;}
            remove{this._ExtractingSwitches -= value;}
        }
        private void OnExtractingSwitches(Assembly assembly){
            if(this._ExtractingSwitches != null)
                this._ExtractingSwitches(this, new AssemblyEventArgs(assembly));
        }

        /// <summary>
        /// Leaves out framework and GAC assemblies.
        /// </summary>
        public SwitchAttribute[] GetSwitchAttributes(string assemblyPath){
            return this.GetSwitchAttributes(assemblyPath, false, false);
        }

        public SwitchAttribute[] GetSwitchAttributes(string assemblyPath, bool includeFrameworkAssemblies, bool includeGacAssemblies){
            
            // Passing true keeps the starting assembly itself at the front of the list.
            Assembly[] assemblies = this.InternalGetAssemblies(assemblyPath, true, includeFrameworkAssemblies, includeGacAssemblies);
            
            List<SwitchAttribute> switchAttributeList = new List<SwitchAttribute>();

            foreach(Assembly assembly in assemblies){
                try
                {
                    this.OnExtractingSwitches(assembly);
                    SwitchAttribute[] switchAttributes = SwitchAttribute.GetAll(assembly);
                    switchAttributeList.AddRange(switchAttributes);
                }
                catch (Exception)
                {
                }
            }

            return switchAttributeList.ToArray();
        }
    }
}

/*
 * Holds a bootstrapper package's name and PackageState, both fixed at construction, plus a
 * Features list that callers fill in place.
 */
using System;
using System.Collections.Generic;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace CustomBootstrapperMoxie
{
    public class Package
    {
        private List<Feature> _Features;
        private string _Name;
        private PackageState _State;
        private string _Version;

        public List<Feature> Features
        {
            get { return _Features; }
        }

        public string Name
        {
            get { return _Name; }
        }

        public PackageState State
        {
            get { return _State; }
        }

        public string Version
        {
            set { _Version = value; }
        }

        public Package(string name, PackageState state)
        {
            this._Name = name;
            this._State = state;
            // Creating the list here means Features is never null, even for a package with no
            // features.
            this._Features = new List<Feature>();
        }
    }
}

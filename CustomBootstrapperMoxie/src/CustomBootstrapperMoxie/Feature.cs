/*
 * Pairs a feature name, fixed by the constructor, with its bootstrapper FeatureState, which can be
 * reassigned later without any change notification.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace CustomBootstrapperMoxie
{
    public class Feature
    {
        private string _Name;
        private FeatureState _State;

        public string Name
        {
            get { return _Name; }
        }
        public FeatureState State
        {
            get { return _State; }
            set { _State = value; }
        }

        public Feature(string name, FeatureState state)
        {
            this._Name = name;
            this._State = state;

        }
    }
}

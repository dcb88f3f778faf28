/*
 * Wraps an AddInBase and forwards Assembly, Host and Properties straight to it. StudioHost and
 * ModuleProperties keep a typed copy and also push the value into the wrapped add-in.
 */
using Daltemex.Module;
using System.Reflection;

namespace Daltemex.Studio
{
    public class ModuleAddIn : IAddIn
    {
        private ModuleProperties moduleProperties { get; set; }
        private StudioHost studioHost { get; set; }

        public AddInBase AddIn { get; set; }
        public Assembly Assembly { get { return AddIn.Assembly; } set { AddIn.Assembly = value; } }
        /// <summary>
        /// Setting Host or Properties directly changes only the wrapped add-in, so StudioHost and
        /// ModuleProperties keep their earlier values.
        /// </summary>
        public HostBase Host { get { return AddIn.Host; } set { AddIn.Host = value; } }
        public Daltemex.Studio.ModuleProperties ModuleProperties
        {
            get
            {
                return moduleProperties;
            }
            set
            {
                moduleProperties = value;
                AddIn.Properties = value;
            }
        }
        public PropertiesBase Properties { get { return AddIn.Properties; } set { AddIn.Properties = value; } }
        public Daltemex.Studio.StudioHost StudioHost
        {
            get
            {
                return studioHost;
            }
            set
            {
                studioHost = value;
                AddIn.Host = value;
            }
        }

        public ModuleAddIn(AddInBase addIn)
        {
            // Every forwarding property dereferences AddIn, so it must be non-null before any of
            // them is used.
            AddIn = addIn;
        }

        public void Init()
        {
            AddIn.Init();
        }
    }
}

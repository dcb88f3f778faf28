namespace Daltemex.Presentation.Design.Views.Module_Options
{
    using System.ComponentModel;
    using System.Globalization;
    using System.Resources;

    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    public class Resources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    ResourceManager temp = new ResourceManager("Daltemex.Presentation.Design.Views.Module_Options.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string AutoRefreshtimelineList
        {
            get { return ResourceManager.GetString("AutoRefreshtimelineList", resourceCulture); }
        }

        public static string GridColor
        {
            get { return ResourceManager.GetString("GridColor", resourceCulture); }
        }

        public static string GuideColor
        {
            get { return ResourceManager.GetString("GuideColor", resourceCulture); }
        }

        public static string Height
        {
            get { return ResourceManager.GetString("Height", resourceCulture); }
        }

        public static string LineSpacing
        {
            get { return ResourceManager.GetString("LineSpacing", resourceCulture); }
        }

        public static string MediaSetDuration_Always
        {
            get { return ResourceManager.GetString("MediaSetDuration_Always", resourceCulture); }
        }

        public static string MediaSetDuration_Never
        {
            get { return ResourceManager.GetString("MediaSetDuration_Never", resourceCulture); }
        }

        public static string MediaSetDuration_Prompt
        {
            get { return ResourceManager.GetString("MediaSetDuration_Prompt", resourceCulture); }
        }

        public static string MediaSetDurationTitle
        {
            get { return ResourceManager.GetString("MediaSetDurationTitle", resourceCulture); }
        }

        public static string Rulers
        {
            get { return ResourceManager.GetString("Rulers", resourceCulture); }
        }

        public static string ShowGrid
        {
            get { return ResourceManager.GetString("ShowGrid", resourceCulture); }
        }

        public static string ShowRulers
        {
            get { return ResourceManager.GetString("ShowRulers", resourceCulture); }
        }

        public static string ShowSubDivisions
        {
            get { return ResourceManager.GetString("ShowSubDivisions", resourceCulture); }
        }

        public static string Size
        {
            get { return ResourceManager.GetString("Size", resourceCulture); }
        }

        public static string SnapToGrid
        {
            get { return ResourceManager.GetString("SnapToGrid", resourceCulture); }
        }

        public static string SortTimelineListBy
        {
            get { return ResourceManager.GetString("SortTimelineListBy", resourceCulture); }
        }

        public static string SortTimelineListDirection
        {
            get { return ResourceManager.GetString("SortTimelineListDirection", resourceCulture); }
        }

        public static string Width
        {
            get { return ResourceManager.GetString("Width", resourceCulture); }
        }
    }
}

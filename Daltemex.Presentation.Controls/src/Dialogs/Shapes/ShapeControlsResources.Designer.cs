using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace Daltemex.Presentation.Controls.Dialogs.Shapes
{
    /// <summary>
    /// Strongly typed access to the localized shape names.
    /// </summary>
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCode]
    internal class ShapeControlsResources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal ShapeControlsResources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new ResourceManager("Daltemex.Presentation.Controls.Dialogs.Shapes.ShapeControlsResources", typeof(ShapeControlsResources).Assembly);
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string ShapeGroupType_Ellipse
        {
            get { return ResourceManager.GetString("ShapeGroupType_Ellipse", resourceCulture); }
        }

        internal static string ShapeGroupType_Line
        {
            get { return ResourceManager.GetString("ShapeGroupType_Line", resourceCulture); }
        }

        internal static string ShapeGroupType_Rectangle
        {
            get { return ResourceManager.GetString("ShapeGroupType_Rectangle", resourceCulture); }
        }

        internal static string ShapeGroupType_Triangle
        {
            get { return ResourceManager.GetString("ShapeGroupType_Triangle", resourceCulture); }
        }

        internal static string ShapeType_Ellipse
        {
            get { return ResourceManager.GetString("ShapeType_Ellipse", resourceCulture); }
        }

        internal static string ShapeType_Line
        {
            get { return ResourceManager.GetString("ShapeType_Line", resourceCulture); }
        }

        internal static string ShapeType_Rectangle
        {
            get { return ResourceManager.GetString("ShapeType_Rectangle", resourceCulture); }
        }

        internal static string ShapeType_Triangle
        {
            get { return ResourceManager.GetString("ShapeType_Triangle", resourceCulture); }
        }

        internal static string ShapeTypeDescr_Ellipse
        {
            get { return ResourceManager.GetString("ShapeTypeDescr_Ellipse", resourceCulture); }
        }

        internal static string ShapeTypeDescr_Line
        {
            get { return ResourceManager.GetString("ShapeTypeDescr_Line", resourceCulture); }
        }

        internal static string ShapeTypeDescr_Rectangle
        {
            get { return ResourceManager.GetString("ShapeTypeDescr_Rectangle", resourceCulture); }
        }

        internal static string ShapeTypeDescr_Triangle
        {
            get { return ResourceManager.GetString("ShapeTypeDescr_Triangle", resourceCulture); }
        }
    }
}

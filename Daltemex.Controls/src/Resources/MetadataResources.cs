using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace Daltemex.Controls.Resource
{
  /// <summary>
  ///   The texts of the metadata fields ("&lt;field name&gt;") and groups ("Group_&lt;group name&gt;") that
  ///   LocalizedMetadata looks up (Resources/MetadataResources.resx); a name without an entry has no text.
  /// </summary>
  [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
  [DebuggerNonUserCode]
  internal class MetadataResources
  {
    private static System.Resources.ResourceManager resourceMan;

    private static CultureInfo resourceCulture;

    internal MetadataResources()
    {
    }

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    internal static System.Resources.ResourceManager ResourceManager
    {
      get
      {
        if(object.ReferenceEquals(resourceMan, null))
        {
          resourceMan = new System.Resources.ResourceManager("Daltemex.Controls.Resources.MetadataResources", typeof(MetadataResources).Assembly);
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
  }
}

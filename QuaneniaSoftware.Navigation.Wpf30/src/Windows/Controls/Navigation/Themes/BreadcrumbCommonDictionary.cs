namespace QuaneniaSoftware.Windows.Controls.Navigation.Themes
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    
    using QuaneniaSoftware.Windows.Themes;
    
    /// <summary>
    /// Defines common theme resources for the <see cref="Breadcrumb"/> control.
    /// </summary>
    public abstract class BreadcrumbCommonDictionary : BreadcrumbBaseDictionary
    {
    	
    	#region Static Fields
    	
    	private static ComponentResourceKey dropDownArrowGeometryKey;
    	private static ComponentResourceKey themeColorKey;
    	private static ComponentResourceKey comboBoxStyleKey;
    	private static ComponentResourceKey editingButtonStyleKey;
    	
    	#endregion
    	
    	#region Constructors/Destructor
    	
    	/// <summary>
    	/// Creates a new instance of the <c>BreadcrumbCommonDictionary</c> type.
    	/// </summary>
    	protected BreadcrumbCommonDictionary() : base()
    	{
    	}
    	
    	#endregion
    	
    	#region Static Public Properties (for Common Keys)
    	
    	/// <summary>
    	/// Gets a key that denotes a <see cref="Geometry"/>.
    	/// </summary>
    	/// <value>A key that denotes a <see cref="Geometry"/>.</value>
    	public static ResourceKey DropDownArrowGeometryKey 
        {
    		get 
            {
                if (dropDownArrowGeometryKey == null)
    				dropDownArrowGeometryKey = new ComponentResourceKey(typeof(Breadcrumb), "DropDownArrowGeometry");
				return dropDownArrowGeometryKey;
            }
        }
    	
    	/// <summary>
    	/// Gets a key that denotes a <see cref="Color"/>.
    	/// </summary>
    	/// <value>A key that denotes a <see cref="Color"/>.</value>
    	public static ResourceKey ThemeColorKey
        {
    		get 
            {
                if (themeColorKey == null)
    				themeColorKey = new ComponentResourceKey(typeof(Breadcrumb), "ThemeColor");
				return themeColorKey;
            }
        }
    	
    	/// <summary>
    	/// Gets a key that denotes a <see cref="Style"/> for a <see cref="ComboBox"/>.
    	/// </summary>
    	/// <value>A key that denotes a <see cref="Style"/> for a <see cref="ComboBox"/>.</value>
    	public static ResourceKey ComboBoxStyleKey
        {
    		get 
            {
                if (comboBoxStyleKey == null)
    				comboBoxStyleKey = new ComponentResourceKey(typeof(Breadcrumb), "ComboBoxStyle");
				return comboBoxStyleKey;
            }
        }
    	
    	/// <summary>
    	/// Gets a key that denotes a <see cref="Style"/>.
    	/// </summary>
    	/// <value>A key that denotes a <see cref="Style"/>.</value>
    	public static ResourceKey EditingButtonStyleKey
        {
    		get 
            {
                if (editingButtonStyleKey == null)
    				editingButtonStyleKey = new ComponentResourceKey(typeof(Breadcrumb), "EditingButtonStyle");
				return editingButtonStyleKey;
            }
        }
    	
    	#endregion
    }
}

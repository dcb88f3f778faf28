namespace QuaneniaSoftware.Windows.Controls.Navigation.Themes
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    
    using QuaneniaSoftware.Windows.Themes;
    
    /// <summary>
    /// Defines common theme resources for the <see cref="ZoomContentControl"/> control.
    /// </summary>
    public abstract class ZoomContentControlCommonDictionary : ZoomContentControlBaseDictionary
    {
    	
    	#region Static Fields
    	
    	private static ComponentResourceKey backgroundBrushKey;
    	private static ComponentResourceKey borderBrushKey;
    	private static ComponentResourceKey buttonBackgroundCheckedBrushKey;
    	private static ComponentResourceKey buttonBackgroundHoverBrushKey;
    	private static ComponentResourceKey buttonBackgroundPressedBrushKey;
    	private static ComponentResourceKey buttonBackgroundRadialHoverBrushKey;
    	private static ComponentResourceKey buttonBackgroundRadialPressedBrushKey;
    	private static ComponentResourceKey buttonBorderCheckedBrushKey;
    	private static ComponentResourceKey buttonBorderHoverBrushKey;
    	private static ComponentResourceKey buttonBorderPressedBrushKey;
    	private static ComponentResourceKey viewControlPaneBackgroundRadialBrushKey;
    	private static ComponentResourceKey viewControlPaneBackgroundHorizontalBrushKey;
    	private static ComponentResourceKey viewControlPaneBackgroundVerticalBrushKey;
    	private static ComponentResourceKey viewControlPaneBorderRadialBrushKey;
    	private static ComponentResourceKey viewControlPaneBorderHorizontalBrushKey;
    	private static ComponentResourceKey viewControlPaneBorderVerticalBrushKey;
    	private static ComponentResourceKey viewControlPaneForegroundDisabledBrushKey;
    	private static ComponentResourceKey viewControlPaneForegroundHoverBrushKey;
    	private static ComponentResourceKey viewControlPaneForegroundNormalBrushKey;
    	private static ComponentResourceKey buttonStyleKey;
    	private static ComponentResourceKey horizontalSeparatorStyleKey;
    	private static ComponentResourceKey radioButtonStyleKey;
    	private static ComponentResourceKey repeatButtonStyleKey;
    	private static ComponentResourceKey toggleButtonStyleKey;
    	private static ComponentResourceKey verticalSeparatorStyleKey;
    	
    	#endregion
    	
    	#region Constructors/Destructor
    	
    	/// <summary>
    	/// Creates a new instance of the <c>ZoomContentControlCommonDictionary</c> type.
    	/// </summary>
    	protected ZoomContentControlCommonDictionary() : base()
    	{
    	}
    	
    	#endregion
    	
    	#region Static Public Properties (for Common Keys)
    	
    	/// <summary>
    	/// Gets a key that denotes a <see cref="Brush"/>.
    	/// </summary>
    	/// <value>A key that denotes a <see cref="Brush"/>.</value>
    	public static ResourceKey BackgroundBrushKey 
        {
    		get 
            {
                if (backgroundBrushKey == null)
    				backgroundBrushKey = new ComponentResourceKey(typeof(ZoomContentControlCommonDictionary), "BackgroundBrush");
				return backgroundBrushKey;
            }
        }
    	
    	/// <summary>
    	/// Gets a key that denotes a <see cref="Brush"/>.
    	/// </summary>
    	/// <value>A key that denotes a <see cref="Brush"/>.</value>
    	public static ResourceKey BorderBrushKey
        {
    		get 
            {
                if (borderBrushKey == null)
    				borderBrushKey = new ComponentResourceKey(typeof(ZoomContentControlCommonDictionary), "BorderBrush");
				return borderBrushKey;
            }
        }
    	
    	/// <summary>
    	/// Gets a key that denotes a <see cref="Brush"/>.
    	/// </summary>
    	/// <value>A key that denotes a <see cref="Brush"/>.</value>
    	public static ResourceKey ButtonBackgroundCheckedBrushKey
        {
    		get 
            {
                if (buttonBackgroundCheckedBrushKey == null)
    				buttonBackgroundCheckedBrushKey = new ComponentResourceKey(typeof(ZoomContentControlCommonDictionary), "ButtonBackgroundCheckedBrush");
				return buttonBackgroundCheckedBrushKey;
            }
        }
    	
    	/// <summary>
    	/// Gets a key that denotes a <see cref="Brush"/>.
    	/// </summary>
    	/// <value>A key that denotes a <see cref="Brush"/>.</value>
    	public static ResourceKey ButtonBackgroundHoverBrushKey
        {
    		get 
            {
                if (buttonBackgroundHoverBrushKey == null)
    				buttonBackgroundHoverBrushKey = new ComponentResourceKey(typeof(ZoomContentControlCommonDictionary), "ButtonBackgroundHoverBrush");
				return buttonBackgroundHoverBrushKey;
            }
        }
    	
    	/// <summary>
    	/// Gets a key that denotes a <see cref="Brush"/>.
    	/// </summary>
    	/// <value>A key that denotes a <see cref="Brush"/>.</value>
    	public static ResourceKey ButtonBackgroundPressedBrushKey
        {
    		get 
            {
                if (buttonBackgroundPressedBrushKey == null)
    				buttonBackgroundPressedBrushKey = new ComponentResourceKey(typeof(ZoomContentControlCommonDictionary), "ButtonBackgroundPressedBrush");
				return buttonBackgroundPressedBrushKey;
            }
        }
    	
    	/// <summary>
    	/// Gets a key that denotes a <see cref="Brush"/>.
    	/// </summary>
    	/// <value>A key that denotes a <see cref="Brush"/>.</value>
    	public static ResourceKey ButtonBackgroundRadialHoverBrushKey
        {
    		get 
            {
                if (buttonBackgroundRadialHoverBrushKey == null)
    				buttonBackgroundRadialHoverBrushKey = new ComponentResourceKey(typeof(ZoomContentControlCommonDictionary), "ButtonBackgroundRadialHoverBrush");
				return buttonBackgroundRadialHoverBrushKey;
            }
        }
    	
    	/// <summary>
    	/// Gets a key that denotes a <see cref="Brush"/>.
    	/// </summary>
    	/// <value>A key that denotes a <see cref="Brush"/>.</value>
    	public static ResourceKey ButtonBackgroundRadialPressedBrushKey
        {
    		get 
            {
                if (buttonBackgroundRadialPressedBrushKey == null)
    				buttonBackgroundRadialPressedBrushKey = new ComponentResourceKey(typeof(ZoomContentControlCommonDictionary), "ButtonBackgroundRadialPressedBrush");
				return buttonBackgroundRadialPressedBrushKey;
            }
        }
    	
    	/// <summary>
    	/// Gets a key that denotes a <see cref="Brush"/>.
    	/// </summary>
    	/// <value>A key that denotes a <see cref="Brush"/>.</value>
    	public static ResourceKey ButtonBorderCheckedBrushKey
        {
    		get 
            {
                if (buttonBorderCheckedBrushKey == null)
    				buttonBorderCheckedBrushKey = new ComponentResourceKey(typeof(ZoomContentControlCommonDictionary), "ButtonBorderCheckedBrush");
				return buttonBorderCheckedBrushKey;
            }
        }
    	
    	/// <summary>
    	/// Gets a key that denotes a <see cref="Brush"/>.
    	/// </summary>
    	/// <value>A key that denotes a <see cref="Brush"/>.</value>
    	public static ResourceKey ButtonBorderHoverBrushKey
        {
    		get 
            {
                if (buttonBorderHoverBrushKey == null)
    				buttonBorderHoverBrushKey = new ComponentResourceKey(typeof(ZoomContentControlCommonDictionary), "ButtonBorderHoverBrush");
				return buttonBorderHoverBrushKey;
            }
        }
    	
    	/// <summary>
    	/// Gets a key that denotes a <see cref="Brush"/>.
    	/// </summary>
    	/// <value>A key that denotes a <see cref="Brush"/>.</value>
    	public static ResourceKey ButtonBorderPressedBrushKey
        {
    		get 
            {
                if (buttonBorderPressedBrushKey == null)
    				buttonBorderPressedBrushKey = new ComponentResourceKey(typeof(ZoomContentControlCommonDictionary), "ButtonBorderPressedBrush");
				return buttonBorderPressedBrushKey;
            }
        }
    	
    	/// <summary>
    	/// Gets a key that denotes a <see cref="Brush"/>.
    	/// </summary>
    	/// <value>A key that denotes a <see cref="Brush"/>.</value>
    	public static ResourceKey ViewControlPaneBackgroundRadialBrushKey
        {
    		get 
            {
                if (viewControlPaneBackgroundRadialBrushKey == null)
    				viewControlPaneBackgroundRadialBrushKey = new ComponentResourceKey(typeof(ZoomContentControlCommonDictionary), "ViewControlPaneBackgroundRadialBrush");
				return viewControlPaneBackgroundRadialBrushKey;
            }
        }
    	
    	/// <summary>
    	/// Gets a key that denotes a <see cref="Brush"/>.
    	/// </summary>
    	/// <value>A key that denotes a <see cref="Brush"/>.</value>
    	public static ResourceKey ViewControlPaneBackgroundHorizontalBrushKey
        {
    		get 
            {
                if (viewControlPaneBackgroundHorizontalBrushKey == null)
    				viewControlPaneBackgroundHorizontalBrushKey = new ComponentResourceKey(typeof(ZoomContentControlCommonDictionary), "ViewControlPaneBackgroundHorizontalBrush");
				return viewControlPaneBackgroundHorizontalBrushKey;
            }
        }
    	
    	/// <summary>
    	/// Gets a key that denotes a <see cref="Brush"/>.
    	/// </summary>
    	/// <value>A key that denotes a <see cref="Brush"/>.</value>
    	public static ResourceKey ViewControlPaneBackgroundVerticalBrushKey
        {
    		get 
            {
                if (viewControlPaneBackgroundVerticalBrushKey == null)
    				viewControlPaneBackgroundVerticalBrushKey = new ComponentResourceKey(typeof(ZoomContentControlCommonDictionary), "ViewControlPaneBackgroundVerticalBrush");
				return viewControlPaneBackgroundVerticalBrushKey;
            }
        }
    	
    	/// <summary>
    	/// Gets a key that denotes a <see cref="Brush"/>.
    	/// </summary>
    	/// <value>A key that denotes a <see cref="Brush"/>.</value>
    	public static ResourceKey ViewControlPaneBorderRadialBrushKey
        {
    		get 
            {
                if (viewControlPaneBorderRadialBrushKey == null)
    				viewControlPaneBorderRadialBrushKey = new ComponentResourceKey(typeof(ZoomContentControlCommonDictionary), "ViewControlPaneBorderRadialBrush");
				return viewControlPaneBorderRadialBrushKey;
            }
        }
    	
    	/// <summary>
    	/// Gets a key that denotes a <see cref="Brush"/>.
    	/// </summary>
    	/// <value>A key that denotes a <see cref="Brush"/>.</value>
    	public static ResourceKey ViewControlPaneBorderHorizontalBrushKey
        {
    		get 
            {
                if (viewControlPaneBorderHorizontalBrushKey == null)
    				viewControlPaneBorderHorizontalBrushKey = new ComponentResourceKey(typeof(ZoomContentControlCommonDictionary), "ViewControlPaneBorderHorizontalBrush");
				return viewControlPaneBorderHorizontalBrushKey;
            }
        }
    	
    	/// <summary>
    	/// Gets a key that denotes a <see cref="Brush"/>.
    	/// </summary>
    	/// <value>A key that denotes a <see cref="Brush"/>.</value>
    	public static ResourceKey ViewControlPaneBorderVerticalBrushKey
        {
    		get 
            {
                if (viewControlPaneBorderVerticalBrushKey == null)
    				viewControlPaneBorderVerticalBrushKey = new ComponentResourceKey(typeof(ZoomContentControlCommonDictionary), "ViewControlPaneBorderVerticalBrush");
				return viewControlPaneBorderVerticalBrushKey;
            }
        }
    	
    	/// <summary>
    	/// Gets a key that denotes a <see cref="Brush"/>.
    	/// </summary>
    	/// <value>A key that denotes a <see cref="Brush"/>.</value>
    	public static ResourceKey ViewControlPaneForegroundDisabledBrushKey
        {
    		get 
            {
                if (viewControlPaneForegroundDisabledBrushKey == null)
    				viewControlPaneForegroundDisabledBrushKey = new ComponentResourceKey(typeof(ZoomContentControlCommonDictionary), "ViewControlPaneForegroundDisabledBrush");
				return viewControlPaneForegroundDisabledBrushKey;
            }
        }
    	
    	/// <summary>
    	/// Gets a key that denotes a <see cref="Brush"/>.
    	/// </summary>
    	/// <value>A key that denotes a <see cref="Brush"/>.</value>
    	public static ResourceKey ViewControlPaneForegroundHoverBrushKey
        {
    		get 
            {
                if (viewControlPaneForegroundHoverBrushKey == null)
    				viewControlPaneForegroundHoverBrushKey = new ComponentResourceKey(typeof(ZoomContentControlCommonDictionary), "ViewControlPaneForegroundHoverBrush");
				return viewControlPaneForegroundHoverBrushKey;
            }
        }
    	
    	/// <summary>
    	/// Gets a key that denotes a <see cref="Brush"/>.
    	/// </summary>
    	/// <value>A key that denotes a <see cref="Brush"/>.</value>
    	public static ResourceKey ViewControlPaneForegroundNormalBrushKey
        {
    		get 
            {
                if (viewControlPaneForegroundNormalBrushKey == null)
    				viewControlPaneForegroundNormalBrushKey = new ComponentResourceKey(typeof(ZoomContentControlCommonDictionary), "ViewControlPaneForegroundNormalBrush");
				return viewControlPaneForegroundNormalBrushKey;
            }
        }
    	
    	/// <summary>
    	/// Gets a key that denotes a <see cref="Style"/> for a <see cref="Button"/>.
    	/// </summary>
    	/// <value>A key that denotes a <see cref="Style"/> for a <see cref="Button"/>.</value>
    	public static ResourceKey ButtonStyleKey
        {
    		get 
            {
                if (buttonStyleKey == null)
    				buttonStyleKey = new ComponentResourceKey(typeof(ZoomContentControlCommonDictionary), "ButtonStyle");
				return buttonStyleKey;
            }
        }
    	
    	/// <summary>
    	/// Gets a key that denotes a <see cref="Style"/> for a horizontal <see cref="Separator"/>.
    	/// </summary>
    	/// <value>A key that denotes a <see cref="Style"/> for a horizontal <see cref="Separator"/>.</value>
    	public static ResourceKey HorizontalSeparatorStyleKey
        {
    		get 
            {
                if (horizontalSeparatorStyleKey == null)
    				horizontalSeparatorStyleKey = new ComponentResourceKey(typeof(ZoomContentControlCommonDictionary), "HorizontalSeparatorStyle");
				return horizontalSeparatorStyleKey;
            }
        }
    	
    	/// <summary>
    	/// Gets a key that denotes a <see cref="Style"/> for a <see cref="RadioButton"/>.
    	/// </summary>
    	/// <value>A key that denotes a <see cref="Style"/> for a <see cref="RadioButton"/>.</value>
    	public static ResourceKey RadioButtonStyleKey
        {
    		get 
            {
                if (radioButtonStyleKey == null)
    				radioButtonStyleKey = new ComponentResourceKey(typeof(ZoomContentControlCommonDictionary), "RadioButtonStyle");
				return radioButtonStyleKey;
            }
        }
    	
    	/// <summary>
    	/// Gets a key that denotes a <see cref="Style"/> for a <see cref="RepeatButton"/>.
    	/// </summary>
    	/// <value>A key that denotes a <see cref="Style"/> for a <see cref="RepeatButton"/>.</value>
    	public static ResourceKey RepeatButtonStyleKey
        {
    		get 
            {
                if (repeatButtonStyleKey == null)
    				repeatButtonStyleKey = new ComponentResourceKey(typeof(ZoomContentControlCommonDictionary), "RepeatButtonStyle");
				return repeatButtonStyleKey;
            }
        }
    	
    	/// <summary>
    	/// Gets a key that denotes a <see cref="Style"/> for a <see cref="ToggleButton"/>.
    	/// </summary>
    	/// <value>A key that denotes a <see cref="Style"/> for a <see cref="ToggleButton"/>.</value>
    	public static ResourceKey ToggleButtonStyleKey
        {
    		get 
            {
                if (toggleButtonStyleKey == null)
    				toggleButtonStyleKey = new ComponentResourceKey(typeof(ZoomContentControlCommonDictionary), "ToggleButtonStyle");
				return toggleButtonStyleKey;
            }
        }
    	
    	/// <summary>
    	/// Gets a key that denotes a <see cref="Style"/> for a vertical <see cref="Separator"/>.
    	/// </summary>
    	/// <value>A key that denotes a <see cref="Style"/> for a vertical <see cref="Separator"/>.</value>
    	public static ResourceKey VerticalSeparatorStyleKey
        {
    		get 
            {
                if (verticalSeparatorStyleKey == null)
    				verticalSeparatorStyleKey = new ComponentResourceKey(typeof(ZoomContentControlCommonDictionary), "VerticalSeparatorStyle");
				return verticalSeparatorStyleKey;
            }
        }
    	
    	#endregion
    }
}

namespace QuaneniaSoftware.Windows.Controls.Navigation.Themes
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    
    using QuaneniaSoftware.Windows.Themes;
    
    /// <summary>
    /// Defines shared theme resources for the <see cref="ZoomContentControl"/> control in the "LunaNormalColor" theme.
    /// </summary>
    public sealed class ZoomContentControlLunaNormalColorDictionary : ZoomContentControlCommonDictionary
    {
    	private static ZoomContentControlLunaNormalColorDictionary instance;
    	
    	/// <summary>
    	/// Gets the singleton instance of the themed resource dictionary.
    	/// </summary>
    	/// <value>The singleton instance of the themed resource dictionary.</value>
    	public static ZoomContentControlLunaNormalColorDictionary Instance
    	{
    		get
    		{
    			if (instance == null)
    				instance = new ZoomContentControlLunaNormalColorDictionary();
    			return instance;
    		}
    	}
    	
    	/// <summary>
    	/// Gets the location URI to resources that are inside the same assembly.
    	/// </summary>
    	/// <value>The source URI, which points to resources that are relative to the same assembly.</value>
    	public override Uri LocationUri
    	{
    		get
    		{
    			return ThemedResourceDictionary.GetLocationUri(System.Reflection.Assembly.GetExecutingAssembly(), "Themes/ZoomContentControlLunaNormalColorDictionary.xaml");
    		}
    	}
    	
    	/// <summary>
    	/// Gets the name of the theme.
    	/// </summary>
    	/// <value>The name of the theme.</value>
    	public override string Theme
    	{
    		get { return CommonThemeName.LunaNormalColor.ToString(); }
    	}
    }
}

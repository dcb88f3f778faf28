namespace QuaneniaSoftware.Windows.Controls.Navigation.Themes
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    
    using QuaneniaSoftware.Windows.Themes;
    
    /// <summary>
    /// Defines shared theme resources for the <see cref="Breadcrumb"/> control in the "Classic" theme.
    /// </summary>
    public sealed class BreadcrumbClassicDictionary : BreadcrumbCommonDictionary
    {
    	private static BreadcrumbClassicDictionary instance;
    	
    	/// <summary>
    	/// Gets the singleton instance of the themed resource dictionary.
    	/// </summary>
    	/// <value>The singleton instance of the themed resource dictionary.</value>
    	public static BreadcrumbClassicDictionary Instance
    	{
    		get
    		{
    			if (instance == null)
    				instance = new BreadcrumbClassicDictionary();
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
    			return ThemedResourceDictionary.GetLocationUri(System.Reflection.Assembly.GetExecutingAssembly(), "Themes/BreadcrumbClassicDictionary.xaml");
    		}
    	}
    	
    	/// <summary>
    	/// Gets the name of the theme.
    	/// </summary>
    	/// <value>The name of the theme.</value>
    	public override string Theme
    	{
    		get { return CommonThemeName.Classic.ToString(); }
    	}
    }
}

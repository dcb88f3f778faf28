namespace QuaneniaSoftware.Windows.Controls.Navigation.Themes
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    
    using QuaneniaSoftware.Windows.Themes;
    
    /// <summary>
    /// Defines base theme resources for the <see cref="ZoomContentControl"/> control.
    /// </summary>
    public abstract class ZoomContentControlBaseDictionary : ThemedResourceDictionary
    {
    	
    	#region Constants
    	
    	/// <summary>
    	/// Stores the theme dictionary group name.
    	/// </summary>
    	public const string GroupName = "ZoomContentControl";
    	
    	#endregion
    	
        #region Public Properties

    	/// <summary>
    	/// Gets the group name to which the themed resource dictionary applies.
    	/// </summary>
    	/// <value>The group name to which the themed resource dictionary applies, if any.</value>
    	public override string Group
        {
    		get { return "ZoomContentControl"; }
        }

    	#endregion
    	
    	#region Constructors/Destructor

    	/// <summary>
    	/// Creates a new instance of the <c>ZoomContentControlBaseDictionary</c> type.
    	/// </summary>
    	protected ZoomContentControlBaseDictionary() : base()
    	{
    	}
    	
    	#endregion
    }
}

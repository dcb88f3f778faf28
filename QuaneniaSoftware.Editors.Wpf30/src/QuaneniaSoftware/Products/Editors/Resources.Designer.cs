namespace QuaneniaSoftware.Products.Editors
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Resources;
    using System.Windows.Markup;

    #pragma warning disable 1591

    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0"), DebuggerNonUserCode]
    public class Resources
    {
        private static ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null)) resourceMan = new ResourceManager("QuaneniaSoftware.Products.Editors.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        ///<summary><![CDATA[A string like "<no value>" displayed in a brush edit box when the value is null.]]></summary>
        public static string UIBrushEditBoxNullContent {
        	get {
                return ResourceManager.GetString("UIBrushEditBoxNullContent", resourceCulture);
        	}
        }
        
        ///<summary><![CDATA[A string displayed in a brush editor button when the current value is null.]]></summary>
        public static string UIBrushEditorNoBrushToolTip {
        	get {
                return ResourceManager.GetString("UIBrushEditorNoBrushToolTip", resourceCulture);
        	}
        }
        
        ///<summary><![CDATA[A string displayed in a brush editor button when the current value is a non-null SolidColorBrush.]]></summary>
        public static string UIBrushEditorSolidColorBrushToolTip {
        	get {
                return ResourceManager.GetString("UIBrushEditorSolidColorBrushToolTip", resourceCulture);
        	}
        }
        
        ///<summary><![CDATA[A calendar's default clear button text.]]></summary>
        public static string UICalendarClearButtonText {
        	get {
                return ResourceManager.GetString("UICalendarClearButtonText", resourceCulture);
        	}
        }
        
        ///<summary><![CDATA[A calendar's default footer button format.]]></summary>
        public static string UICalendarTodayButtonFormat {
        	get {
                return ResourceManager.GetString("UICalendarTodayButtonFormat", resourceCulture);
        	}
        }
        
        ///<summary><![CDATA[A string like "<no value>" displayed in a color edit box when the value is null.]]></summary>
        public static string UIColorEditBoxNullContent {
        	get {
                return ResourceManager.GetString("UIColorEditBoxNullContent", resourceCulture);
        	}
        }
        
        ///<summary><![CDATA[A string displayed in the context menu of text edit boxes for the backspace menu button.]]></summary>
        public static string UICommandBackspaceText {
        	get {
                return ResourceManager.GetString("UICommandBackspaceText", resourceCulture);
        	}
        }
        
        ///<summary><![CDATA[A string displayed in a combo box to close the popup.]]></summary>
        public static string UICommandClosePopup {
        	get {
                return ResourceManager.GetString("UICommandClosePopup", resourceCulture);
        	}
        }
        
        ///<summary><![CDATA[A string displayed in the context menu of text edit boxes for the move left menu button.]]></summary>
        public static string UICommandMoveLeftText {
        	get {
                return ResourceManager.GetString("UICommandMoveLeftText", resourceCulture);
        	}
        }
        
        ///<summary><![CDATA[A string displayed in the context menu of text edit boxes for the move right menu button.]]></summary>
        public static string UICommandMoveRightText {
        	get {
                return ResourceManager.GetString("UICommandMoveRightText", resourceCulture);
        	}
        }
        
        ///<summary><![CDATA[A string displayed in the context menu of text edit boxes for the move to line end menu button.]]></summary>
        public static string UICommandMoveToLineEndText {
        	get {
                return ResourceManager.GetString("UICommandMoveToLineEndText", resourceCulture);
        	}
        }
        
        ///<summary><![CDATA[A string displayed in the context menu of text edit boxes for the move to line start menu button.]]></summary>
        public static string UICommandMoveToLineStartText {
        	get {
                return ResourceManager.GetString("UICommandMoveToLineStartText", resourceCulture);
        	}
        }
        
        ///<summary><![CDATA[A string displayed in the context menu of text edit boxes for the paste from clipboard menu button.]]></summary>
        public static string UICommandPasteFromClipboardText {
        	get {
                return ResourceManager.GetString("UICommandPasteFromClipboardText", resourceCulture);
        	}
        }
        
        ///<summary><![CDATA[A string displayed in the context menu of text edit boxes for the select all text menu button.]]></summary>
        public static string UICommandSelectAllText {
        	get {
                return ResourceManager.GetString("UICommandSelectAllText", resourceCulture);
        	}
        }
        
        ///<summary><![CDATA[A string displayed in the context menu of text edit boxes for the select left one character menu button.]]></summary>
        public static string UICommandSelectLeftText {
        	get {
                return ResourceManager.GetString("UICommandSelectLeftText", resourceCulture);
        	}
        }
        
        ///<summary><![CDATA[A string displayed in the context menu of text edit boxes for the select right one character menu button.]]></summary>
        public static string UICommandSelectRightText {
        	get {
                return ResourceManager.GetString("UICommandSelectRightText", resourceCulture);
        	}
        }
        
        ///<summary><![CDATA[A string displayed in the context menu of text edit boxes for the select to line end menu button.]]></summary>
        public static string UICommandSelectToLineEndText {
        	get {
                return ResourceManager.GetString("UICommandSelectToLineEndText", resourceCulture);
        	}
        }
        
        ///<summary><![CDATA[A string displayed in the context menu of text edit boxes for the select to line start menu button.]]></summary>
        public static string UICommandSelectToLineStartText {
        	get {
                return ResourceManager.GetString("UICommandSelectToLineStartText", resourceCulture);
        	}
        }
        
        ///<summary><![CDATA[A string displayed in the context menu of text edit boxes for the set value to new Guid menu button.]]></summary>
        public static string UICommandSetValueToNewGuid {
        	get {
                return ResourceManager.GetString("UICommandSetValueToNewGuid", resourceCulture);
        	}
        }
        
        ///<summary><![CDATA[A string displayed when a DateTime edit box has no value.]]></summary>
        public static string UIDateTimeEditBoxNullContent {
        	get {
                return ResourceManager.GetString("UIDateTimeEditBoxNullContent", resourceCulture);
        	}
        }
        
        ///<summary><![CDATA[A string displayed in a DateTime editor button when the current value has no time segment with a date.]]></summary>
        public static string UIDateTimeEditorNoTime {
        	get {
                return ResourceManager.GetString("UIDateTimeEditorNoTime", resourceCulture);
        	}
        }
        
        ///<summary><![CDATA[A string displayed when a double edit box has no value.]]></summary>
        public static string UIDoubleEditBoxNullContent {
        	get {
                return ResourceManager.GetString("UIDoubleEditBoxNullContent", resourceCulture);
        	}
        }
        
        ///<summary><![CDATA[A string like "<no value>" displayed in an enum edit box when the value is null.]]></summary>
        public static string UIEnumEditBoxNullContent {
        	get {
                return ResourceManager.GetString("UIEnumEditBoxNullContent", resourceCulture);
        	}
        }
        
        ///<summary><![CDATA[A string displayed when an GUID edit box has no value.]]></summary>
        public static string UIGuidEditBoxNullContent {
        	get {
                return ResourceManager.GetString("UIGuidEditBoxNullContent", resourceCulture);
        	}
        }
        
        ///<summary><![CDATA[A string displayed when an Int32 edit box has no value.]]></summary>
        public static string UIInt32EditBoxNullContent {
        	get {
                return ResourceManager.GetString("UIInt32EditBoxNullContent", resourceCulture);
        	}
        }
        
        ///<summary><![CDATA[A string displayed in an Int32Rect edit box when the value is null.]]></summary>
        public static string UIInt32RectEditBoxNullContent {
        	get {
                return ResourceManager.GetString("UIInt32RectEditBoxNullContent", resourceCulture);
        	}
        }
        
        ///<summary><![CDATA[A string displayed when a part edit box has no value.]]></summary>
        public static string UIPartEditBoxNullContent {
        	get {
                return ResourceManager.GetString("UIPartEditBoxNullContent", resourceCulture);
        	}
        }
        
        ///<summary><![CDATA[A string displayed in a Point edit box when the value is null.]]></summary>
        public static string UIPointEditBoxNullContent {
        	get {
                return ResourceManager.GetString("UIPointEditBoxNullContent", resourceCulture);
        	}
        }
        
        ///<summary><![CDATA[A string displayed in a Rect edit box when the value is null.]]></summary>
        public static string UIRectEditBoxNullContent {
        	get {
                return ResourceManager.GetString("UIRectEditBoxNullContent", resourceCulture);
        	}
        }
        
        ///<summary><![CDATA[A string displayed in a Size edit box when the value is null.]]></summary>
        public static string UISizeEditBoxNullContent {
        	get {
                return ResourceManager.GetString("UISizeEditBoxNullContent", resourceCulture);
        	}
        }
        
        ///<summary><![CDATA[A string displayed when an TimeSpan edit box has no value.]]></summary>
        public static string UITimeSpanEditBoxNullContent {
        	get {
                return ResourceManager.GetString("UITimeSpanEditBoxNullContent", resourceCulture);
        	}
        }
        
        ///<summary><![CDATA[A string displayed when an Vector edit box has no value.]]></summary>
        public static string UIVectorEditBoxNullContent {
        	get {
                return ResourceManager.GetString("UIVectorEditBoxNullContent", resourceCulture);
        	}
        }
    }

    #pragma warning restore 1591


    /// <summary>
    /// Provides access to a localized string resource.
    /// </summary>
    public sealed class SR : SRBase {
    	
    	private static volatile SR instance = null;
    	
        /// <summary>
        /// Initializes a new instance of the <see cref="SR"/> class.
        /// </summary>
    	private SR() {
    	}
    	
        /// <summary>
        /// Gets a singleton instance of the <see cref="SR"/> class 
        /// representing the base resource strings.
        /// </summary>
    	private static SR Instance {
    		get {
    			if (instance == null) instance = new SR();
    			return instance;
    		}
    	}

        /// <summary>
        /// Clears all custom strings.
        /// </summary>
        public static void ClearCustomStrings() {
            Instance.ClearCustomStringsCore();
        }
  
        /// <summary>
        /// Determines whether the string resource manager contains a custom string
        /// with the specified name.
        /// </summary>
        /// <param name="name">The name of the custom string.</param>
        /// <returns>
        ///  <c>true</c> if the string resource manager contains a custom string with
        /// the specified name; otherwise, <c>false</c>.
        /// </returns>
        public static bool ContainsCustomString(string name) {
            return Instance.ContainsCustomStringCore(name);
        }

        /// <summary>
        /// Gets the custom string for the specified name.
        /// </summary>
        /// <param name="name">The name of the custom string.</param>
        /// <returns>
        /// A string representing the custom string for the specified name if found; otherwise, <c>null</c>.
        /// </returns>
        public static string GetCustomString(string name) {
            return Instance.GetCustomStringCore(name);
        }

        /// <summary>
        /// Gets the string resource for the specified name.
        /// </summary>
        /// <param name="name">The name of the string resource.</param>
        /// <returns>
        /// A string representing the resource for the specified name.
        /// </returns>
        public static string GetString(string name) {
            return Instance.GetStringCore(name, null);
        }

        /// <summary>
        /// Gets the string resource for the specified name.
        /// </summary>
        /// <param name="name">The name of the string resource.</param>
        /// <returns>
        /// A string representing the resource for the specified name.
        /// </returns>
        public static string GetString(SRName name) {
            return GetString(name.ToString());
        }

        /// <summary>
        /// Gets the formatted string resource for the specified name.
        /// </summary>
        /// <param name="name">The name of the string resource.</param>
        /// <param name="args">The formatting arguments.</param>
        /// <returns>
        /// A formatted string representing the resource for the specified name.
        /// </returns>
        public static string GetString(string name, params object[] args) {
            return Instance.GetStringCore(name, args);
        }
        
        /// <summary>
        /// Gets the formatted string resource for the specified name.
        /// </summary>
        /// <param name="name">The name of the string resource.</param>
        /// <param name="args">The formatting arguments.</param>
        /// <returns>
        /// A formatted string representing the resource for the specified name.
        /// </returns>
        public static string GetString(SRName name, params object[] args) {
            return GetString(name.ToString(), args);
        }
  
        /// <summary>
        /// Removes a custom string that matches the specified name.
        /// </summary>
        /// <param name="name">The name of the custom string.</param>
        public static void RemoveCustomString(string name) {
            Instance.RemoveCustomStringCore(name);
        }
 
 		/// <summary>
 		/// Gets the <see cref="System.Resources.ResourceManager"/> that contains the string resources.
        /// </summary>
        /// <value>The <see cref="System.Resources.ResourceManager"/> associated with the base resource strings of this component.</value>
        public override System.Resources.ResourceManager ResourceManager {
            get {
                return Products.Editors.Resources.ResourceManager;
            }
        }
        
        /// <summary>
        /// Sets a custom string that matches the specified name to the provided custom string.
        /// </summary>
        /// <param name="name">The name of the custom string.</param>
        /// <param name="value">The new value of the custom string.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="name"/> or <paramref name="value"/> is a null reference.</exception>
        public static void SetCustomString(string name, string value) {
            Instance.SetCustomStringCore(name, value);
        }

    }

    // ----------

    /// <summary>
    /// Provides a markup extension for accessing a resource that uses the <see cref="SR"/> class.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(Products.Editors.SRExtension.Converter))]
    [MarkupExtensionReturnType(typeof(string))]
    public class SRExtension : MarkupExtension {
    	
    	private string name;

    	/// <summary>
    	/// Initializes a new instance of the <see cref="SRExtension"/> class.
    	/// </summary>
    	public SRExtension() {
    	}

    	/// <summary>
    	/// Initializes a new instance of the <see cref="SRExtension"/> class.
    	/// </summary>
    	/// <param name="name">The name of the resource.</param>
    	public SRExtension(string name) {
    		if (name == null) throw new System.ArgumentNullException("name");
    		this.name = name;
    	}

        /// <summary>
        /// Gets or sets the name of the resource.
        /// </summary>
        /// <value>The name of the resource.</value>
        [ConstructorArgument("name")]
        public string Name {
	        get { return name; }
	        set {
	        	if (value == null) throw new System.ArgumentNullException("value");
	        	name = value;
	        }
        }

    	/// <summary>
    	/// When implemented in a derived class, returns an object that is set as the
    	/// value of the target property for this markup extension.
    	/// </summary>
    	/// <param name="serviceProvider">Object that can provide services for the markup extension.</param>
    	/// <returns>
    	/// The object value to set on the property where the extension is applied.
    	/// </returns>
    	public override object ProvideValue(IServiceProvider serviceProvider) {
    		if (name == null) throw new System.ArgumentException("The resource name has not been set.");
    		try {
    			Enum.Parse(typeof(SRName), name);
    		}
    		catch (ArgumentException) {
				throw new System.ArgumentException(String.Format(System.Globalization.CultureInfo.CurrentCulture, "'{0}' is not a valid resource name.", name));
    		}
    		
    		return SR.GetString(name);
    	}
    	
    	// ----------
    	
    	/// <summary>
    	/// Provides an <see cref="SRExtension"/> type converter.
    	/// </summary>
    	internal class Converter : System.ComponentModel.TypeConverter {
    	
    		/// <summary>
    		/// Returns a value indicating whether the converter can convert an object to the specified type.
    		/// </summary>
    		/// <param name="context">An <see cref="System.ComponentModel.ITypeDescriptorContext"/> object that provides a format context. </param>
    		/// <param name="destinationType">The <see cref="System.Type"/> to which to convert the value.</param>
    		/// <returns>
    		/// 	<c>true</c> if this converter can convert to the specified type; otherwise, <c>false</c>.
    		/// </returns>
    		public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, Type destinationType) {
    			if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor)) 
    				return true;
    			return base.CanConvertTo(context, destinationType);
    		}

    		/// <summary>
    		/// Converts the given value to the specified type, using the specified context and culture information.
    		/// </summary>
    		/// <param name="context">An <see cref="System.ComponentModel.ITypeDescriptorContext"/> object that provides a format context.</param>
    		/// <param name="culture">A <see cref="System.Globalization.CultureInfo"/> that specifies the culture to represent the color.</param>
    		/// <param name="value">The <see cref="System.Object"/> to convert.</param>
    		/// <param name="destinationType">The <see cref="System.Type"/> to convert the value to.</param>
    		/// <returns>
    		/// An <see cref="System.Object"/> that represents the converted value.
    		/// </returns>
    		[System.Security.SecurityCritical()]
    		[System.Security.SecurityTreatAsSafe()]
    		public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType) {
    			if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor)) {
	    			SRExtension thisValue = value as SRExtension;
    				if (thisValue == null) throw new System.ArgumentException("The value must be an SRExtension instance.");

    				System.Reflection.ConstructorInfo cInfo = typeof(SRExtension).GetConstructor(new Type[] { typeof(string) });
    				return new System.ComponentModel.Design.Serialization.InstanceDescriptor(cInfo, new object[] { thisValue.Name });
    			}
    			
    			return base.ConvertTo(context, culture, value, destinationType);
    		}
    	}
    }

    
}

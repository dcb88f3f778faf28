#define CODE_ANALYSIS

using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using QuaneniaSoftware.Windows.Themes;

namespace QuaneniaSoftware.Windows.Controls.Navigation.Themes {
	///////////////////////////////////////////////////////////////////////////////////////////////
	/// <summary>Contains common keys for <see cref="NavigationBar"/> themes.</summary>
	///////////////////////////////////////////////////////////////////////////////////////////////
	public abstract class NavigationBarCommonDictionary : NavigationBarBaseDictionary {

		private static ComponentResourceKey fBorderBrushKey;
		private static ComponentResourceKey fBackgroundBrushKey;
		private static ComponentResourceKey fExpanderAlternateHeaderBorderHoverBrushKey;
		private static ComponentResourceKey fExpanderAlternateHeaderBorderNormalBrushKey;
		private static ComponentResourceKey fExpanderAlternateHeaderForegroundNormalBrushKey;
		private static ComponentResourceKey fExpanderAlternateHeaderInnerBackgroundHoverBrushKey;
		private static ComponentResourceKey fExpanderAlternateHeaderInnerBackgroundNormalBrushKey;
		private static ComponentResourceKey fExpanderAlternateHeaderOuterBackgroundHoverBrushKey;
		private static ComponentResourceKey fExpanderAlternateHeaderOuterBackgroundNormalBrushKey;
		private static ComponentResourceKey fExpanderAlternateToggleButtonBackgroundHoverBrushKey;
		private static ComponentResourceKey fExpanderAlternateToggleButtonBackgroundNormalBrushKey;
		private static ComponentResourceKey fExpanderAlternateToggleButtonBackgroundPressedBrushKey;
		private static ComponentResourceKey fExpanderAlternateToggleButtonGlyphBorderHoverBrushKey;
		private static ComponentResourceKey fExpanderAlternateToggleButtonGlyphBorderNormalBrushKey;
		private static ComponentResourceKey fExpanderAlternateToggleButtonGlyphBorderPressedBrushKey;
		private static ComponentResourceKey fExpanderAlternateToggleButtonGlyphFillBrushKey;
		private static ComponentResourceKey fExpanderAlternateToggleButtonInnerBorderHoverBrushKey;
		private static ComponentResourceKey fExpanderAlternateToggleButtonInnerBorderNormalBrushKey;
		private static ComponentResourceKey fExpanderAlternateToggleButtonInnerBorderPressedBrushKey;
		private static ComponentResourceKey fExpanderAlternateToggleButtonOuterBorderHoverBrushKey;
		private static ComponentResourceKey fExpanderAlternateToggleButtonOuterBorderNormalBrushKey;
		private static ComponentResourceKey fExpanderAlternateToggleButtonOuterBorderPressedBrushKey;
		private static ComponentResourceKey fExpanderHeaderAccentBrushKey;
		private static ComponentResourceKey fExpanderHeaderBackgroundHoverBrushKey;
		private static ComponentResourceKey fExpanderHeaderBackgroundNormalBrushKey;
		private static ComponentResourceKey fExpanderHeaderForegroundNormalBrushKey;
		private static ComponentResourceKey fHeaderAccentBrushKey;
		private static ComponentResourceKey fHeaderButtonBackgroundHoverBrushKey;
		private static ComponentResourceKey fHeaderButtonBackgroundPressedBrushKey;
		private static ComponentResourceKey fHeaderForegroundNormalBrushKey;
		private static ComponentResourceKey fHeaderBackgroundNormalBrushKey;
		private static ComponentResourceKey fMenuBackgroundBrushKey;
		private static ComponentResourceKey fMinimizedPopupToggleButtonBackgroundHoverBrushKey;
		private static ComponentResourceKey fMinimizedPopupToggleButtonBackgroundHoverSelectedBrushKey;
		private static ComponentResourceKey fMinimizedPopupToggleButtonBackgroundNormalBrushKey;
		private static ComponentResourceKey fMinimizedPopupToggleButtonBackgroundSelectedBrushKey;
		private static ComponentResourceKey fMinimizedPopupToggleButtonForegroundDisabledBrushKey;
		private static ComponentResourceKey fMinimizedPopupToggleButtonForegroundNormalBrushKey;
		private static ComponentResourceKey fPaneHeaderBackgroundHoverBrushKey;
		private static ComponentResourceKey fPaneHeaderBackgroundHoverSelectedBrushKey;
		private static ComponentResourceKey fPaneHeaderBackgroundNormalBrushKey;
		private static ComponentResourceKey fPaneHeaderBackgroundSelectedBrushKey;
		private static ComponentResourceKey fPaneHeaderForegroundNormalBrushKey;
		private static ComponentResourceKey fPaneHeaderForegroundSelectedBrushKey;
		private static ComponentResourceKey fSplitterBackgroundBrushKey;
		private static ComponentResourceKey fWindowBackgroundBrushKey;
		private static ComponentResourceKey fExpanderStyleKey;
		private static ComponentResourceKey fExpanderAlternateStyleKey;

		#region BorderBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey BorderBrushKey {
			get {
            if (fBorderBrushKey == null) fBorderBrushKey = new ComponentResourceKey(typeof(NavigationBar), "BorderBrushKey");
				return fBorderBrushKey;
			}
		}
		#endregion

		#region BackgroundBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey BackgroundBrushKey {
			get {
            if (fBackgroundBrushKey == null) fBackgroundBrushKey = new ComponentResourceKey(typeof(NavigationBar), "BackgroundBrushKey");
				return fBackgroundBrushKey;
			}
		}
		#endregion

		#region ExpanderAlternateHeaderBorderHoverBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey ExpanderAlternateHeaderBorderHoverBrushKey {
			get {
            if (fExpanderAlternateHeaderBorderHoverBrushKey == null) fExpanderAlternateHeaderBorderHoverBrushKey = new ComponentResourceKey(typeof(NavigationBar), "ExpanderAlternateHeaderBorderHoverBrushKey");
				return fExpanderAlternateHeaderBorderHoverBrushKey;
			}
		}
		#endregion

		#region ExpanderAlternateHeaderBorderNormalBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey ExpanderAlternateHeaderBorderNormalBrushKey {
			get {
            if (fExpanderAlternateHeaderBorderNormalBrushKey == null) fExpanderAlternateHeaderBorderNormalBrushKey = new ComponentResourceKey(typeof(NavigationBar), "ExpanderAlternateHeaderBorderNormalBrushKey");
				return fExpanderAlternateHeaderBorderNormalBrushKey;
			}
		}
		#endregion

		#region ExpanderAlternateHeaderForegroundNormalBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey ExpanderAlternateHeaderForegroundNormalBrushKey {
			get {
            if (fExpanderAlternateHeaderForegroundNormalBrushKey == null) fExpanderAlternateHeaderForegroundNormalBrushKey = new ComponentResourceKey(typeof(NavigationBar), "ExpanderAlternateHeaderForegroundNormalBrushKey");
				return fExpanderAlternateHeaderForegroundNormalBrushKey;
			}
		}
		#endregion

		#region ExpanderAlternateHeaderInnerBackgroundHoverBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey ExpanderAlternateHeaderInnerBackgroundHoverBrushKey {
			get {
            if (fExpanderAlternateHeaderInnerBackgroundHoverBrushKey == null) fExpanderAlternateHeaderInnerBackgroundHoverBrushKey = new ComponentResourceKey(typeof(NavigationBar), "ExpanderAlternateHeaderInnerBackgroundHoverBrushKey");
				return fExpanderAlternateHeaderInnerBackgroundHoverBrushKey;
			}
		}
		#endregion

		#region ExpanderAlternateHeaderInnerBackgroundNormalBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey ExpanderAlternateHeaderInnerBackgroundNormalBrushKey {
			get {
            if (fExpanderAlternateHeaderInnerBackgroundNormalBrushKey == null) fExpanderAlternateHeaderInnerBackgroundNormalBrushKey = new ComponentResourceKey(typeof(NavigationBar), "ExpanderAlternateHeaderInnerBackgroundNormalBrushKey");
				return fExpanderAlternateHeaderInnerBackgroundNormalBrushKey;
			}
		}
		#endregion

		#region ExpanderAlternateHeaderOuterBackgroundHoverBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey ExpanderAlternateHeaderOuterBackgroundHoverBrushKey {
			get {
            if (fExpanderAlternateHeaderOuterBackgroundHoverBrushKey == null) fExpanderAlternateHeaderOuterBackgroundHoverBrushKey = new ComponentResourceKey(typeof(NavigationBar), "ExpanderAlternateHeaderOuterBackgroundHoverBrushKey");
				return fExpanderAlternateHeaderOuterBackgroundHoverBrushKey;
			}
		}
		#endregion

		#region ExpanderAlternateHeaderOuterBackgroundNormalBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey ExpanderAlternateHeaderOuterBackgroundNormalBrushKey {
			get {
            if (fExpanderAlternateHeaderOuterBackgroundNormalBrushKey == null) fExpanderAlternateHeaderOuterBackgroundNormalBrushKey = new ComponentResourceKey(typeof(NavigationBar), "ExpanderAlternateHeaderOuterBackgroundNormalBrushKey");
				return fExpanderAlternateHeaderOuterBackgroundNormalBrushKey;
			}
		}
		#endregion

		#region ExpanderAlternateToggleButtonBackgroundHoverBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey ExpanderAlternateToggleButtonBackgroundHoverBrushKey {
			get {
            if (fExpanderAlternateToggleButtonBackgroundHoverBrushKey == null) fExpanderAlternateToggleButtonBackgroundHoverBrushKey = new ComponentResourceKey(typeof(NavigationBar), "ExpanderAlternateToggleButtonBackgroundHoverBrushKey");
				return fExpanderAlternateToggleButtonBackgroundHoverBrushKey;
			}
		}
		#endregion

		#region ExpanderAlternateToggleButtonBackgroundNormalBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey ExpanderAlternateToggleButtonBackgroundNormalBrushKey {
			get {
            if (fExpanderAlternateToggleButtonBackgroundNormalBrushKey == null) fExpanderAlternateToggleButtonBackgroundNormalBrushKey = new ComponentResourceKey(typeof(NavigationBar), "ExpanderAlternateToggleButtonBackgroundNormalBrushKey");
				return fExpanderAlternateToggleButtonBackgroundNormalBrushKey;
			}
		}
		#endregion

		#region ExpanderAlternateToggleButtonBackgroundPressedBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey ExpanderAlternateToggleButtonBackgroundPressedBrushKey {
			get {
            if (fExpanderAlternateToggleButtonBackgroundPressedBrushKey == null) fExpanderAlternateToggleButtonBackgroundPressedBrushKey = new ComponentResourceKey(typeof(NavigationBar), "ExpanderAlternateToggleButtonBackgroundPressedBrushKey");
				return fExpanderAlternateToggleButtonBackgroundPressedBrushKey;
			}
		}
		#endregion

		#region ExpanderAlternateToggleButtonGlyphBorderHoverBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey ExpanderAlternateToggleButtonGlyphBorderHoverBrushKey {
			get {
            if (fExpanderAlternateToggleButtonGlyphBorderHoverBrushKey == null) fExpanderAlternateToggleButtonGlyphBorderHoverBrushKey = new ComponentResourceKey(typeof(NavigationBar), "ExpanderAlternateToggleButtonGlyphBorderHoverBrushKey");
				return fExpanderAlternateToggleButtonGlyphBorderHoverBrushKey;
			}
		}
		#endregion

		#region ExpanderAlternateToggleButtonGlyphBorderNormalBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey ExpanderAlternateToggleButtonGlyphBorderNormalBrushKey {
			get {
            if (fExpanderAlternateToggleButtonGlyphBorderNormalBrushKey == null) fExpanderAlternateToggleButtonGlyphBorderNormalBrushKey = new ComponentResourceKey(typeof(NavigationBar), "ExpanderAlternateToggleButtonGlyphBorderNormalBrushKey");
				return fExpanderAlternateToggleButtonGlyphBorderNormalBrushKey;
			}
		}
		#endregion

		#region ExpanderAlternateToggleButtonGlyphBorderPressedBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey ExpanderAlternateToggleButtonGlyphBorderPressedBrushKey {
			get {
            if (fExpanderAlternateToggleButtonGlyphBorderPressedBrushKey == null) fExpanderAlternateToggleButtonGlyphBorderPressedBrushKey = new ComponentResourceKey(typeof(NavigationBar), "ExpanderAlternateToggleButtonGlyphBorderPressedBrushKey");
				return fExpanderAlternateToggleButtonGlyphBorderPressedBrushKey;
			}
		}
		#endregion

		#region ExpanderAlternateToggleButtonGlyphFillBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey ExpanderAlternateToggleButtonGlyphFillBrushKey {
			get {
            if (fExpanderAlternateToggleButtonGlyphFillBrushKey == null) fExpanderAlternateToggleButtonGlyphFillBrushKey = new ComponentResourceKey(typeof(NavigationBar), "ExpanderAlternateToggleButtonGlyphFillBrushKey");
				return fExpanderAlternateToggleButtonGlyphFillBrushKey;
			}
		}
		#endregion

		#region ExpanderAlternateToggleButtonInnerBorderHoverBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey ExpanderAlternateToggleButtonInnerBorderHoverBrushKey {
			get {
            if (fExpanderAlternateToggleButtonInnerBorderHoverBrushKey == null) fExpanderAlternateToggleButtonInnerBorderHoverBrushKey = new ComponentResourceKey(typeof(NavigationBar), "ExpanderAlternateToggleButtonInnerBorderHoverBrushKey");
				return fExpanderAlternateToggleButtonInnerBorderHoverBrushKey;
			}
		}
		#endregion

		#region ExpanderAlternateToggleButtonInnerBorderNormalBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey ExpanderAlternateToggleButtonInnerBorderNormalBrushKey {
			get {
            if (fExpanderAlternateToggleButtonInnerBorderNormalBrushKey == null) fExpanderAlternateToggleButtonInnerBorderNormalBrushKey = new ComponentResourceKey(typeof(NavigationBar), "ExpanderAlternateToggleButtonInnerBorderNormalBrushKey");
				return fExpanderAlternateToggleButtonInnerBorderNormalBrushKey;
			}
		}
		#endregion

		#region ExpanderAlternateToggleButtonInnerBorderPressedBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey ExpanderAlternateToggleButtonInnerBorderPressedBrushKey {
			get {
            if (fExpanderAlternateToggleButtonInnerBorderPressedBrushKey == null) fExpanderAlternateToggleButtonInnerBorderPressedBrushKey = new ComponentResourceKey(typeof(NavigationBar), "ExpanderAlternateToggleButtonInnerBorderPressedBrushKey");
				return fExpanderAlternateToggleButtonInnerBorderPressedBrushKey;
			}
		}
		#endregion

		#region ExpanderAlternateToggleButtonOuterBorderHoverBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey ExpanderAlternateToggleButtonOuterBorderHoverBrushKey {
			get {
            if (fExpanderAlternateToggleButtonOuterBorderHoverBrushKey == null) fExpanderAlternateToggleButtonOuterBorderHoverBrushKey = new ComponentResourceKey(typeof(NavigationBar), "ExpanderAlternateToggleButtonOuterBorderHoverBrushKey");
				return fExpanderAlternateToggleButtonOuterBorderHoverBrushKey;
			}
		}
		#endregion

		#region ExpanderAlternateToggleButtonOuterBorderNormalBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey ExpanderAlternateToggleButtonOuterBorderNormalBrushKey {
			get {
            if (fExpanderAlternateToggleButtonOuterBorderNormalBrushKey == null) fExpanderAlternateToggleButtonOuterBorderNormalBrushKey = new ComponentResourceKey(typeof(NavigationBar), "ExpanderAlternateToggleButtonOuterBorderNormalBrushKey");
				return fExpanderAlternateToggleButtonOuterBorderNormalBrushKey;
			}
		}
		#endregion

		#region ExpanderAlternateToggleButtonOuterBorderPressedBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey ExpanderAlternateToggleButtonOuterBorderPressedBrushKey {
			get {
            if (fExpanderAlternateToggleButtonOuterBorderPressedBrushKey == null) fExpanderAlternateToggleButtonOuterBorderPressedBrushKey = new ComponentResourceKey(typeof(NavigationBar), "ExpanderAlternateToggleButtonOuterBorderPressedBrushKey");
				return fExpanderAlternateToggleButtonOuterBorderPressedBrushKey;
			}
		}
		#endregion

		#region ExpanderHeaderAccentBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey ExpanderHeaderAccentBrushKey {
			get {
            if (fExpanderHeaderAccentBrushKey == null) fExpanderHeaderAccentBrushKey = new ComponentResourceKey(typeof(NavigationBar), "ExpanderHeaderAccentBrushKey");
				return fExpanderHeaderAccentBrushKey;
			}
		}
		#endregion

		#region ExpanderHeaderBackgroundHoverBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey ExpanderHeaderBackgroundHoverBrushKey {
			get {
            if (fExpanderHeaderBackgroundHoverBrushKey == null) fExpanderHeaderBackgroundHoverBrushKey = new ComponentResourceKey(typeof(NavigationBar), "ExpanderHeaderBackgroundHoverBrushKey");
				return fExpanderHeaderBackgroundHoverBrushKey;
			}
		}
		#endregion

		#region ExpanderHeaderBackgroundNormalBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey ExpanderHeaderBackgroundNormalBrushKey {
			get {
            if (fExpanderHeaderBackgroundNormalBrushKey == null) fExpanderHeaderBackgroundNormalBrushKey = new ComponentResourceKey(typeof(NavigationBar), "ExpanderHeaderBackgroundNormalBrushKey");
				return fExpanderHeaderBackgroundNormalBrushKey;
			}
		}
		#endregion
		
		#region ExpanderHeaderForegroundNormalBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey ExpanderHeaderForegroundNormalBrushKey {
			get {
            if (fExpanderHeaderForegroundNormalBrushKey == null) fExpanderHeaderForegroundNormalBrushKey = new ComponentResourceKey(typeof(NavigationBar), "ExpanderHeaderForegroundNormalBrushKey");
				return fExpanderHeaderForegroundNormalBrushKey;
			}
		}
		#endregion

		#region HeaderAccentBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey HeaderAccentBrushKey {
			get {
            if (fHeaderAccentBrushKey == null) fHeaderAccentBrushKey = new ComponentResourceKey(typeof(NavigationBar), "HeaderAccentBrushKey");
				return fHeaderAccentBrushKey;
			}
		}
		#endregion
		
		#region HeaderButtonBackgroundHoverBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey HeaderButtonBackgroundHoverBrushKey {
			get {
            if (fHeaderButtonBackgroundHoverBrushKey == null) fHeaderButtonBackgroundHoverBrushKey = new ComponentResourceKey(typeof(NavigationBar), "HeaderButtonBackgroundHoverBrushKey");
				return fHeaderButtonBackgroundHoverBrushKey;
			}
		}
		#endregion
		
		#region HeaderButtonBackgroundPressedBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey HeaderButtonBackgroundPressedBrushKey {
			get {
            if (fHeaderButtonBackgroundPressedBrushKey == null) fHeaderButtonBackgroundPressedBrushKey = new ComponentResourceKey(typeof(NavigationBar), "HeaderButtonBackgroundPressedBrushKey");
				return fHeaderButtonBackgroundPressedBrushKey;
			}
		}
		#endregion
		
		#region HeaderForegroundNormalBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey HeaderForegroundNormalBrushKey {
			get {
            if (fHeaderForegroundNormalBrushKey == null) fHeaderForegroundNormalBrushKey = new ComponentResourceKey(typeof(NavigationBar), "HeaderForegroundNormalBrushKey");
				return fHeaderForegroundNormalBrushKey;
			}
		}
		#endregion

		#region HeaderBackgroundNormalBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey HeaderBackgroundNormalBrushKey {
			get {
            if (fHeaderBackgroundNormalBrushKey == null) fHeaderBackgroundNormalBrushKey = new ComponentResourceKey(typeof(NavigationBar), "HeaderBackgroundNormalBrushKey");
				return fHeaderBackgroundNormalBrushKey;
			}
		}
		#endregion
		
		#region MenuBackgroundBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey MenuBackgroundBrushKey {
			get {
            if (fMenuBackgroundBrushKey == null) fMenuBackgroundBrushKey = new ComponentResourceKey(typeof(NavigationBar), "MenuBackgroundBrushKey");
				return fMenuBackgroundBrushKey;
			}
		}
		#endregion
		
		#region MinimizedPopupToggleButtonBackgroundHoverBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey MinimizedPopupToggleButtonBackgroundHoverBrushKey {
			get {
            if (fMinimizedPopupToggleButtonBackgroundHoverBrushKey == null) fMinimizedPopupToggleButtonBackgroundHoverBrushKey = new ComponentResourceKey(typeof(NavigationBar), "MinimizedPopupToggleButtonBackgroundHoverBrushKey");
				return fMinimizedPopupToggleButtonBackgroundHoverBrushKey;
			}
		}
		#endregion
		
		#region MinimizedPopupToggleButtonBackgroundHoverSelectedBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey MinimizedPopupToggleButtonBackgroundHoverSelectedBrushKey {
			get {
            if (fMinimizedPopupToggleButtonBackgroundHoverSelectedBrushKey == null) fMinimizedPopupToggleButtonBackgroundHoverSelectedBrushKey = new ComponentResourceKey(typeof(NavigationBar), "MinimizedPopupToggleButtonBackgroundHoverSelectedBrushKey");
				return fMinimizedPopupToggleButtonBackgroundHoverSelectedBrushKey;
			}
		}
		#endregion
		
		#region MinimizedPopupToggleButtonBackgroundNormalBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey MinimizedPopupToggleButtonBackgroundNormalBrushKey {
			get {
            if (fMinimizedPopupToggleButtonBackgroundNormalBrushKey == null) fMinimizedPopupToggleButtonBackgroundNormalBrushKey = new ComponentResourceKey(typeof(NavigationBar), "MinimizedPopupToggleButtonBackgroundNormalBrushKey");
				return fMinimizedPopupToggleButtonBackgroundNormalBrushKey;
			}
		}
		#endregion
		
		#region MinimizedPopupToggleButtonBackgroundSelectedBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey MinimizedPopupToggleButtonBackgroundSelectedBrushKey {
			get {
            if (fMinimizedPopupToggleButtonBackgroundSelectedBrushKey == null) fMinimizedPopupToggleButtonBackgroundSelectedBrushKey = new ComponentResourceKey(typeof(NavigationBar), "MinimizedPopupToggleButtonBackgroundSelectedBrushKey");
				return fMinimizedPopupToggleButtonBackgroundSelectedBrushKey;
			}
		}
		#endregion
		
		#region MinimizedPopupToggleButtonForegroundDisabledBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey MinimizedPopupToggleButtonForegroundDisabledBrushKey {
			get {
            if (fMinimizedPopupToggleButtonForegroundDisabledBrushKey == null) fMinimizedPopupToggleButtonForegroundDisabledBrushKey = new ComponentResourceKey(typeof(NavigationBar), "MinimizedPopupToggleButtonForegroundDisabledBrushKey");
				return fMinimizedPopupToggleButtonForegroundDisabledBrushKey;
			}
		}
		#endregion
		
		#region MinimizedPopupToggleButtonForegroundNormalBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey MinimizedPopupToggleButtonForegroundNormalBrushKey {
			get {
            if (fMinimizedPopupToggleButtonForegroundNormalBrushKey == null) fMinimizedPopupToggleButtonForegroundNormalBrushKey = new ComponentResourceKey(typeof(NavigationBar), "MinimizedPopupToggleButtonForegroundNormalBrushKey");
				return fMinimizedPopupToggleButtonForegroundNormalBrushKey;
			}
		}
		#endregion
		
		#region PaneHeaderBackgroundHoverBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey PaneHeaderBackgroundHoverBrushKey {
			get {
            if (fPaneHeaderBackgroundHoverBrushKey == null) fPaneHeaderBackgroundHoverBrushKey = new ComponentResourceKey(typeof(NavigationBar), "PaneHeaderBackgroundHoverBrushKey");
				return fPaneHeaderBackgroundHoverBrushKey;
			}
		}
		#endregion
		
		#region PaneHeaderBackgroundHoverSelectedBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey PaneHeaderBackgroundHoverSelectedBrushKey {
			get {
            if (fPaneHeaderBackgroundHoverSelectedBrushKey == null) fPaneHeaderBackgroundHoverSelectedBrushKey = new ComponentResourceKey(typeof(NavigationBar), "PaneHeaderBackgroundHoverSelectedBrushKey");
				return fPaneHeaderBackgroundHoverSelectedBrushKey;
			}
		}
		#endregion
		
		#region PaneHeaderBackgroundNormalBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey PaneHeaderBackgroundNormalBrushKey {
			get {
            if (fPaneHeaderBackgroundNormalBrushKey == null) fPaneHeaderBackgroundNormalBrushKey = new ComponentResourceKey(typeof(NavigationBar), "PaneHeaderBackgroundNormalBrushKey");
				return fPaneHeaderBackgroundNormalBrushKey;
			}
		}
		#endregion
		
		#region PaneHeaderBackgroundSelectedBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey PaneHeaderBackgroundSelectedBrushKey {
			get {
            if (fPaneHeaderBackgroundSelectedBrushKey == null) fPaneHeaderBackgroundSelectedBrushKey = new ComponentResourceKey(typeof(NavigationBar), "PaneHeaderBackgroundSelectedBrushKey");
				return fPaneHeaderBackgroundSelectedBrushKey;
			}
		}
		#endregion
		
		#region PaneHeaderForegroundNormalBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey PaneHeaderForegroundNormalBrushKey {
			get {
            if (fPaneHeaderForegroundNormalBrushKey == null) fPaneHeaderForegroundNormalBrushKey = new ComponentResourceKey(typeof(NavigationBar), "PaneHeaderForegroundNormalBrushKey");
				return fPaneHeaderForegroundNormalBrushKey;
			}
		}
		#endregion
		
		#region PaneHeaderForegroundSelectedBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey PaneHeaderForegroundSelectedBrushKey {
			get {
            if (fPaneHeaderForegroundSelectedBrushKey == null) fPaneHeaderForegroundSelectedBrushKey = new ComponentResourceKey(typeof(NavigationBar), "PaneHeaderForegroundSelectedBrushKey");
				return fPaneHeaderForegroundSelectedBrushKey;
			}
		}
		#endregion

		#region SplitterBackgroundBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey SplitterBackgroundBrushKey {
			get {
            if (fSplitterBackgroundBrushKey == null) fSplitterBackgroundBrushKey = new ComponentResourceKey(typeof(NavigationBar), "SplitterBackgroundBrushKey");
				return fSplitterBackgroundBrushKey;
			}
		}
		#endregion

		#region WindowBackgroundBrushKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for a brush resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey WindowBackgroundBrushKey {
			get {
            if (fWindowBackgroundBrushKey == null) fWindowBackgroundBrushKey = new ComponentResourceKey(typeof(NavigationBar), "WindowBackgroundBrushKey");
				return fWindowBackgroundBrushKey;
			}
		}
		#endregion

		#region ExpanderStyleKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for the default expander style resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey ExpanderStyleKey {
			get {
            if (fExpanderStyleKey == null) fExpanderStyleKey = new ComponentResourceKey(typeof(NavigationBar), "ExpanderStyleKey");
				return fExpanderStyleKey;
			}
		}
		#endregion
		
		#region ExpanderAlternateStyleKey
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Returns the key for the alternate expander style resource.</summary>
		/// <value>An object or reference to a singleton object representing the resource key.</value>
		///////////////////////////////////////////////////////////////////////////////////////////////
		public static ResourceKey ExpanderAlternateStyleKey {
			get {
            if (fExpanderAlternateStyleKey == null) fExpanderAlternateStyleKey = new ComponentResourceKey(typeof(NavigationBar), "ExpanderAlternateStyleKey");
				return fExpanderAlternateStyleKey;
			}
		}
		#endregion
		
		#region DefaultUntintedGroups
		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Gets a <see cref="TintGroup"/> collection of the default untinted groups.</summary>
		/// <returns>A <see cref="TintGroup"/> collection.</returns>
		///////////////////////////////////////////////////////////////////////////////////////////////
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Untinted")]
		public static ICollection<TintGroup> DefaultUntintedGroups {
			get {
				Color transparentColor = Colors.Transparent;
				return new TintGroup[] {
					new TintGroup(NavigationBarTintGroupName.HeaderButtonState.ToString(), transparentColor),
					new TintGroup(NavigationBarTintGroupName.PaneState.ToString(), transparentColor)
				};
			}
		}
		#endregion

		///////////////////////////////////////////////////////////////////////////////////////////////
		/// <summary>Initializes a new instance of the <see cref="NavigationBarCommonDictionary"/> class.</summary>
		///////////////////////////////////////////////////////////////////////////////////////////////
		protected NavigationBarCommonDictionary() {
		}

    }
}

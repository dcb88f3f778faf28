using System;
using System.Collections.Generic;
using System.Windows;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Utility;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Adornments;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Adornments.Implementation
{
	/// <summary>
	/// Implements the base functionality of an <see cref="IAdornmentManager"/>.
	/// </summary>
	/// <typeparam name="TView">The type of <see cref="ITextView"/> to which this manager applies.</typeparam>
	public abstract class AdornmentManagerBase<TView> : IAdornmentManager
		where TView : ITextView
	{
		#region Adornment Flags

		/// <summary>
		/// Specifies base flags.
		/// </summary>
		[Flags]
		private enum AdornmentFlags
		{
			None							= 0x0000,
			
			IsOpen							= 0x0001,
			IsActive2						= 0x0002,
			ForLanguage						= 0x0004,
		}

		/// <summary>
		/// Stores a set of <see cref="AdornmentFlags"/>.
		/// </summary>
		private class FlagStore
		{
			private AdornmentFlags flags;

			internal bool HasFlag(AdornmentFlags flag)
			{
				return (flags & flag) == flag;
			}

			internal void SetFlag(AdornmentFlags flag, bool value)
			{
				if (value)
				{
					flags |= flag;
					return;
				}
				flags &= ~flag;
			}
		}

		#endregion

		#region Private Fields

		private IAdornmentLayer adornmentLayer;
		private TView view;

		#endregion

		#region Private Fields

		private FlagStore flags = new FlagStore();

		#endregion

		#region Constructor
		
		/// <summary>
		/// Initializes a new instance of the <see cref="AdornmentManagerBase{TView}"/> class.
		/// </summary>
		/// <param name="view">The <see cref="ITextView"/> to which the manager applies.</param>
		/// <param name="layerDefinition">An <see cref="AdornmentLayerDefinition"/> describing where the manager should work.</param>
		/// <exception cref="ArgumentNullException"><paramref name="view"/> is <see langword="null"/> -or - <paramref name="layerDefinition"/> is <see langword="null"/>.</exception>
		protected AdornmentManagerBase(TView view, AdornmentLayerDefinition layerDefinition)
			: this(view, layerDefinition, true)
		{ }
		
		/// <summary>
		/// Initializes a new instance of the <see cref="AdornmentManagerBase{TView}"/> class.
		/// </summary>
		/// <param name="view">The <see cref="ITextView"/> to which the manager applies.</param>
		/// <param name="layerDefinition">An <see cref="AdornmentLayerDefinition"/> describing where the manager should work.</param>
		/// <param name="isForLanguage">A value indicating whether the manager is only valid for the specific <paramref name="view"/>'s language.</param>
		/// <exception cref="ArgumentNullException"><paramref name="view"/> is <see langword="null"/> -or - <paramref name="layerDefinition"/> is <see langword="null"/>.</exception>
		protected AdornmentManagerBase(TView view, AdornmentLayerDefinition layerDefinition, bool isForLanguage)
		{
			if ((view == null) || (layerDefinition == null))
				throw new ArgumentNullException((view == null ? "view" : "layerDefinition"));
			
			// Initialize
			View = view;
			flags.SetFlag(AdornmentFlags.ForLanguage, isForLanguage);
			flags.SetFlag(AdornmentFlags.IsOpen, true);
			adornmentLayer = view.GetAdornmentLayer(layerDefinition);
			
			// Listen for the view to go away
			view.Closed += this.OnViewClosed;				
			
			// Listen for language changes if this manager is for a specific language
			if (flags.HasFlag(AdornmentFlags.ForLanguage))
			{
				view.SyntaxEditor.DocumentChanged += this.OnDocumentChanged;
				view.SyntaxEditor.DocumentLanguageChanged += this.OnDocumentLanguageChanged;
			}
		}

		#endregion

		#region Public Methods
		
		#region IAdornmentManager Members

		ITextView IAdornmentManager.View
		{
			get
			{
				return this.View;
			}
		}
		#endregion

		#region Event Handlers
		
		private void OnDocumentChanged(object sender, EditorDocumentChangedEventArgs e)
		{
			this.Close();
		}

		private void OnDocumentLanguageChanged(object sender, EditorDocumentLanguageChangedEventArgs e)
		{
			this.Close();
		}

		private void OnViewClosed(object sender, RoutedEventArgs e)
		{
			this.Close();
		}
		#endregion

		#endregion

		#region Private Methods

		/// <summary>
		/// Removes the entries in the specified <see cref="PropertyDictionary"/> whose value is this manager.
		/// </summary>
		/// <param name="properties">The <see cref="PropertyDictionary"/> to check.</param>
		private void RemoveOwnedOverrides(PropertyDictionary properties)
		{
			if (properties == null)
				return;

			foreach (object propID in properties.Keys)
			{
				object propIDOwner;
				if (properties.TryGetValue<object>(propID, out propIDOwner))
				{
					if (propIDOwner == (object)this)
						properties.Remove(propID);
				}
			}
		}

		#endregion
		
		#region Protected Methods
		
		#region IsActive (Protected)
		
		/// <summary>
		/// Called when the value of <see cref="IsActive"/> changes.
		/// </summary>
		protected virtual void OnIsActiveChanged()
		{
		}
		#endregion

		#region OnClosed
		
		/// <summary>
		/// Called when the manager is closed.
		/// </summary>
		protected virtual void OnClosed()
		{
		}
		#endregion

		#endregion

		#region Public Properties
		
		#region AdornmentLayer
		
		/// <summary>
		/// Gets the <see cref="IAdornmentLayer"/> owned by this manager.
		/// </summary>
		/// <value>The <see cref="IAdornmentLayer"/> owned by this manager.</value>
		public IAdornmentLayer AdornmentLayer
		{
			get
			{
				return adornmentLayer;
			}
		}
		#endregion

		#region Close
		
		/// <summary>
		/// Closes the manager.
		/// </summary>
		public void Close()
		{
			// Check if already closed
			if (flags.HasFlag(AdornmentFlags.IsOpen))
			{
				flags.SetFlag(AdornmentFlags.IsOpen, false);
				View.Closed -= this.OnViewClosed;

				if (flags.HasFlag(AdornmentFlags.ForLanguage))
				{
					View.SyntaxEditor.DocumentChanged -= this.OnDocumentChanged;
					View.SyntaxEditor.DocumentLanguageChanged -= this.OnDocumentLanguageChanged;
				}

				// This ensures we are still inactive, even if closed implicitly
				IsActive = false;

				this.RemoveOwnedOverrides(View.Properties);
				this.OnClosed();
			}
		}
		#endregion
		
		#region IsActive
		
		/// <summary>
		/// Gets or sets a value indicating whether this manager is active for the <see cref="View"/>.
		/// </summary>
		/// <value>
		/// <c>true</c> if the manager is active; otherwise, <c>false</c>.
		/// </value>
		public bool IsActive
		{
			get
			{
				return flags.HasFlag(AdornmentFlags.IsActive2);
			}
			set
			{
				if (flags.HasFlag(AdornmentFlags.IsActive2) != value)
				{
					flags.SetFlag(AdornmentFlags.IsActive2, value);
					this.OnIsActiveChanged();
				}
			}
		}
		#endregion

		#region View
		
		/// <summary>
		/// Gets the <see cref="ITextView"/> to which this manager applies.
		/// </summary>
		/// <value>The <see cref="ITextView"/> to which this manager applies.</value>
		public TView View
		{
			get
			{
				return view;
			}
			private set
			{
				view = value;
			}
		}
		#endregion

		#endregion
	}
}

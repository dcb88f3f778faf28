namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives {
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using QuaneniaSoftware.Text;
	using QuaneniaSoftware.Text.Utility;
	using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Margins;

	/// <summary>
	/// Represents a margin that displays an <see cref="IIndicator"/> for each lines.
	/// </summary>
	[System.ComponentModel.DesignTimeVisible(false)]
	public class EditorIndicatorMargin : Control, IEditorViewMargin {
		
		#region Constructors
		
		/// <summary>
		/// Initializes the <see cref="EditorIndicatorMargin"/> class.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static EditorIndicatorMargin() {
			IsTabStopProperty.OverrideMetadata(typeof(EditorIndicatorMargin), new FrameworkPropertyMetadata(false));
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(EditorIndicatorMargin), new FrameworkPropertyMetadata(typeof(EditorIndicatorMargin)));
			FocusableProperty.OverrideMetadata(typeof(EditorIndicatorMargin), new FrameworkPropertyMetadata(false));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EditorIndicatorMargin"/> class.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/> instance that contains the margin.</param>
		public EditorIndicatorMargin(IEditorView view) {
			view.MarginsDestroyed += new RoutedEventHandler(this.OnViewMarginsDestroyed);
		}

		#endregion

		#region IKeyedObject Interface

		/// <summary>
		/// Gets the key that uniquely identifies the class of objects.
		/// </summary>
		string IKeyedObject.Key {
			get { return @"Bookmark"; }
		}

		#endregion
		
		#region Event Handlers

		/// <summary>
		/// Called when the margins for the <see cref="IEditorView"/> have been destroyed.
		/// </summary>
		/// <param name="sender">The object that raised the event.</param>
		/// <param name="e">A <see cref="RoutedEventArgs"/> that contains event data.</param>
		private void OnViewMarginsDestroyed(object sender, RoutedEventArgs e) {
			IEditorView view = (IEditorView)sender;
			view.MarginsDestroyed -= new RoutedEventHandler(this.OnViewMarginsDestroyed);
		}

		#endregion
		
		#region IMargin Interface

		/// <summary>
		/// Gets a collection of <see cref="Ordering"/> objects that define how the margin is to be ordered with respect to other margins.
		/// </summary>
		/// <value>A <see cref="IEnumerable&lt;Ordering&gt;"/> instance.</value>
		public virtual IEnumerable<Ordering> Orderings {
			get {
				return new Ordering[] {
					new Ordering(@"Bookmark", OrderPlacement.Before),
					new Ordering(@"Bookmark", OrderPlacement.Before),
					new Ordering(@"Bookmark", OrderPlacement.Before)
				};
			}
		}

		#endregion
		
		#region IEditorViewMargin Interface

		/// <summary>
		/// Gets the placement where the margin will be placed.
		/// </summary>
		/// <value>The placement of the margin within the <see cref="SyntaxEditor"/> control.</value>
		public virtual EditorViewMarginPlacement Placement {
			get { return EditorViewMarginPlacement.ScrollableLeft; }
		}
		
		/// <summary>
		/// Gets the <see cref="FrameworkElement"/> providing visual content for the margin.
		/// </summary>
		public FrameworkElement VisualElement {
			get { return this; }
		}

		#endregion
		
	}
	
}

using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using QuaneniaSoftware.Windows.Media;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives
{
	/// <summary>
	/// A draggable <see cref="Thumb"/> that represents a horizontal or vertical splitter.
	/// </summary>
	[DesignTimeVisible(false)]
	public class EditorViewSplitter: Thumb
	{
		/// <summary>
		/// Identifies the <see cref="Orientation"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(@"Orientation", typeof(Orientation), typeof(EditorViewSplitter), new FrameworkPropertyMetadata(Orientation.Horizontal));
		DateTime lastDoubleClickTime = DateTime.Now;
		
		/// <summary>
		/// Static constructor.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static EditorViewSplitter()
		{
			// Should not be a tab stop
			Control.IsTabStopProperty.OverrideMetadata(typeof(EditorViewSplitter), new FrameworkPropertyMetadata(false));

			// Maps this control to the default style key
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(EditorViewSplitter), new FrameworkPropertyMetadata(typeof(EditorViewSplitter)));
			
			// Not focusable by default
			UIElement.FocusableProperty.OverrideMetadata(typeof(EditorViewSplitter), new FrameworkPropertyMetadata(false));
		}

		/// <summary>
		/// Called to invoke the protected method.
		/// </summary>
		internal void InvokeMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			this.OnMouseLeftButtonDown(e);
		}
		
		/// <summary>
		/// Is invoked whenever an unhandled MouseDown routed event reaches this element in its route.
		/// </summary>
		/// <param name="e">An object that describes the conditions of the invocation that causes this event.</param>
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			if (!e.Handled)
			{
				bool fireDoubleClick = ((DateTime.Now.Subtract(this.lastDoubleClickTime).TotalMilliseconds < DispatcherHelper.LongTimeoutMs));
				this.lastDoubleClickTime = DateTime.Now;
				
				if (fireDoubleClick)
				{
					EditorViewHost editorViewHost = this.Parent as EditorViewHost;
					if (editorViewHost != null)
					{
						SyntaxEditor editor = (SyntaxEditor)VisualTreeHelperExtended.GetAncestor(editorViewHost, typeof(SyntaxEditor));
						if (editor != null)
						{
							if (this.Orientation == Orientation.Horizontal)
							{
								if (editor.HorizontalSplitPercentage <= 0.1)
									editor.HorizontalSplitPercentage = EditorViewHost.DefaultSplitPercentage;
								else
									editor.HasHorizontalSplit = false;
							}
							else
							{
								if (editor.VerticalSplitPercentage <= 0.1)
									editor.VerticalSplitPercentage = EditorViewHost.DefaultSplitPercentage;
								else
									editor.HasVerticalSplit = false;
							}

							e.Handled = true;
						}
					}
				}
			}
			
			// Call base method
			base.OnMouseLeftButtonDown(e);
		}

		/// <summary>
		/// Gets or sets the orientation of the splitter.
		/// </summary>
		/// <value>
		/// <see cref="Orientation.Horizontal"/> if this <see cref="EditorViewSplitter"/> is horizontal (splits above and below); otherwise, <see cref="Orientation.Vertical"/>.
		/// The initial value is <see cref="Orientation.Horizontal"/>.
		/// </value>
		public Orientation Orientation
		{
			get { return (Orientation)this.GetValue(OrientationProperty); }
			set { this.SetValue(OrientationProperty, value); }
		}
	}
}

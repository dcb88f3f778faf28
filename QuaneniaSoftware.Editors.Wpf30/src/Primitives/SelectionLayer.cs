using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Diagnostics.CodeAnalysis;
using QuaneniaSoftware.Windows.Data;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives
{
	/// <summary>
	/// Represents a layer that shows selection in a text view.
	/// </summary>
	[System.ComponentModel.DesignTimeVisible(false)]
	public class SelectionLayer : FrameworkElement
	{
		/// <summary>
		/// Identifies for the <see cref="SelectionBrush"/> property.
		/// </summary>
		public static readonly DependencyProperty SelectionBrushProperty;

		/// <summary>
		/// Identifies for the <see cref="SelectionFirstIndex"/> property.
		/// </summary>
		public static readonly DependencyProperty SelectionFirstIndexProperty;

		/// <summary>
		/// Identifies for the <see cref="SelectionLength"/> property.
		/// </summary>
		public static readonly DependencyProperty SelectionLengthProperty;

		/// <summary>
		/// Identifies for the <see cref="TextView"/> property.
		/// </summary>
		public static readonly DependencyProperty TextViewProperty;

		/// <summary>
		/// Initializes the <see cref="SelectionLayer"/> class.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static SelectionLayer()
		{
			SelectionBrushProperty = DependencyProperty.RegisterAttached("SelectionBrush", typeof(Brush), typeof(SelectionLayer),
				new FrameworkPropertyMetadata(SystemColors.HighlightBrush, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));

			SelectionLengthProperty = DependencyProperty.Register("SelectionLength", typeof(int), typeof(SelectionLayer),
				new FrameworkPropertyMetadata((int)0, FrameworkPropertyMetadataOptions.AffectsRender), 
				new ValidateValueCallback(ValidationHelper.ValidateInt32IsPositive));

			SelectionFirstIndexProperty = DependencyProperty.Register("SelectionFirstIndex", typeof(int), typeof(SelectionLayer),
				new FrameworkPropertyMetadata((int)0, FrameworkPropertyMetadataOptions.AffectsRender), 
				new ValidateValueCallback(ValidationHelper.ValidateInt32IsPositive));

			TextViewProperty = Editors.Primitives.TextViewLayer.TextViewProperty.AddOwner(typeof(SelectionLayer),
				new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

			FocusableProperty.OverrideMetadata(typeof(SelectionLayer), new FrameworkPropertyMetadata(false));
			IsHitTestVisibleProperty.OverrideMetadata(typeof(SelectionLayer), new FrameworkPropertyMetadata(false));
			OpacityProperty.OverrideMetadata(typeof(SelectionLayer), new FrameworkPropertyMetadata(0.4));
		}

		#region SelectionBrush Property

		/// <summary>
		/// Gets or sets the <see cref="Brush"/> that describes the selection color.
		/// </summary>
		/// <value>A <see cref="Brush"/> value that describes the selection color.</value>
		public Brush SelectionBrush
		{
			get
			{
				return (Brush)GetValue(SelectionBrushProperty);
			}
			set
			{
				SetValue(SelectionBrushProperty, value);
			}
		}

		#endregion

		#region SelectionFirstIndex Property

		/// <summary>
		/// Gets or sets the index of the first selected item.
		/// </summary>
		/// <value>An <see cref="Int32"/> that represents the index of the first selected item.</value>
		public int SelectionFirstIndex
		{
			get
			{
				return (int)GetValue(SelectionFirstIndexProperty);
			}
			set
			{
				SetValue(SelectionFirstIndexProperty, value);
			}
		}

		#endregion

		#region SelectionLength Property

		/// <summary>
		/// Gets or sets the number of selected items.
		/// </summary>
		/// <value>An <see cref="Int32"/> that represents the number of selected items.</value>
		public int SelectionLength
		{
			get
			{
				return (int)GetValue(SelectionLengthProperty);
			}
			set
			{
				SetValue(SelectionLengthProperty, value);
			}
		}

		#endregion

		/// <summary>
		/// When overridden in a derived class, participates in rendering operations directed by the layout system.
		/// </summary>
		/// <param name="drawingContext">The drawing instructions for a specific element.</param>
		protected override void OnRender(DrawingContext drawingContext) {
		    if (!this.IsVisible) {
		        return;
		    }
		    ITextView textView = this.TextView;
		    Brush selectionBrush = this.SelectionBrush;
		    if (textView == null) {
		        drawingContext.DrawRectangle(selectionBrush, null, new Rect(0, 0, this.ActualWidth, this.ActualHeight));
		    } else {
		        if (this.SelectionLength == 0) {
		            return;
		        }
		        if (selectionBrush != null) {
                    IList<Rect> bounds = textView.GetBounds(SelectionFirstIndex, SelectionLength);
		            if (bounds != null) {
		                double height = Math.Ceiling(textView.Height);
		                using (IEnumerator<Rect> enumerator = bounds.GetEnumerator()) {
		                    while (enumerator.MoveNext()) {
		                        Rect r = enumerator.Current;
		                        double left = Math.Floor(r.Left);
		                        double right = Math.Ceiling(r.Right);
		                        drawingContext.DrawRectangle(selectionBrush, null, new Rect(left, 0, right - left + 1, height));
		                    }
		                }
		            }
		        }
		    }
		}

		#region TextView Property

		/// <summary>
		/// Gets or sets the <see cref="ITextView"/> that provides formatted text lines.
		/// </summary>
		/// <value>The <see cref="ITextView"/> that provides formatted text lines.</value>
		public ITextView TextView
		{
			get
			{
				return (ITextView)GetValue(TextViewProperty);
			}
			set
			{
				SetValue(TextViewProperty, value);
			}
		}

		#endregion
	}
}

using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using QuaneniaSoftware.Windows;
using ProductResources = QuaneniaSoftware.Products.Editors.Resources;


namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar {
	/// <summary>
	/// Represents a button within a <see cref="Calendar"/> control that supports custom styling.
	/// </summary>
	[System.ComponentModel.DesignTimeVisible(false)]
	public class CalendarButton : Button {

		/// <summary>
		/// Initializes static members of the <see cref="CalendarButton"/> class.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static CalendarButton() {
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CalendarButton), new FrameworkPropertyMetadata(typeof(CalendarButton)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CalendarButton"/> class.
		/// </summary>
		/// <overloads>
		/// Initializes a new instance of the <see cref="CalendarButton"/> class.
		/// </overloads>
		public CalendarButton()
			: base() {

		}


	}

}

/*
 * Builds a WPF page in code with three parts: a read-only box showing the chosen zone path next to
 * a button that raises SelectZonePropertyCommand, a two-way text box for the new value, and a
 * check box that switches between immediate and animated updates. Whoever handles the command is
 * expected to set ZonePath. Each change of ZonePath recomputes the read-only IsValid, which is
 * true for any non-empty path. Value, ZonePath, PropertyUpdateType and Duration bind two-way by
 * default, so the wizard can bind to them and read the user's choices back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Daltemex.Controls;
using Daltemex.Presentation.Controls.Animation;

namespace Daltemex.Presentation.Controls
{
	/// <summary>
	/// The add-action wizard's page for an action that updates a zone property: the property (its zone path, picked
	/// through SelectZonePropertyCommand), the new value, and whether the value is set at once or animated over a
	/// duration. It is valid once a zone property is chosen.
	/// </summary>
	public class UpdateZoneWizardPage : ContentControl
	{
		/// <summary>
		/// No handler is attached here; a button bound to a routed command stays disabled until an
		/// ancestor supplies a CommandBinding for it.
		/// </summary>
		public static readonly RoutedCommand SelectZonePropertyCommand = new RoutedCommand("SelectZoneProperty", typeof(UpdateZoneWizardPage));

		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(UpdateZoneWizardPage),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
		public static readonly DependencyProperty ZonePathProperty = DependencyProperty.Register("ZonePath", typeof(string), typeof(UpdateZoneWizardPage),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnZonePathChanged));
		public static readonly DependencyProperty PropertyUpdateTypeProperty = DependencyProperty.Register("PropertyUpdateType", typeof(PropertyUpdateType), typeof(UpdateZoneWizardPage),
			new FrameworkPropertyMetadata(PropertyUpdateType.OnValueChange, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
		/// <summary>
		/// Defaults to one second; no control on this page edits it.
		/// </summary>
		public static readonly DependencyProperty DurationProperty = DependencyProperty.Register("Duration", typeof(TimeSpan), typeof(UpdateZoneWizardPage),
			new FrameworkPropertyMetadata(TimeSpan.FromSeconds(1), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
		/// <summary>
		/// Written only through this key, in OnZonePathChanged; it starts false because no path is
		/// chosen yet.
		/// </summary>
		private static readonly DependencyPropertyKey IsValidPropertyKey = DependencyProperty.RegisterReadOnly("IsValid", typeof(bool), typeof(UpdateZoneWizardPage),
			new PropertyMetadata(false));
		public static readonly DependencyProperty IsValidProperty = IsValidPropertyKey.DependencyProperty;

		public UpdateZoneWizardPage()
		{
			var panel = new StackPanel { Margin = new Thickness(4) };

			var pathBox = new TextBox { IsReadOnly = true, Margin = new Thickness(2) };
			// The page itself is the source, so the box shows ZonePath whatever the DataContext
			// is.
			pathBox.SetBinding(TextBox.TextProperty, new System.Windows.Data.Binding("ZonePath") { Source = this });
			var select = new Button { Content = "...", Command = SelectZonePropertyCommand, Margin = new Thickness(2) };
			var pathRow = new DockPanel();
			DockPanel.SetDock(select, Dock.Right);
			pathRow.Children.Add(select);
			pathRow.Children.Add(pathBox);
			panel.Children.Add(pathRow);

			var valueBox = new TextBox { Margin = new Thickness(2) };
			// A TextBox pushes text back on focus loss, so Value takes a string then, whatever
			// type the zone property has.
			valueBox.SetBinding(TextBox.TextProperty, new System.Windows.Data.Binding("Value") { Source = this, Mode = System.Windows.Data.BindingMode.TwoWay });
			panel.Children.Add(valueBox);

			// Starts unchecked to match the OnValueChange default; the check box only writes
			// PropertyUpdateType and does not follow it when it is set from outside.
			var animate = new CheckBox { Content = "Animate", Margin = new Thickness(2) };
			animate.Checked += (s, e) => PropertyUpdateType = PropertyUpdateType.Animate;
			animate.Unchecked += (s, e) => PropertyUpdateType = PropertyUpdateType.OnValueChange;
			panel.Children.Add(animate);
			Content = panel;
		}

		public object Value { get { return GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }

		public string ZonePath { get { return (string)GetValue(ZonePathProperty); } set { SetValue(ZonePathProperty, value); } }

		public PropertyUpdateType PropertyUpdateType { get { return (PropertyUpdateType)GetValue(PropertyUpdateTypeProperty); } set { SetValue(PropertyUpdateTypeProperty, value); } }

		public TimeSpan Duration { get { return (TimeSpan)GetValue(DurationProperty); } set { SetValue(DurationProperty, value); } }

		public bool IsValid { get { return (bool)GetValue(IsValidProperty); } }

		private static void OnZonePathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// For example, null or "" gives false and any other text gives true; the path itself
			// is not checked further.
			d.SetValue(IsValidPropertyKey, !string.IsNullOrEmpty(e.NewValue as string));
		}
	}
}

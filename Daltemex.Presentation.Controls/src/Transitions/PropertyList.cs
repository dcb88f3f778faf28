using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Daltemex.Presentation.Transitions;

namespace Daltemex.Presentation.Controls.Transitions
{
	/// <summary>
	/// The settings of a transition (or of the effect an effect transition draws) as a list of named editors, each from
	/// TransitionEditorCache for its property and bound to the transition's value.
	/// </summary>
	public class PropertyList : ItemsControl
	{
		public static readonly DependencyProperty TransitionProperty = DependencyProperty.Register("Transition", typeof(Transition), typeof(PropertyList),
			new UIPropertyMetadata(null, (d, e) => ((PropertyList)d).Fill()));

		public Transition Transition
		{
			get { return (Transition)GetValue(TransitionProperty); }
			set { SetValue(TransitionProperty, value); }
		}

		private void Fill()
		{
			Items.Clear();
			var transition = Transition;
			if (transition == null)
				return;
			var effectTransition = transition as EffectTransition;
			Add(transition);
			if (effectTransition != null && effectTransition.Effect != null)
				Add(effectTransition.Effect);
		}

		private void Add(DependencyObject target)
		{
			foreach (var property in PropertyManager.GetPropertiesForOwner(target.GetType()).Where(p => !p.ReadOnly && p.PropertyType != typeof(TransitionEffect)))
			{
				var row = new DockPanel { Margin = new Thickness(2) };
				var label = new TextBlock { Text = property.Name, Width = 120 };
				var editor = new ContentControl { Content = new PropertyValue(target, property), ContentTemplate = TransitionEditorCache.GetTemplate(property) };
				row.Children.Add(label);
				row.Children.Add(editor);
				Items.Add(row);
			}
		}

		/// <summary>One property of the transition, as the editors bind it (Value).</summary>
		private sealed class PropertyValue
		{
			private readonly DependencyObject _Target;
			private readonly DependencyProperty _Property;

			public PropertyValue(DependencyObject target, DependencyProperty property)
			{
				_Target = target;
				_Property = property;
			}

			public object Value
			{
				get { return _Target.GetValue(_Property); }
				set { _Target.SetValue(_Property, value); }
			}
		}
	}
}

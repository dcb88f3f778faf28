/*
 * Supplies and caches the DataTemplates used as property editors for transitions. Templates come
 * from a XAML resource dictionary, which is loaded from this assembly on first use. A dependency
 * property first looks for an entry keyed by owner type and property name, then falls back to the
 * template for its value type. Type lookup maps a few primitive types to named entries, builds a
 * ComboBox for enums, and otherwise uses the string editor. Results are memoized per key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using System.IO;
using System.Reflection;

namespace Daltemex.Presentation.Controls
{
	public static class TransitionEditorCache
	{
		/// <summary>
		/// Turns enum values into localized text from the PropertyResources set; it is used only by
		/// the enum combo item template.
		/// </summary>
		private static EnumValueToStringConverter _Converter=new EnumValueToStringConverter()
		{
			ResourceAssembly=Assembly.GetExecutingAssembly().GetName().Name,
			ResourceManager="Daltemex.Presentation.Controls.Transitions.PropertyResources"
		};
		private const string	ResourceLocation=@"/Daltemex.Presentation.Controls;Component/Transitions/TransitionEditorResources.xaml";
		private static ResourceDictionary _EditorDictionary=null;
		private static Dictionary<Type,DataTemplate> _Templates=null;
		private static Dictionary<DependencyProperty,DataTemplate> _PropertyTemplates=null;
	
		public static DataTemplate GetTemplate(DependencyProperty property)
		{
			if(property  ==  null) throw new ArgumentNullException("property");
			// LoadDictionary also creates both caches, so it must run before either cache is read.
			if(_EditorDictionary  ==  null) LoadDictionary();
			if(_PropertyTemplates.ContainsKey(property)) return _PropertyTemplates[property];
			DataTemplate template;
			// For a property Duration owned by a class Fade, the key is "Fade.DurationEditor".
			string name=String.Format("{0}.{1}Editor",property.OwnerType.Name,property.Name);
			if(_EditorDictionary.Contains(name))
			{
				template=_EditorDictionary[name] as DataTemplate;
			}
			else
			{
				template=GetTemplate(property.PropertyType);
			}
			// The result is stored even when the entry is not a DataTemplate, which makes it null.
			_PropertyTemplates.Add(property,template);
			return template;
		}
	
		/// <summary>Geta an editor template for a given field/property type</summary>
		public static DataTemplate GetTemplate(Type type)
		{
			if(_EditorDictionary  ==  null) LoadDictionary();
			if(_Templates.ContainsKey(type)) return _Templates[type];
			DataTemplate template;
			if(type==typeof(string))
			{
				template=_EditorDictionary["StringEditor"] as DataTemplate;
			}
			else if(type==typeof(int))
			{
				template=_EditorDictionary["IntegerEditor"] as DataTemplate;
			}
			else if(type==typeof(double) || type==typeof(float))
			{
				// float shares the double editor.
				template=_EditorDictionary["DoubleEditor"] as DataTemplate;
			}
			else if(type==typeof(bool))
			{
				template=_EditorDictionary["BooleanEditor"] as DataTemplate;
			}
			else if(type==typeof(TimeSpan))
			{
				template=_EditorDictionary["TimeSpanEditor"] as DataTemplate;
			}
			else if(type==typeof(Vector))
			{
				template=_EditorDictionary["VectorEditor"] as DataTemplate;
			}
			else if(type.IsEnum)
			{
				template=new DataTemplate();
				template.VisualTree=new FrameworkElementFactory(typeof(ComboBox));
				// Two-way binding to Value on the data context writes the chosen enum member back.
				template.VisualTree.SetBinding(Selector.SelectedItemProperty,new Binding()
				{
					Mode=BindingMode.TwoWay,
					Path=new PropertyPath("Value")
				});
				template.VisualTree.SetValue(ItemsControl.ItemsSourceProperty,Enum.GetValues(type));
				DataTemplate itemTemplate=new DataTemplate();
				itemTemplate.VisualTree=new FrameworkElementFactory(typeof(TextBlock));
				// With no path, each enum value itself is passed to the converter.
				itemTemplate.VisualTree.SetBinding(TextBlock.TextProperty,new Binding()
				{
					Mode=BindingMode.OneWay,
					Converter=_Converter
				});
				template.VisualTree.SetValue(ItemsControl.ItemTemplateProperty,itemTemplate);
			}
			else
			{
				// Unknown types reuse the string editor, and the result is then cached under this
				// type as well.
				template=GetTemplate(typeof(string));
				
			}
			// A missing entry yields null, which is not cached, so later calls look it up again.
			if(template!=null) _Templates.Add(type,template);
			return template;
		}
		
		private static void LoadDictionary()
		{
			// If the loaded XAML is not a ResourceDictionary, `as` leaves the dictionary null.
			_EditorDictionary=Application.LoadComponent(new Uri(ResourceLocation,UriKind.Relative)) as ResourceDictionary;
			_Templates=new Dictionary<Type,DataTemplate>();
			_PropertyTemplates=new Dictionary<DependencyProperty,DataTemplate>();
		}
	}
}

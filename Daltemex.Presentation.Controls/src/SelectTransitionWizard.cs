/*
 * Lets the user pick a transition from a fixed list of transition and effect types, then edit its
 * properties. The first page shows a list box bound to the type array. The first entry finishes
 * through Done with no transition, and any other entry goes through Next to a property page that
 * is built on first use. The Transition dependency property works both ways: the page handlers
 * write the built transition into it, and setting it from outside moves the list selection to the
 * matching type.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using Daltemex.Controls;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Controls.Transitions;
using Daltemex.Presentation.Transitions;

namespace Daltemex.Presentation.Controls
{
	public sealed class SelectTransitionWizard : Wizard
	{
		private WizardPage					_FirstPage, _PropertyPage;
		private PropertyList				_PropertyList;
		
		public static readonly DependencyProperty TransitionProperty=DependencyProperty.Register	(	"Transition",
																										typeof(Transition),
																										typeof(SelectTransitionWizard),
																										new UIPropertyMetadata(null,TransitionPropertyChanged)
																									);
		
		public Transition Transition
		{
			get{return (Transition)GetValue(TransitionProperty);}
			set{SetValue(TransitionProperty,value);}
		}
		
		/// <summary>
		/// Order matters: index 0 counts as no transition in GetTransition and the selection
		/// handler. The list shows entries in this order, and effect types are wrapped in an
		/// EffectTransition when built.
		/// </summary>
		private static readonly Type[] Transitions=new Type[]	{	typeof(CutTransition),
																	typeof(RandomEffectTransition),
																	typeof(BlindsTransitionEffect),
																	typeof(CircleRevealTransitionEffect),
																	typeof(CircleStretchTransitionEffect),
																	typeof(FadeTransitionEffect),
																	typeof(LineRevealTransitionEffect),
																	typeof(MostBrightTransitionEffect),
																	typeof(RadialWiggleTransitionEffect),
																	typeof(RandomCircleRevealTransitionEffect),
																	typeof(RippleTransitionEffect),
																	typeof(ShrinkTransitionEffect),
																	typeof(SlideTransitionEffect),
																	typeof(SwirlTransitionEffect),
																	typeof(WaterTransitionEffect),
																	typeof(WaterfallTransitionEffect)
																};
		private ListBox						_TransitionListBox;
		
		public SelectTransitionWizard()
		{
			_FirstPage=new WizardPage();
			_FirstPage.HasNext=true;
			_FirstPage.HasDone=false;
			_FirstPage.HasCancel=true;
			_FirstPage.HasPrevious=false;
			_FirstPage.Title=Daltemex.Presentation.Controls.Transitions.Resources.SetTransition;
			_FirstPage.Header=Daltemex.Presentation.Controls.Transitions.Resources.SelectTransitionTypeHeader;
			
			_TransitionListBox=BuildTransitionListContent();
			_FirstPage.Content=_TransitionListBox;
			// A new ListBox has no selection, so this starts false until the user or the
			// Transition property selects an entry.
			_FirstPage.CanContinue=_TransitionListBox.SelectedIndex != -1;
			// The property page is created once and reused; each Next stores the transition in
			// Transition and hands that same instance to the property list for editing.
			_FirstPage.Next=(source,param)=>
			{
				if(_PropertyPage  ==  null) CreatePropertyPage();
				Transition=GetTransition();
				_PropertyList.Transition=Transition;
				return _PropertyPage;
			};
			// The selection handler enables Done here only for the first entry, for which
			// GetTransition yields null.
			_FirstPage.Done=(source,param)=>Transition=GetTransition();
			FirstPage=_FirstPage;
			
		}
		
		// Constraction Helpers
		//=========================================
		private void CreatePropertyPage()
		{
			// Create
			_PropertyPage=new WizardPage();
			_PropertyPage.HasDone=true;
			_PropertyPage.CanContinue=true;
			_PropertyPage.HasCancel=true;
			_PropertyPage.HasPrevious=true;
			_PropertyPage.Title=Daltemex.Presentation.Controls.Transitions.Resources.SetTransitionPropertiesTitle;
			_PropertyPage.Header=Daltemex.Presentation.Controls.Transitions.Resources.SetTransitionPropertiesHeader;
			// Going back shows the same first page with its selection kept, so a second Next can
			// reuse the transition already being edited.
			_PropertyPage.Previous=(source)=>_FirstPage;
			_PropertyList=new PropertyList();
			_PropertyPage.Content=_PropertyList;
		}
		//=========================================
		private static void TransitionPropertyChanged(DependencyObject d,DependencyPropertyChangedEventArgs e)
		{
			// A null value selects the first entry. Otherwise the type that matches the
			// transition, or the Effect of an EffectTransition, is selected. If no type matches,
			// FirstOrDefault gives null and the selection is cleared. Either change raises
			// listBox_SelectionChanged, which updates the page buttons.
			SelectTransitionWizard wizard=d as SelectTransitionWizard;
			Transition transition=e.NewValue as Transition;
			if(transition  ==  null)
			{
				wizard._TransitionListBox.SelectedIndex=0;
				return;
			}
			wizard._TransitionListBox.SelectedItem=Transitions.FirstOrDefault(t=>
			{
				if(t==transition.GetType()) return true;
				EffectTransition effectTransition=transition as EffectTransition;
				return effectTransition  !=  null && t==effectTransition.Effect.GetType();
			});
		}
		//=========================================
		private ListBox BuildTransitionListContent()
		{
			string assemblyName=Assembly.GetExecutingAssembly().FullName;
			// Keeps only the simple assembly name, e.g. "Daltemex.Presentation.Controls, Version=…"
			// becomes "Daltemex.Presentation.Controls".
			assemblyName=assemblyName.Substring(0,assemblyName.IndexOf(','));
			// Looks up a localized name and description for each Type item in the named resource
			// set of this assembly.
			TypeToStringConverter converter=new TypeToStringConverter()
			{
				ResourceManager="Daltemex.Presentation.Controls.Transitions.Resources",
				ResourceAssembly=assemblyName
			};
			ListBox listBox=new ListBox()
			{
				VerticalAlignment=VerticalAlignment.Stretch,
				HorizontalAlignment=HorizontalAlignment.Stretch
			};
			listBox.ItemsSource=Transitions;
			DataTemplate itemTemplate=new DataTemplate();
			FrameworkElementFactory textFactory=new FrameworkElementFactory(typeof(TextBlock));
			textFactory.SetValue(FrameworkElement.MarginProperty,new Thickness(2));
			// The binding has no path, so the converter gets the Type item itself, and the
			// parameter chooses which text to fetch.
			textFactory.SetBinding(TextBlock.TextProperty,new Binding()
			{
				Converter=converter,
				ConverterParameter="Name"
			});
			textFactory.SetBinding(FrameworkElement.ToolTipProperty,new Binding()
			{
				Converter=converter,
				ConverterParameter="Description"
			});
			itemTemplate.VisualTree=textFactory;
			listBox.ItemTemplate=itemTemplate;
			listBox.SelectionChanged+=listBox_SelectionChanged;
			return listBox;
		}
		//=========================================
		private void listBox_SelectionChanged(object sender,SelectionChangedEventArgs e)
		{
			ListBox listBox=sender as ListBox;
			// For example, index 0 shows only Done, while index 3 shows only Next.
			if(listBox.SelectedIndex==0)
			{
				_FirstPage.HasNext=false;
				_FirstPage.HasDone=true;
			}
			else
			{
				_FirstPage.HasDone=false;
				_FirstPage.HasNext=true;
			}
			_FirstPage.CanContinue=listBox.SelectedIndex != -1;
		}
		//=========================================
		private Transition GetTransition()
		{
			Type type=_TransitionListBox.SelectedItem as Type;
			// Reading SelectedItem and SelectedIndex together covers both an empty selection and
			// the first entry.
			if(type  ==  null || _TransitionListBox.SelectedIndex == 0) return null;
			// The random transition is a shared instance rather than a new object.
			if(type==typeof(RandomEffectTransition)) return RandomEffectTransition.Instance;
			// An existing transition of the chosen type is returned unchanged, so property edits
			// survive moving back and forth between pages.
			if(Transition  !=  null)
			{
				if(Transition.GetType()==type) return Transition;
				EffectTransition effectTransition=Transition as EffectTransition;
				if(effectTransition  !=  null && type==effectTransition.Effect.GetType()) return effectTransition;
			}
			
			// Each listed type needs a public parameterless constructor for this reflection call.
			ConstructorInfo ctor=type.GetConstructor(Type.EmptyTypes);
			object instance=ctor.Invoke(null);
			TransitionEffect effect=instance as TransitionEffect;
			if(effect!=null) return new EffectTransition(effect);
			// A type that is neither a TransitionEffect nor a Transition yields null here.
			Transition transition=instance as Transition; // Take all Transitions.
			return transition;
		}
	}
}

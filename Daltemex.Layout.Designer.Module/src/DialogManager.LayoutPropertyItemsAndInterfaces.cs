/*
 * Supplies the property-grid items the layout designer uses to edit a ContainerZone's width,
 * height, background and in and out transitions, and implements the dialog members of
 * ILayoutDialogManager and IActionDialogManager. LayoutPropertyItem ties one of those five
 * properties to an editor template. Its constructor reads the starting value, CommitSourceValue
 * writes an edit back through the IPropertyManager, and GetSourceValue re-reads the zone.
 * LayoutPropertyGroupDescription puts grid items into Metadata, Layout or Misc groups by their
 * runtime type. The explicit interface members forward their arguments unchanged to same-named
 * methods. The message box is owned by the window on top of WindowStack.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Globalization;
using System.Windows;
using Daltemex.Controls;
using Daltemex.Controls.Dialogs;
using Daltemex.Data;
using Daltemex.Moxie.PropertyEditor;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Design.Dialogs;
using Daltemex.Presentation.Design.Properties;
using Daltemex.Presentation.Effects;
using Daltemex.Presentation.Transitions;
using Daltemex.Presentation.Zones;
using Daltemex.Presentation.Zones.Resources.Web.Automation;
using MessageBox = System.Windows.MessageBox;

namespace Daltemex.Presentation.Design
{
	internal sealed partial class DialogManager : Presentation.Controls.DialogManager, ILayoutDialogManager
	{
		private sealed class LayoutPropertyGroupDescription : GroupDescription
		{
			/// <summary>
			/// Grouping depends only on the item's type; level and culture are ignored. Any item
			/// that is neither a metadata field nor a layout item goes to the Misc group.
			/// </summary>
			public override object GroupNameFromItem(object item, int level, CultureInfo culture)
			{
				if (item is MetadataFieldItem)
				{
					return MetadataHeaderTemplateSelector.GroupName.Metadata;
				}

				if (item is LayoutPropertyItem)
				{
					return Properties.Resources.Layout;
				}

				return Properties.Resources.Misc;
			}
		}

		/// <summary>
		/// Each instance edits exactly one property of one zone, chosen by the LayoutProperty
		/// passed to the constructor and fixed after that.
		/// </summary>
		private sealed class LayoutPropertyItem : EditPropertyItem
		{
			public enum LayoutProperty
			{
				Width,
				Height,
				BackgroundColor,
				TransitionIn,
				TransitionOut
			}

			public LayoutProperty Property
			{
				get;
				private set;
			}

			public IPropertyManager PropertyManager
			{
				get;
				private set;
			}

			public ContainerZone Target
			{
				get;
				private set;
			}

			public LayoutPropertyItem(IPropertyManager propertyManager, ContainerZone target, LayoutProperty property)
			{
				PropertyManager = propertyManager;
				Target = target;
				Property = property;

				// Width and Height share the "Canvas.Size" editor, and both transitions share the
				// editor registered for the Transition type, so the Property value alone tells
				// their commits apart.
				switch (property)
				{
					case LayoutProperty.Width:
						Name = ZoneResourcesHelper.GetPropertyString(ZonePropertyEnum.Width);
						Value = Target.Width;
						Editor = EditorTemplateCache.GetTemplate("Canvas.Size");
						break;
					case LayoutProperty.Height:
						Name = ZoneResourcesHelper.GetPropertyString(ZonePropertyEnum.Height);
						Value = Target.Height;
						Editor = EditorTemplateCache.GetTemplate("Canvas.Size");
						break;
					case LayoutProperty.BackgroundColor:
						Name = Properties.Resources.Background;
						Value = Target.Background;
						Editor = EditorTemplateCache.GetTemplate("BrushEditor");
						break;
					case LayoutProperty.TransitionIn:
						Name = ZoneResourcesHelper.GetPropertyString(ZonePropertyEnum.TransitionIn);
						Value = Target.TransitionIn;
						Editor = EditorTemplateCache.GetTemplate(typeof (Transition));
						break;
					case LayoutProperty.TransitionOut:
						Name = ZoneResourcesHelper.GetPropertyString(ZonePropertyEnum.TransitionOut);
						Value = Target.TransitionOut;
						Editor = EditorTemplateCache.GetTemplate(typeof (Transition));
						break;
				}
			}

			/// <summary>
			/// Edits go through PropertyManager.TrySetProperty instead of being set on Target
			/// directly. A value of the wrong type is handled per case: Width or Height that is not
			/// a double is dropped without a call, while any brush other than a SolidColorBrush
			/// becomes null and is still passed on.
			/// </summary>
			protected override void CommitSourceValue(object value)
			{
				switch (Property)
				{
					case LayoutProperty.Width:
						if (value is double)
						{
							PropertyManager.TrySetProperty(Target, BaseZone.WidthProperty, (double)value);
						}
						break;
					case LayoutProperty.Height:
						if (value is double)
						{
							PropertyManager.TrySetProperty(Target, BaseZone.HeightProperty, (double)value);
						}
						break;
					case LayoutProperty.BackgroundColor:
						PropertyManager.TrySetProperty(Target, BaseZone.BackgroundProperty, value as System.Windows.Media.SolidColorBrush);
						break;
					case LayoutProperty.TransitionIn:
						var tin = value as Transition;
						// Choosing the shared cut transition is stored as no transition. Picking
						// CutTransition.Instance sends null to the zone, while any other
						// Transition is sent as it is.
						if (tin != null && tin == CutTransition.Instance)
						{
							tin = null;
						}
						PropertyManager.TrySetProperty(Target, BaseZone.TransitionInProperty, tin);
						break;
					case LayoutProperty.TransitionOut:
						var tout = value as Transition;
						if (tout != null && tout == CutTransition.Instance)
						{
							tout = null;
						}
						PropertyManager.TrySetProperty(Target, BaseZone.TransitionOutProperty, tout);
						break;
				}
			}

			/// <summary>
			/// Refreshes Value from the zone's current property and returns null rather than the
			/// value read.
			/// </summary>
			protected override object GetSourceValue()
			{
				switch (Property)
				{
					case LayoutProperty.Width:
						Value = Target.Width;
						break;
					case LayoutProperty.Height:
						Value = Target.Height;
						break;
					case LayoutProperty.BackgroundColor:
						Value = Target.Background;
						break;
					case LayoutProperty.TransitionIn:
						Value = Target.TransitionIn;
						break;
					case LayoutProperty.TransitionOut:
						Value = Target.TransitionOut;
						break;
				}
				return null;
			}
		}

		#region ILayoutDialogManager Members

		/// <summary>
		/// The dialog is parented to the window on top of WindowStack, so it opens over whichever
		/// designer window is currently active. The rememberOption output is passed back from
		/// ExtendedMessageBox unchanged.
		/// </summary>
		public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button,
			MessageBoxResult defaultResult, out bool rememberOption)
		{
			return ExtendedMessageBox.Show(WindowStack.Peek(), messageBoxText, caption, button, defaultResult,
				out rememberOption);
		}

		void ILayoutDialogManager.ShowActionsDialog(IEnumerable<BaseZone> zones, PresentationEvent eventType)
		{
			ShowActionsDialog(zones, eventType);
		}

		bool ILayoutDialogManager.SelectWebAutomationTasks(string workspacePath, WebAutomationTaskCollection tasks, out WebAutomationTaskCollection result)
		{
			return SelectWebAutomationTasks(workspacePath, tasks, out result);
		}

		bool ILayoutDialogManager.SelectJsDataPipeAccessVariablesTable(string scriptPath, DataPipeAccessVariableTable variablesTable, out DataPipeAccessVariableTable result)
		{
			return SelectJsDataPipeAccessVariablesTable(scriptPath, variablesTable, out result);
		}

		bool IActionDialogManager.SelectNewAction(PresentationEvent eventType, out Action action)
		{
			return SelectNewAction(eventType, out action);
		}

		bool IActionDialogManager.EditAction(PresentationEvent eventType, Action existingAction, out Action editedAction)
		{
			return EditAction(eventType, existingAction, out editedAction);
		}

		#endregion
	}
}

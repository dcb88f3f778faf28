/*
 * Holds the private state of the partial AddActionWizard class: several WizardPage references, a
 * marker for the current page, list and border controls, a value converter, the root zone and a
 * title. Two fields are static and so shared by every wizard instance.
 */
using Daltemex.Controls;
using Daltemex.Presentation.Zones;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Daltemex.Presentation.Controls
{
	public sealed partial class AddActionWizard
	{
		/// <summary>
		/// Being private, this event can only be subscribed to from within AddActionWizard itself.
		/// </summary>
		private event PropertyChangedEventHandler _PropertyChanged;

		/// <summary>
		/// Static, so one dictionary serves every wizard instance.
		/// </summary>
		private static readonly ResourceDictionary _wizardResources;

		private readonly ContextMenu _customContextMenuForTextBox;

		private Action _action;

		private WizardPage _actionTypeSelectionWizardPage;

		private ListBox _actionTypesListBox;

		private WizardPage _copyDataValueWizardPage;

		private ActionWizardPages _currentPage;

		private WizardPage _delayWizardPage;

		private WizardPage _lookupDataValueWizardPage;

		private WizardPage _numericalManipulationWizardPage;

		private BaseZone _rootZone;

		private Border _stringManipulationBorder;

		private WizardPage _stringManipulationWizardPage;

		private WizardPage _updateDataValueWizardPage;

		private WizardPage _updateZonePropertyWizardPage;

        private WizardPage _invokeScripWizardPage;

		private ValueConverter _valueConverter;

		/// <summary>
		/// Each new wizard starts with the resource title until this field is reassigned.
		/// </summary>
		private string _wizardTitle = ControlResources.AddActionWizardTitle;

        /// <summary>
        /// Static, so a stored selection outlives any single wizard and is seen by later instances.
        /// </summary>
        private static string _lastScriptSelection;
	}
}

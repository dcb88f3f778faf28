/*
 * Keeps ChartElementsWrappers in step with the zone selection of an IZonePropertyManager. It
 * listens weakly to the manager's SelectedItems collection and rebuilds the list on every change
 * except a move. When exactly one ChartZone is selected, the list holds its Appearance and then
 * each of its axes. Otherwise the list is empty. The constructor also attaches itself to the given
 * view as its model.
 */
using System;
using System.Windows;
using System.Collections.ObjectModel;
using Daltemex.Presentation.Zones;
using System.Collections.Specialized;

namespace Daltemex.Presentation.Design.Views.Ribbon.ChartElementSelector
{
    public class ChartElementSelectorViewModel : IChartElementSelectorViewModel,
        IWeakEventListener
    {
        public ObservableCollection<DependencyObject> ChartElementsWrappers
        {
            get {
                return _ChartElementsWrappers; }
        }

        public IChartElementSelectorView View { get; private set; }

        DependencyProperty[] _ChartElementsDependencyProperties = { ChartZone.AppearanceProperty, ChartZone.AxesProperty};
        ObservableCollection<DependencyObject> _ChartElementsWrappers = new ObservableCollection<DependencyObject>();
        IZonePropertyManager _Manager;
        public ChartElementSelectorViewModel(IChartElementSelectorView view, IZonePropertyManager manager)
        {
            if (manager == null)
                throw new ArgumentNullException("manager");

            _Manager = manager;
            _Manager.ItemPropertyTypeChanged +=
                new EventHandler<PropertyTypeChangedEventArgs>(_Manager_ItemPropertyTypeChanged);

            // A weak listener, so the manager's collection holds no strong reference to this view
            // model. Events arrive through ReceiveWeakEvent.
            CollectionChangedEventManager.AddListener(
                manager.SelectedItems,
                this);

            View = view;
            // Becomes the view's DataContext through the view's Model setter.
            View.Model = this;
        }

        void UpdateWrappersOnSelection()
        {
            // A selection of zero items or of several items falls through to the final branch and
            // clears the list.
            if (_Manager.SelectedItems.Count == 1)
            {
                var chart = _Manager.SelectedItems[0] as ChartZone;
                if (chart != null)
                {
                    // The list is cleared first, so it holds only the current chart's elements.
                    ChartElementsWrappers.Clear();
                    ChartElementsWrappers.Add(chart.Appearance);
                    foreach (var axisItem in chart.Axes)
                    {
                        ChartElementsWrappers.Add(axisItem);
                    }
                } else
                {
                    ChartElementsWrappers.Clear();
                    return;
                }
            }
            else
            {
                ChartElementsWrappers.Clear();
            }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A move only reorders the selection and leaves which items are selected unchanged, so
            // the list is kept as it is.
            if (e.Action == NotifyCollectionChangedAction.Move)
            {
                return;
            }
            UpdateWrappersOnSelection();
        }

        void _Manager_ItemPropertyTypeChanged(object sender, PropertyTypeChangedEventArgs e)
        {
        }

        /// <summary>
        /// Returns true only for collection-change events, telling the weak event manager the event
        /// was handled.
        /// </summary>
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(CollectionChangedEventManager))
            {
                OnCollectionChanged(sender, e as NotifyCollectionChangedEventArgs);
                return true;
            }
            return false;
        }
    }
}

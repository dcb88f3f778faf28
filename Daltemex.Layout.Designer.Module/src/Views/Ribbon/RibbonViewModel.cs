/*
 * Builds the ribbon's group views and keeps them in RibbonGroups under string keys. The keys are
 * "Dimensions", "ChartElementSelector" and "WebBrowserPosition". Each group view is created
 * together with its view model, which receives the same zone manager. When the selection changes,
 * the update is forwarded to the browser position group's model.
 */
using Daltemex.Presentation.Design.Views.Ribbon.ChartElementSelector;
using Daltemex.Presentation.Design.Views.Ribbon.Dimensions;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Windows;

namespace Daltemex.Presentation.Design.Views.Ribbon
{
    internal class RibbonViewModel : IRibbonViewModel
    {
        public IRibbonView View
        {
            get; private set;
        }

        public Dictionary<string, object> RibbonGroups
        {
            get;
            private set;
        }

        public RibbonViewModel(IRibbonView view, IRibbonZoneManager manager)
        {
            // The dictionary must exist before Initialize runs, because every setup method adds to
            // it.
            RibbonGroups = new Dictionary<string, object>();

            _Manager = manager;

            View = view;
            // The groups are built before the view gets its model, so the view sees a filled
            // RibbonGroups.
            Initialize();
            View.Model = this;
        }

        /// <summary>
        /// Sets up the ribbon group views
        /// </summary>
        public void Initialize()
        {
            SetupDimensionsView();
            SetupChartElementSelectorView();
            SetupWebBrowserView();
        }

        public void SelectionUpdated()
        {
            object browserView;
            // This key must match the one used in SetupWebBrowserView. If the entry is missing or
            // is not a browser position view, nothing happens.
            if (RibbonGroups.TryGetValue("WebBrowserPosition", out browserView))
            {
                var view = browserView as WebViews.IBrowserPositionView;
                if (view != null)
                    view.Model.SelectionChanged();
            }
        }

        // private methods

        private void SetupDimensionsView()
        {
            IDimensionPropertiesView childView = new DimensionPropertiesView();
            // The view model is not stored here. As DimensionPropertiesViewModel shows, its
            // constructor links itself to the view through view.Model, so keeping the view is
            // enough.
            IDimensionPropertiesViewModel viewModel = new DimensionPropertiesViewModel(childView, _Manager);
            RibbonGroups.Add("Dimensions", childView);
        }

        private void SetupChartElementSelectorView()
        {
            IChartElementSelectorView childView = new ChartElementSelectorView();
            ChartElementSelectorViewModel viewModel = new ChartElementSelectorViewModel(childView, _Manager);
            RibbonGroups.Add("ChartElementSelector", childView);
        }

        private void SetupWebBrowserView()
        {
            WebViews.IBrowserPositionView childView = new WebViews.BrowserPositionView();
            WebViews.BrowserPositionViewModel viewModel = new WebViews.BrowserPositionViewModel(childView, _Manager);
            RibbonGroups.Add("WebBrowserPosition", childView);
        }

        // fields

        IRibbonZoneManager _Manager;

    }
}

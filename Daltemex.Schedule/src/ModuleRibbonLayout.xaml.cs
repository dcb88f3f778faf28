/*
 * Code-behind for the scheduler's ribbon page: it presets the first ribbon tab's bar height on
 * startup and drives the calendar view through live preview. When the mouse enters a view widget's
 * preview, the view type stored in the scheduler control's Tag is remembered. When the mouse
 * leaves, SetActiveView restores that view. ModuleMainForm must be assigned before any preview
 * event fires, since both handlers reach the scheduler through it. SetActiveView also writes Tag,
 * which keeps the stored value and the shown view in step.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevComponents.WpfRibbon;
using DevExpress.XtraScheduler;

namespace Daltemex.Schedule
{
    public partial class ModuleRibbonLayout : System.Windows.Controls.Page
    {
        private SchedulerViewType _CurrentViewType = SchedulerViewType.Day; 
        /// <summary>
        /// Must be non-null by the time the live preview handlers run.
        /// </summary>
        private MainForm _ModuleMainForm;
       
        public MainForm ModuleMainForm
        {
            set { _ModuleMainForm = value; }
        }

        public ModuleRibbonLayout()
        {
            try
            {
                InitializeComponent(); 
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The bar is collapsed and given its DPI-dependent height first, then a one-shot timer
        /// shows it again, so it is first painted at the preset size.
        /// </summary>
        private void _Ribbon_Initialized(object sender, EventArgs e)
        {
            Ribbon ribbon = sender as Ribbon;
            if( ribbon != null )
            {
                // DevComponents.WpfRibbon main RibbonBar does not correctly preset its size at first paint.
                RibbonBarPanel bar = null;
                ItemCollection items = ribbon.Items;
                if (items.Count >= 0)
                {
                    RibbonTab headerTab = items[0] as RibbonTab;
                    if (headerTab != null)
                    {
                        bar = headerTab.Content as RibbonBarPanel;
                        if (bar != null)
                        {
                            bar.Visibility = System.Windows.Visibility.Collapsed;
                            bar.Height = Moxie.ImageResources.ImageDpiHelper.RibbonBarHeight(Moxie.ImageResources.ImageDpiHelper.RibbonSection.Ribbon);
                            bar.InvalidateArrange();
                        }
                    }
                }

                // TimeSpan(100) is 100 ticks, that is 10 microseconds, so the tick comes as soon
                // as the dispatcher services the timer. The handler stops the timer, so it fires
                // once. If no bar was found, the tick only stops the timer.
                System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
                timer.Interval = new TimeSpan( 100 );
                timer.Tick += new EventHandler((object o, EventArgs args) =>
                {
                    System.Windows.Threading.DispatcherTimer timer2 = o as System.Windows.Threading.DispatcherTimer;
                    if (timer2 != null)
                    {
                        timer2.Stop();
                    }
                    if (bar != null)
                    {
                        bar.Visibility = System.Windows.Visibility.Visible;
                    }
                });
                timer.Start();
            }
        }

        // LivePreview events are generated while hovering the mouse over a widget. Reset the calendar to
        // its original state when the mouse is not over the widget.
        private void _View_ExitLivePreview(object sender, RoutedEventArgs e)
        {
            SetActiveView( _CurrentViewType );
        }

        private void _View_EnterLivePreview(object sender, RoutedEventArgs e)
        {
            // The unboxing cast requires Tag to hold a SchedulerViewType; any call to
            // SetActiveView with a view other than Timeline leaves it holding one.
            _CurrentViewType = (SchedulerViewType)_ModuleMainForm.ActiveSchedule.SchedulerControl.Tag;
        }

        // Activate the selected view...
        private void SetActiveView(SchedulerViewType view)
        {
            // Every branch except Timeline writes Tag, so the next preview captures the
            // view shown here.
            switch (view)
            {
                case SchedulerViewType.Day:
                    _ModuleMainForm.ActiveSchedule.SchedulerControl.ActiveViewType = SchedulerViewType.Day;
                    _ModuleMainForm.ActiveSchedule.SchedulerControl.Tag = SchedulerViewType.Day;
                    break;

                case SchedulerViewType.Month:
                    _ModuleMainForm.ActiveSchedule.SchedulerControl.ActiveViewType = SchedulerViewType.Month;
                    _ModuleMainForm.ActiveSchedule.SchedulerControl.Tag = SchedulerViewType.Month;
                    break;

                case SchedulerViewType.Week:
                    _ModuleMainForm.ActiveSchedule.SchedulerControl.ActiveViewType = SchedulerViewType.Week;
                    _ModuleMainForm.ActiveSchedule.SchedulerControl.Tag = SchedulerViewType.Week;
                    break;

                case SchedulerViewType.Timeline:
                    // Not used.
                    break;

                // WorkWeek and any other value not matched above end up here. ShowFullWeek is
                // cleared so only the work days show, and the cast expects the active view to be a
                // WorkWeekView once the switch is made.
                default:
                    _ModuleMainForm.ActiveSchedule.SchedulerControl.ActiveViewType = SchedulerViewType.WorkWeek;
                    _ModuleMainForm.ActiveSchedule.SchedulerControl.Tag = SchedulerViewType.WorkWeek;
                    (_ModuleMainForm.ActiveSchedule.SchedulerControl.ActiveView as WorkWeekView).ShowFullWeek = false;
                    break;
            }

            // Makes WPF re-evaluate CanExecute for its commands, so the ribbon's command state
            // reflects the new view.
            CommandManager.InvalidateRequerySuggested();
        }
    }
}

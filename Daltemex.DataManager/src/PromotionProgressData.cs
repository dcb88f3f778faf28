/*
 * Holds the state of a promotion run as WPF dependency properties so the UI can bind to it. It
 * also raises INotifyPropertyChanged so code listeners, such as the result dialog, learn of
 * changes. Most properties raise that notification from their CLR setter. The error property
 * raises it from a dependency-property change callback instead.
 */
namespace Daltemex.DataManager
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using Daltemex.Data;

    public class PromotionProgressData : DependencyObject, INotifyPropertyChanged
    {
        public static readonly DependencyProperty SourceWorkspaceProperty =
           DependencyProperty.Register("SourceWorkspace", typeof(BackboneDataFolder), typeof(PromotionProgressData), new FrameworkPropertyMetadata(null));

        public BackboneDataFolder SourceWorkspace
        {
            get { return (BackboneDataFolder)GetValue(SourceWorkspaceProperty); }
            // The notification fires only when the value goes through this CLR setter, even when
            // the value is unchanged. A binding or a direct SetValue writes the dependency
            // property and skips it.
            set { SetValue(SourceWorkspaceProperty, value); NotifyPropertyChanged("SourceWorkspace"); }
        }

        public static readonly DependencyProperty TargetReleaseFolderProperty =
           DependencyProperty.Register("TargetReleaseFolder", typeof(string), typeof(PromotionProgressData), new FrameworkPropertyMetadata(null));

        public string TargetReleaseFolder
        {
            get { return (string)GetValue(TargetReleaseFolderProperty); }
            set { SetValue(TargetReleaseFolderProperty, value); NotifyPropertyChanged("TargetReleaseFolder"); }
        }

        public static readonly DependencyProperty SourceItemsProperty =
           DependencyProperty.Register("SourceItems", typeof(string), typeof(PromotionProgressData), new UIPropertyMetadata(null));

        public string SourceItems
        {
            get { return (string)GetValue(SourceItemsProperty); }
            set { SetValue(SourceItemsProperty, value); NotifyPropertyChanged("SourceItems"); }
        }

        public static readonly DependencyProperty StatusProperty =
           DependencyProperty.Register("Status", typeof(string), typeof(PromotionProgressData), new FrameworkPropertyMetadata(null));

        public string Status
        {
            get { return (string)GetValue(StatusProperty); }
            set { SetValue(StatusProperty, value); NotifyPropertyChanged("Status"); }
        }

        public static readonly DependencyProperty PromotedItemsProperty =
           DependencyProperty.Register("PromotedItems", typeof(List<BackboneDataItem>), typeof(PromotionProgressData), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// The list is held by reference, so adding items to it raises nothing. Only assigning a
        /// new list notifies.
        /// </summary>
        public List<BackboneDataItem> PromotedItems
        {
            get { return GetValue(PromotedItemsProperty) as List<BackboneDataItem>; }
            set { SetValue(PromotedItemsProperty, value); NotifyPropertyChanged("PromotedItems"); }
        }

        public static readonly DependencyProperty PromotedFoldersProperty =
           DependencyProperty.Register("PromotedFolders", typeof(List<BackboneDataFolder>), typeof(PromotionProgressData), new FrameworkPropertyMetadata(null));

        public List<BackboneDataFolder> PromotedFolders
        {
            get { return GetValue(PromotedFoldersProperty) as List<BackboneDataFolder>; }
            set { SetValue(PromotedFoldersProperty, value); NotifyPropertyChanged("PromotedFolders"); }
        }

        /// <summary>
        /// Runs whenever the dependency property's value actually changes, by any route, including
        /// bindings and direct SetValue calls. Setting the same value again does not trigger it.
        /// </summary>
        static void PromotionExceptionsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var p = d as PromotionProgressData;
            p.NotifyPropertyChanged("PromotionExceptions");
        }

        /// <summary>
        /// This property notifies through its metadata callback and not its setter, so listeners
        /// hear of every change to the errors, however it is assigned.
        /// </summary>
        public static readonly DependencyProperty PromotionExceptionsProperty =
           DependencyProperty.Register("PromotionExceptions", typeof(ItemsOperationError), typeof(PromotionProgressData), new UIPropertyMetadata(null, PromotionExceptionsPropertyChanged));

        public ItemsOperationError PromotionExceptions
        {
            get { return GetValue(PromotionExceptionsProperty) as ItemsOperationError; }
            set { SetValue(PromotionExceptionsProperty, value); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event on the calling thread and does nothing when there are no subscribers.
        /// </summary>
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

    }
}

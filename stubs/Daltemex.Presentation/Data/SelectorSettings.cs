// Stand-in for the layout engine's selection settings (Daltemex.Presentation.Data): the order a selection's items play
// in, how often, for how long each, and which blank rows are left out, as the Layout Designer's media and cell
// selectors set them.
using System;
using System.Windows;
using Daltemex.Data;

namespace Daltemex.Presentation.Data
{
    public enum GallerySortingMethod
    {
        Ascending,
        Descending,
        Random,
    }

    public enum ImageSortingMethod
    {
        Ascending,
        Descending,
        Random,
    }

    public enum Repeat
    {
        Once,
        RunOnce,
        UntilDurationLimit,
        Forever,
    }

    public enum HideRowsStates
    {
        Default,
        RemoveNo,
        RemoveFromEnd,
        RemoveAnywhere,
    }

    /// <summary>A selection is also a reference: the data its reference points at, with itself as the selection.</summary>
    public partial class Selector : IDataReference, IReferenceExpression
    {
        IDataSource IDataReference.DataSource
        {
            get { return DataReference == null ? null : DataReference.DataSource; }
            set { DataReference.DataSource = value; }
        }

        IDataPointer IDataReference.Pointer
        {
            get { return Pointer; }
            set { DataReference.Pointer = value; }
        }

        Selector IDataReference.Selection
        {
            get { return this; }
        }

        IDataItem IDataReference.GetDataItem()
        {
            return DataReference == null ? null : DataReference.GetDataItem();
        }

        void IDataReference.BeginUpdate()
        {
            if (DataReference != null)
                DataReference.BeginUpdate();
        }

        void IDataReference.EndUpdate()
        {
            if (DataReference != null)
                DataReference.EndUpdate();
        }

        public static readonly DependencyProperty SortingMethodProperty = PropertyManager.Register<GallerySortingMethod>("SortingMethod", typeof(Selector));
        public static readonly DependencyProperty RepeatBehaviorProperty = PropertyManager.Register<Repeat>("RepeatBehavior", typeof(Selector));
        public static readonly DependencyProperty ContentDurationProperty = PropertyManager.Register<TimeSpan>("ContentDuration", typeof(Selector));
        public static readonly DependencyProperty NameProperty = PropertyManager.Register<string>("Name", typeof(Selector));

        public GallerySortingMethod SortingMethod { get { return (GallerySortingMethod)GetValue(SortingMethodProperty); } set { SetValue(SortingMethodProperty, value); } }

        public Repeat RepeatBehavior { get { return (Repeat)GetValue(RepeatBehaviorProperty); } set { SetValue(RepeatBehaviorProperty, value); } }

        /// <summary>How long each item of the selection shows.</summary>
        public TimeSpan ContentDuration { get { return (TimeSpan)GetValue(ContentDurationProperty); } set { SetValue(ContentDurationProperty, value); } }

        /// <summary>The name of what is selected (a layout template's name).</summary>
        public string Name { get { return (string)GetValue(NameProperty); } set { SetValue(NameProperty, value); } }

        /// <summary>The pointer of the selection's reference (null without one).</summary>
        public IDataPointer Pointer
        {
            get { return DataReference == null ? null : DataReference.Pointer; }
        }
    }

    public partial class ImageCellSelector
    {
        public static readonly new DependencyProperty SortingMethodProperty = PropertyManager.Register<ImageSortingMethod>("SortingMethod", typeof(ImageCellSelector));
        public static readonly DependencyProperty HideBlanksProperty = PropertyManager.Register<HideRowsStates>("HideBlanks", typeof(ImageCellSelector));

        public new ImageSortingMethod SortingMethod { get { return (ImageSortingMethod)GetValue(SortingMethodProperty); } set { SetValue(SortingMethodProperty, value); } }

        public HideRowsStates HideBlanks { get { return (HideRowsStates)GetValue(HideBlanksProperty); } set { SetValue(HideBlanksProperty, value); } }
    }

    /// <summary>What holds a data reference (the selectors a zone's source is).</summary>
    public interface IReferenceExpression
    {
        IDataReference DataReference { get; }
    }
}

// Stand-in for the layout engine's selections and media selectors (Daltemex.Presentation.Data): what of the data a
// reference points at a zone shows (a cell, a range, items of a folder), and the media a zone plays (one file, a
// gallery of a folder's files, an image cell). They are freezables, so a layout saves them with the zone.
using System;
using System.Windows;
using System.Windows.Media.Animation;
using Daltemex.Data;

namespace Daltemex.Presentation.Data
{
    /// <summary>The order a sequence of selected items runs in.</summary>
    public enum SequenceItem
    {
        First,
        Forward,
        Reverse,
        Random
    }

    /// <summary>What of a reference's data is shown: its value, with the blank and sequence rules.</summary>
    public partial class Selector : Freezable
    {
        public static readonly DependencyProperty DataReferenceProperty = PropertyManager.Register<IDataReference>("DataReference", typeof(Selector));
        public static readonly DependencyProperty ValueProperty = PropertyManager.Register<object>("Value", typeof(Selector));
        public static readonly DependencyProperty SelectedItemProperty = PropertyManager.Register<int>("SelectedItem", typeof(Selector));
        public static readonly DependencyProperty SelectedItemsProperty = PropertyManager.Register<int>("SelectedItems", typeof(Selector), 1);
        public static readonly DependencyProperty RemoveBlanksProperty = PropertyManager.Register<bool>("RemoveBlanks", typeof(Selector));
        public static readonly DependencyProperty RemoveBlanksFromEndProperty = PropertyManager.Register<bool>("RemoveBlanksFromEnd", typeof(Selector));
        public static readonly DependencyProperty SequenceDirectionProperty = PropertyManager.Register<SequenceItem>("SequenceDirection", typeof(Selector));

        public Selector()
        {
        }

        public Selector(IDataReference dataReference)
        {
            DataReference = dataReference;
        }

        public IDataReference DataReference { get { return (IDataReference)GetValue(DataReferenceProperty); } set { SetValue(DataReferenceProperty, value); } }

        public object Value { get { return GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }

        public int SelectedItem { get { return (int)GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }

        public int SelectedItems { get { return (int)GetValue(SelectedItemsProperty); } set { SetValue(SelectedItemsProperty, value); } }

        public bool RemoveBlanks { get { return (bool)GetValue(RemoveBlanksProperty); } set { SetValue(RemoveBlanksProperty, value); } }

        public bool RemoveBlanksFromEnd { get { return (bool)GetValue(RemoveBlanksFromEndProperty); } set { SetValue(RemoveBlanksFromEndProperty, value); } }

        public SequenceItem SequenceDirection { get { return (SequenceItem)GetValue(SequenceDirectionProperty); } set { SetValue(SequenceDirectionProperty, value); } }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    /// <summary>One cell of a sheet.</summary>
    public class CellSelector : Selector
    {
        public CellSelector() { }
        public CellSelector(IDataReference dataReference) : base(dataReference) { }
    }

    /// <summary>Cells of a range.</summary>
    public class RangeSelector : Selector
    {
        public RangeSelector() { }
        public RangeSelector(IDataReference dataReference) : base(dataReference) { }
    }

    /// <summary>A cell naming an image.</summary>
    public partial class ImageCellSelector : Selector
    {
        public ImageCellSelector() { }
        public ImageCellSelector(IDataReference dataReference) : base(dataReference) { }
    }

    /// <summary>Data held in the layout itself (a text, a document): its selection's value is the data.</summary>
    public class StaticData : IDataReference
    {
        public StaticData()
        {
            Selection = new Selector();
        }

        public StaticData(object value) : this()
        {
            Selection.Value = value;
        }

        public object Value { get { return Selection.Value; } set { Selection.Value = value; } }

        public IDataSource DataSource { get; set; }

        public IDataPointer Pointer { get; set; }

        IDataSource IDataReference.DataSource
        {
            get { return null; }
            set { throw new NotSupportedException("Static data has no data source."); }
        }

        IDataPointer IDataReference.Pointer
        {
            get { return null; }
            set { throw new NotSupportedException("Static data has no pointer."); }
        }

        void IDataReference.BeginUpdate()
        {
        }

        void IDataReference.EndUpdate()
        {
        }

        public Selector Selection { get; set; }

        public IDataItem GetDataItem()
        {
            return null;
        }
    }

    /// <summary>The media a zone plays.</summary>
    public interface IMediaSelector : IReferenceExpression
    {
        IDataReference DataReference { get; }

        Selector Selection { get; }
    }

    /// <summary>Media of a reference, with the play rules of a media zone.</summary>
    public abstract class MediaSelector : Selector, IMediaSelector
    {
        public static readonly DependencyProperty IncludeSubItemsProperty = PropertyManager.Register<bool>("IncludeSubItems", typeof(MediaSelector));
        public static readonly DependencyProperty FilterProperty = PropertyManager.Register<string>("Filter", typeof(MediaSelector));

        protected MediaSelector() { }
        protected MediaSelector(IDataReference dataReference) : base(dataReference) { }

        public Selector Selection { get { return this; } }

        public bool IncludeSubItems { get { return (bool)GetValue(IncludeSubItemsProperty); } set { SetValue(IncludeSubItemsProperty, value); } }

        public string Filter { get { return (string)GetValue(FilterProperty); } set { SetValue(FilterProperty, value); } }
    }

    /// <summary>One media file.</summary>
    public class StaticMediaSelector : MediaSelector
    {
        public StaticMediaSelector() { }
        public StaticMediaSelector(IDataReference dataReference) : base(dataReference) { }
    }

    /// <summary>The media files of a folder, one after the other.</summary>
    public class GalleryMediaSelector : MediaSelector
    {
        public GalleryMediaSelector() { }
        public GalleryMediaSelector(IDataReference dataReference) : base(dataReference) { }
    }
}

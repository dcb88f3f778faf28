/*
 * Exposes one property of a media selector as an editable property item. The constructor picks a
 * localized label, an editor template and the starting value from the property and the concrete
 * selector type. GetSourceValue reads the property back from the selector, and CommitSourceValue
 * writes an edited value to it. Property and MediaSelector are fixed at construction, so each item
 * edits one property of one selector.
 */
using System.Windows;
using Daltemex.Controls;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Data;

namespace Daltemex.Presentation.Design
{
    public class SelectorPropertyItem : EditPropertyItem
    {
        /// <summary>
        /// The four selector properties this item can edit; each switch below has a case for all
        /// four.
        /// </summary>
        public enum SelectorProperty
        {
            SortingMethod,
            DataReference,
            ContentDuration,
            RepeatBehavior
        }

        #region Overrides

        /// <summary>
        /// Writes an edited value into the selector property chosen by Property.
        /// </summary>
        protected override void CommitSourceValue(object value)
        {
            switch (Property)
            {
                case SelectorProperty.SortingMethod:
                    // This is only available on the gallery selector
                    if (value is GallerySortingMethod)
                    {
                        MediaSelector.SortingMethod = (GallerySortingMethod)value;
                    }
                    // A value that is not a GallerySortingMethod reaches here without being
                    // written.
                    break;

                case SelectorProperty.DataReference:
                    // The as-cast turns a value that is not an IDataReference into null, and that
                    // null is stored.
                    MediaSelector.DataReference = value as IDataReference;
                    break;

                case SelectorProperty.ContentDuration:
                    // Unboxing needs a TimeSpan; null or a value of another type makes this cast
                    // throw.
                    MediaSelector.ContentDuration = (System.TimeSpan)value;
                    break;

                case SelectorProperty.RepeatBehavior:
                    // A value that is not a Repeat makes this cast throw.
                    MediaSelector.RepeatBehavior = (Repeat)value;
                    break;
            }
        }

        /// <summary>
        /// Reads the selector's current value for Property; the final null is reached only for a
        /// value outside the four enum members.
        /// </summary>
        protected override object GetSourceValue()
        {
            switch (Property)
            {
                case SelectorProperty.SortingMethod:
                    return MediaSelector.SortingMethod;

                case SelectorProperty.DataReference:
                    return MediaSelector.DataReference;

                case SelectorProperty.ContentDuration:
                    return MediaSelector.ContentDuration;

                case SelectorProperty.RepeatBehavior:
                    return MediaSelector.RepeatBehavior;
            }
            return null;
        }

        #endregion

        #region Properties: Public

        public SelectorProperty Property
        {
            get;
            private set;
        }

        public Selector MediaSelector
        {
            get;
            private set;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Sets Name, Editor and Value for the chosen property. A selector type that no branch
        /// tests leaves Name or Editor as the base class set them.
        /// </summary>
        public SelectorPropertyItem(Selector mediaSelector, SelectorProperty property)
        {
            MediaSelector = mediaSelector;
            Property = property;

            switch (property)
            {
                case SelectorProperty.SortingMethod:
                    Name = Properties.Resources.SortingMethod;
                    if (mediaSelector is GalleryMediaSelector)
                    {
                        // The controlled sorting UI is available on the gallery selector
                        Editor = EditorTemplateCache.GetTemplate(typeof(GallerySortingMethod));
                    }
                    else if (mediaSelector is CellSelector)
                    {
                        // Cell and range selectors share this template, which comes from
                        // ResourceHelper.Resources rather than the editor cache; the as-cast gives
                        // null if the resource is not a DataTemplate.
                        Editor = ResourceHelper.Resources["CellSelector.SortingMethodEditor"] as DataTemplate;
                    }
                    else if (mediaSelector is RangeSelector)
                    {
                        Editor = ResourceHelper.Resources["CellSelector.SortingMethodEditor"] as DataTemplate;
                    }
                    // The current sorting method becomes Value for every selector type, even when
                    // no editor was chosen.
                    Value = mediaSelector.SortingMethod;
                    break;

                case SelectorProperty.DataReference:
                    // Gallery selectors get the Folder label and folder editor, while cell and
                    // range selectors share the Content Range label and cells editor.
                    if (mediaSelector is GalleryMediaSelector)
                    {
                        Name = Properties.Resources.Folder;
                        Editor = EditorTemplateCache.GetTemplate("GalleryMediaSelector.FolderEditor");
                    }
                    else if (mediaSelector is CellSelector)
                    {
                        Name = Properties.Resources.ContentRange;
                        Editor = EditorTemplateCache.GetTemplate("CellSelector.CellsEditor");
                    }
                    else if (mediaSelector is RangeSelector)
                    {
                        Name = Properties.Resources.ContentRange;
                        Editor = EditorTemplateCache.GetTemplate("CellSelector.CellsEditor");
                    }
                    Value = mediaSelector.DataReference;
                    break;

                case SelectorProperty.ContentDuration:
                    // Range selectors label the duration as a sequence item duration and all other
                    // selectors as content duration; every selector uses the TimeSpanNoZeroEditor
                    // template.
                    if (mediaSelector is RangeSelector)
                    {
                        Name = Properties.Resources.SequenceItemDuration;
                    }
                    else
                    {
                        Name = Properties.Resources.ContentDuration;
                    }
                    Editor = EditorTemplateCache.GetTemplate("TimeSpanNoZeroEditor");
                    Value = mediaSelector.ContentDuration;
                    break;

                case SelectorProperty.RepeatBehavior:
                    Name = Properties.Resources.RepeatBehavior;
                    // The repeat editor is looked up by type, like the gallery sorting editor.
                    Editor = EditorTemplateCache.GetTemplate(typeof(Repeat));
                    Value = mediaSelector.RepeatBehavior;
                    break;
            }
        }

        #endregion
    }
}

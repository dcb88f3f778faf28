/*
 * A property-grid item that binds one of three settings of a RangeSelector to an editor. The
 * constructor picks the label, the editor template and the starting value. CommitSourceValue
 * writes edits straight to the selector, and GetSourceValue reads its current value. The
 * SequenceItem choice edits the selector's SequenceDirection, and ItemsPerPass edits
 * SelectedItems.
 */
using Daltemex.Controls;
using Daltemex.Data;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Controls;

namespace Daltemex.Presentation.Design
{
    public sealed class RangeSelectorPropertyItem : EditPropertyItem
    {
        #region Nested Types

        public enum RangeSelectorProperty
        {
            SequenceItem,
            ItemsPerPass,
            RemoveBlanksFromEnd
        }

        #endregion Nested Types

        #region Public Properties

        public RangeSelectorProperty Property
        {
            get;
            private set;
        }

        public RangeSelector Selector
        {
            get;
            private set;
        }

        #endregion Public Properties

        #region Public Constructors

        public RangeSelectorPropertyItem(RangeSelector selector, RangeSelectorProperty property)
        {
            Selector = selector;
            Property = property;

            switch (property)
            {
                case RangeSelectorProperty.SequenceItem:
                    Name = Presentation.Design.Properties.Resources.SequenceItem;
                    // The sequence editor is looked up by the SequenceItem type, while items per
                    // pass use a named template.
                    Editor = EditorTemplateCache.GetTemplate(typeof(SequenceItem));
                    Value = selector.SequenceDirection;
                    break;

                case RangeSelectorProperty.ItemsPerPass:
                    Name = Presentation.Design.Properties.Resources.ItemsPerPass;
                    Editor = EditorTemplateCache.GetTemplate("RangeSelector.SelectedItemsEditor");
                    Value = selector.SelectedItems;
                    break;

                case RangeSelectorProperty.RemoveBlanksFromEnd:
                    Name = Presentation.Design.Properties.Resources.RemoveBlanksFromEnd;
                    Editor = EditorTemplateCache.GetTemplate(typeof(bool));
                    Value = selector.RemoveBlanksFromEnd;
                    break;
            }
        }

        #endregion Public Constructors

        #region Protected Methods

        /// <summary>
        /// Commits use direct casts, so the editor must hand back exactly a SequenceItem, an int or
        /// a bool. A value of another type throws InvalidCastException, and null throws when it is
        /// unboxed.
        /// </summary>
        protected override void CommitSourceValue(object value)
        {
            switch (Property)
            {
                case RangeSelectorProperty.SequenceItem:
                    Selector.SequenceDirection = (SequenceItem)value;
                    break;

                case RangeSelectorProperty.ItemsPerPass:
                    Selector.SelectedItems = (int)value;
                    break;

                case RangeSelectorProperty.RemoveBlanksFromEnd:
                    Selector.RemoveBlanksFromEnd = (bool)value;
                    break;
            }
        }

        /// <summary>
        /// The current values are read from the selector on every call, and null is returned only
        /// for a property value outside the three cases.
        /// </summary>
        protected override object GetSourceValue()
        {
            switch (Property)
            {
                case RangeSelectorProperty.SequenceItem:
                    return Selector.SequenceDirection;

                case RangeSelectorProperty.ItemsPerPass:
                    return Selector.SelectedItems;

                case RangeSelectorProperty.RemoveBlanksFromEnd:
                    return Selector.RemoveBlanksFromEnd;
            }
            return null;
        }

        #endregion Protected Methods
    }
}

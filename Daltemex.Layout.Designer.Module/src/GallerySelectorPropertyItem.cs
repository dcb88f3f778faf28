/*
 * A property-grid item that shows and edits whether a GalleryMediaSelector includes sub-items. The
 * constructor seeds the value and picks a boolean editor, CommitSourceValue writes edits back to
 * the selector, and GetSourceValue reads the selector's live value.
 */
using Daltemex.Controls;
using Daltemex.Data;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Data;

namespace Daltemex.Presentation.Design
{
    public class GallerySelectorPropertyItem : EditPropertyItem
    {
        #region Nested Types

        public enum GallerySelectorProperty
        {
            IncludeSubItems
        }

        #endregion Nested Types

        #region Public Properties

        public GallerySelectorProperty Property
        {
            get;
            private set;
        }

        public GalleryMediaSelector GallerySelector
        {
            get;
            private set;
        }

        #endregion Public Properties

        #region Public Constructors

        public GallerySelectorPropertyItem(GalleryMediaSelector mediaSelector, GallerySelectorProperty property)
        {
            GallerySelector = mediaSelector;
            Property = property;

            // IncludeSubItems is the only choice, so for any other value the Name, Editor and
            // Value remain unset.
            if (Property == GallerySelectorProperty.IncludeSubItems)
            {
                Name = Presentation.Design.Properties.Resources.IncludeSubfolders;
                Editor = EditorTemplateCache.GetTemplate(typeof(bool));
                Value = mediaSelector.IncludeSubItems;
            }
        }

        #endregion Public Constructors

        #region Protected Methods

        protected override void CommitSourceValue(object value)
        {
            // A non-boolean edit, including null, is ignored and the selector keeps its previous
            // setting.
            if (Property == GallerySelectorProperty.IncludeSubItems && value is bool)
            {
                GallerySelector.IncludeSubItems = (bool)value;
            }
        }

        protected override object GetSourceValue()
        {
            if (Property == GallerySelectorProperty.IncludeSubItems)
            {
                return GallerySelector.IncludeSubItems;
            }
            return null;
        }

        #endregion Protected Methods
    }
}

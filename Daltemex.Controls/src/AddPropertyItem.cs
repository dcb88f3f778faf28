using System;
using System.Windows;
using Daltemex.Controls.Properties;

namespace Daltemex.Controls
{
    /// <summary>
    /// Defines a special property item used for adding more properties.
    /// </summary>
    [Obsolete("This class is no longer needed.")]
    public sealed class AddPropertyItem : PropertyItem
    {
        static AddPropertyItem()
        {
            // The template is looked up once, when the type is initialized. If the resource is
            // missing or is not a DataTemplate, the default is null.
            PropertyItem.ContentTemplatePropertyKey.OverrideMetadata(typeof(AddPropertyItem),
                new FrameworkPropertyMetadata(
                    ResourceManager.Resources["AddPropertyItemTemplate"] as DataTemplate,
                    FrameworkPropertyMetadataOptions.AffectsParentMeasure));
        }

        /// <summary>
        /// Gets the state object.
        /// </summary>
        /// <value>A user defined object.</value>
        public object State { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AddPropertyItem"/> class.
        /// </summary>
        /// <param name="addText">The text to display in the property item.</param>
        /// <param name="state">The state object.</param>
        public AddPropertyItem(string addText, object state)
        {
            this.AddText = addText;
            this.State = state;
            // This item is not transactional, so Commit and Rollback skip the empty operations
            // below.
            this.Transactional = false;
        }


        /// <summary>
        /// Gets or sets the text to display in the property item.
        /// </summary>
        /// <value>The text to display in the property item.</value>
        public string AddText { get; set; }

        /// <summary>
        /// Unsupported.
        /// </summary>
        protected override void CommitOperation()
        {
        }

        /// <summary>
        /// Unsupported.
        /// </summary>
        protected override void RollBackOperation()
        {
        }
    }
}

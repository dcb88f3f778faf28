using System.Windows;

using Daltemex.Controls.Properties;

namespace Daltemex.Controls
{
    #region PropertyItem

    /// <summary>
    /// Defines an abstract class which property items should derive from.
    /// </summary>
    public abstract class PropertyItem : DependencyObject
    {
        #region Dependency properties

        /// <summary>Specifies the value of the <see cref="UpdateOnCommit"/> property.</summary>
        public static readonly DependencyProperty UpdateOnCommitProperty;

        /// <summary>Specifies the value of the <see cref="ContentTemplate"/> property.</summary>
        /// <remarks>This is a read-only dependency property.</remarks>
        public static readonly DependencyProperty ContentTemplateProperty;

        #endregion

        #region Dependency property keys

        /// <summary>Specifies the value of the <see cref="ContentTemplate"/> property.</summary>
        /// <remarks>This is a read-only dependency property.</remarks>
        protected static readonly DependencyPropertyKey ContentTemplatePropertyKey;

        #endregion

        #region Constructors

        /// <summary>
        /// ContentTemplate is read-only to outside code. Derived classes set it through the
        /// protected key or override its default with OverrideMetadata.
        /// </summary>
        static PropertyItem()
        {
            UpdateOnCommitProperty = DependencyProperty.Register("UpdateOnCommit", typeof(bool),
                typeof(PropertyItem), new UIPropertyMetadata(false));

            ContentTemplatePropertyKey = DependencyProperty.RegisterReadOnly("ContentTemplate",
                typeof(DataTemplate), typeof(PropertyItem),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsParentMeasure));
            ContentTemplateProperty = ContentTemplatePropertyKey.DependencyProperty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyItem"/> class.
        /// </summary>
        public PropertyItem()
        {
            // Items are transactional by default. Subclasses such as AddPropertyItem turn this
            // off, which makes Commit and Rollback do nothing.
            this.Transactional = true;
        }

        #endregion

        #region Abstract methods

        /// <summary>
        /// Commits the value being modified by the property item.
        /// </summary>
        protected abstract void CommitOperation();

        /// <summary>
        /// Rolls the value being modified by the property item back to its original value.
        /// </summary>
        protected abstract void RollBackOperation();

        #endregion

        #region Public methods

        /// <summary>
        /// Commits any changes made to the value represented by the property item.
        /// </summary>
        public void Commit()
        {
            // When UpdateOnCommit is false, the change is not pushed, but IsModified is still
            // cleared. UpdateOnCommit is reset after each commit, so it must be set again before
            // the next one.
            if (this.Transactional && this.IsModified)
            {
                if (this.UpdateOnCommit)
                {
                    this.CommitOperation();
                }

                this.IsModified = false;
                this.UpdateOnCommit = false;
            }
        }

        /// <summary>
        /// Rolls back any changes made to the value represented by the property item.
        /// </summary>
        public void Rollback()
        {
            // Rollback runs even when nothing was modified, so RollBackOperation must accept being
            // called with no pending change.
            if (this.Transactional)
            {
                this.RollBackOperation();
                this.IsModified = false;
            }
        }

        #endregion

        #region Protected properties

        /// <summary>
        /// Gets a value indicating whether the property can operate in a transactional manner (i.e. it supports <see
        /// cref="Commit"/> and <see cref="Rollback"/>). 
        /// </summary>
        /// <value>
        /// <strong>true</strong> if the property operates transactionally; otherwise, <strong>false</strong>. The
        /// default is <strong>true</strong>.
        /// </value>
        /// <remarks>
        /// Derived classes can set this property to false to indicate that <see cref="Commit"/> and <see
        /// cref="Rollback"/> are not supported.
        /// </remarks>
        public bool Transactional { get; protected set; }

        /// <summary>
        /// Gets a value indicating whether the properties for multiple objects are represented by the property item.
        /// </summary>
        /// <value><strong>true</strong> if multiple property values are represented; otherwise, <strong>false</strong>.
        /// The default is <strong>false</strong>.</value>
        /// <remarks>Derived classes can set this property to true to indicate that they represent multiple property
        /// values.</remarks>
        public bool IsMultiple { get; protected set; }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets a value indicating whether the property value being represented by the property item is modified.
        /// </summary>
        /// <value><strong>true</strong> if the property item has been modified; otherwise, <strong>false</strong>. The
        /// default is <strong>false</strong>.</value>
        public bool IsModified { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the remote value should be updated automatically when a property
        /// item is committed.
        /// </summary>
        /// <value><strong>true</strong> if the value should be updated automatically; otherwise, <strong>false</strong>.
        /// The default is <strong>false</strong>.</value>
        public bool UpdateOnCommit
        {
            get { return (bool)this.GetValue(UpdateOnCommitProperty); }
            set { this.SetValue(UpdateOnCommitProperty, value); }
        }

        /// <summary>Gets the <see cref="DataTemplate"/> used to display the content of this property item.</summary>
        /// <value>The <see cref="DataTemplate"/> used to display the content of this property item; the default is
        /// <strong>null</strong>.</value>
        public DataTemplate ContentTemplate
        {
            get { return (DataTemplate)this.GetValue(ContentTemplateProperty); }
            protected set { this.SetValue(ContentTemplatePropertyKey, value); }
        }

        #endregion
    }

    #endregion
}

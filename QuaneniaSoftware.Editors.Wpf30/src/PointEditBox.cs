using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using QuaneniaSoftware.Windows.Controls.Editors.Parts;
using QuaneniaSoftware.Windows.Controls.Editors.Parts.Primitives;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives;

namespace QuaneniaSoftware.Windows.Controls.Editors
{
    /// <summary>Represents a specialized text box control that allows you to edit Point values.</summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	public class PointEditBox : DoubleEditBoxBase<Nullable<Point>>
	{
        
        #region Static Members

        [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
        static PointEditBox() {
            EditablePartsProperty = PointPartGroup.EditablePartsProperty.AddOwner(typeof(PointEditBox));

            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(PointEditBox), new FrameworkPropertyMetadata(typeof(PointEditBox)));
        }

        #endregion

        #region Properties

        /// <summary>Gets or sets the editable parts for the editor.</summary>
        public PointEditableParts EditableParts {
            get { return (PointEditableParts)GetValue(EditablePartsProperty); }
            set { SetValue(EditablePartsProperty, value); }
        }
        /// <summary>Identifies the <see cref="EditableParts"/> dependency property.</summary>
        public static readonly DependencyProperty EditablePartsProperty;

        #endregion

        #region Methods

        /// <summary>Converts the <see cref="System.String"/> to a value.</summary>
        /// <param name="text">The <see cref="System.String"/> to convert to a value.</param>
        /// <returns>
        /// The converted <see cref="System.String"/>.
        /// </returns>
        protected internal override Nullable<Point> ConvertFromString(String text) {
            try {
                IStringValueConverter<Nullable<Point>> converter = this.StringValueConverter;
                if ((converter != null) && (converter.CanConvertFromString(text))) return converter.ConvertFromString(text);

                // If we didn't get a successful result, attempt parsing using the export format
                var item = PointHelper.ConvertFromExportFormat(text, this.ExportFormatResolved);
                return PointHelper.ConvertFromPointParts(this.EditableParts, this.EffectiveValue, item);
            }
            catch (Exception ex) {
                if (ExceptionHelper.ReportException(ex)) throw;
            }
            return default(Nullable<Point>);
        }

        /// <summary>
        /// Converts the value to a <see cref="System.String"/>.
        /// </summary>
        /// <param name="value">The value to convert to a <see cref="System.String"/>.</param>
        /// <returns>
        /// The converted <see cref="System.String"/>.
        /// </returns>
        protected internal override String ConvertToString(Nullable<Point> value) {
            try {
                IStringValueConverter<Nullable<Point>> converter = this.StringValueConverter;
                if ((converter != null) && (converter.CanConvertToString(value))) return converter.ConvertToString(value);

                // If we didn't get a successful result, revert to ToString using the export format
                return PointHelper.ConvertToExportFormat(value, this.ExportFormatResolved);
            }
            catch (Exception ex) {
                if (ExceptionHelper.ReportException(ex)) throw;
            }
            return null;
        }

        /// <summary>
        /// Generates the editor's default items.  Used during initialization when no custom items have been specified.
        /// </summary>
        /// <param name="defaultItems">A <see cref="SlottedItemCollection"/> that can be added to.</param>
        protected override void GenerateDefaultItems(SlottedItemCollection defaultItems) {
            base.GenerateDefaultItems(defaultItems);

            // Create the part group
            var editPartGroup = new PointPartGroup();

            // Bind InitialValue and Value to the part group
            SyncBinding.CreateBinding(this, TypeSpecificEditBoxBase<Nullable<Point>>.InitialValueProperty, editPartGroup, TypeSpecificPartGroupBase<Nullable<Point>>.InitialValueProperty, System.Windows.Data.UpdateSourceTrigger.PropertyChanged);
            SyncBinding.CreateBinding(this, TypeSpecificEditBoxBase<Nullable<Point>>.ValueProperty, editPartGroup, TypeSpecificPartGroupBase<Nullable<Point>>.ValueProperty, System.Windows.Data.UpdateSourceTrigger.PropertyChanged);

            // Add the default edit box to the items
            defaultItems.Add(editPartGroup);
        }

        #endregion
    }
}

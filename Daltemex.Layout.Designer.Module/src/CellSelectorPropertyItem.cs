using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Design.Properties;
using System.Collections.Generic;
using System.Linq;

namespace Daltemex.Presentation.Design
{
    /// <summary>
	/// This class is a wrapper for values in a CellSelector.
	/// </summary>
	public class CellSelectorPropertyItem : Daltemex.Controls.EditPropertyItem
	{
		/// <summary>
		/// List of CellSelctor properties.
		/// </summary>
		public enum CellSelectorProperty
		{
			/// <summary>
			/// Removes blanks checkbox.
			/// </summary>
			RemoveBlanks	= 0,
			/// <summary>
			/// Removes blank from end checkbox
			/// </summary>
			RemoveBlanksFromEnd = 1
		}

		/// <summary>
		/// Which property is this object wrapping
		/// </summary>
		public CellSelectorProperty Property { get; private set; }

		/// <summary>
		/// Gets a reference to the underlying CellSelector which holds the property values.
		/// </summary>
		public CellSelector Selector { get; private set; }

		/// <summary>
		/// Create a new instance that wraps the specified cell selector.
		/// </summary>
		/// <param name="selector"></param>
		/// <param name="property"></param>
		public CellSelectorPropertyItem( CellSelector selector, CellSelectorProperty property )
		{
			// The selector is not checked for null here, but the Value assignments below read it
			// right away.
			Selector = selector;
			Property = property;

			// An enum value outside the two cases leaves Name, Editor and Value unset.
			switch ( Property )
			{
				case CellSelectorProperty.RemoveBlanks:
					Name = Properties.Resources.RemoveBlanks;
					Editor = EditorTemplateCache.GetTemplate( typeof( bool ) );
					Value = selector.RemoveBlanks;
					break;
				case CellSelectorProperty.RemoveBlanksFromEnd:
					Name = Properties.Resources.RemoveBlanksFromEnd;
					Editor = EditorTemplateCache.GetTemplate( typeof( bool ) );
					Value = selector.RemoveBlanksFromEnd;
					break;
			}
		}

        /// <summary>
        /// Equivalent to set Property = value.
        /// </summary>
        /// <param name="value"></param>
        protected override void CommitSourceValue(object value)
        {
            switch (Property)
            {
                case CellSelectorProperty.RemoveBlanks:
                    // Anything that isn't a boxed bool, including null, is ignored silently and
                    // the selector stays unchanged.
                    if (value is bool)
                        Selector.RemoveBlanks = (bool)value;
                    break;
                case CellSelectorProperty.RemoveBlanksFromEnd:
                    if (value is bool)
                        Selector.RemoveBlanksFromEnd = (bool)value;
                    break;
            }

        }

        /// <summary>
        /// Equivalent to the 'get' of Property.
        /// </summary>
        /// <returns></returns>
        protected override object GetSourceValue()
        {
            switch (Property)
            {
                case CellSelectorProperty.RemoveBlanks:
                    return Selector.RemoveBlanks;
                case CellSelectorProperty.RemoveBlanksFromEnd:
                    return Selector.RemoveBlanksFromEnd;
            }
            // Reached only for an enum value with no case above.
            return null;
        }
    }
}

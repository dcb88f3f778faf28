/*
 * Groups a category with its Shim target, the property edit descriptors and the validator manager
 * in one settable record.
 */
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Daltemex.Moxie.PropertyEditor
{
	public class CategoryTargetPropertyMapping
	{
		#region Constructors

		public CategoryTargetPropertyMapping()
		{
		}

		#endregion // Constructors

		#region Public Properties

		/// <summary>
		/// All four properties start null, and nothing in this class checks or fills them.
		/// </summary>
		public ICategory Category { get; set; } = null;
		public Shim Target { get; set; } = null;
		public IPropertyEditDescriptor[] PropertyEditDescriptors { get; set; } = null;
		public PropertyValueValidatorManager PropertyValueValidatorManager { get; set; } = null;

		#endregion // Public Properties
	}
}

using QuaneniaSoftware.Text;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Highlighting.Implementation;
using System.Diagnostics.CodeAnalysis;
namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Highlighting {
	/// <summary>
	/// Provides the ambient <see cref="IHighlightingStyleRegistry"/> that is used when a source does not provide a style.
	/// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix")]
	public sealed class AmbientHighlightingStyleRegistry : HighlightingStyleRegistry {
		#region Fields

		private static IHighlightingStyleRegistry instance;
		
		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="AmbientHighlightingStyleRegistry"/> class.
		/// </summary>
		private AmbientHighlightingStyleRegistry() {
		}

		#endregion


		#region Static Methods

		/// <summary>
		/// Returns the <see cref="IHighlightingStyle"/> for the specified <see cref="IClassificationType"/> and
		/// <see cref="object"/> source.
		/// </summary>
		/// <param name="source">An <see cref="object"/> that may implement <see cref="IHighlightingStyleRegistryProvider"/>.</param>
		/// <param name="classificationType">An <see cref="IClassificationType"/>.</param>
		/// <returns>An <see cref="IHighlightingStyle"/> or <see langword="null"/> if one does not exist in the registry chain.</returns>
		internal static IHighlightingStyle ResolveStyle(object source, IClassificationType classificationType) {
			IHighlightingStyle result = null;

			// If the source provides its own registry, use that
			var styleRegistryProvider = source as IHighlightingStyleRegistryProvider;
			if (styleRegistryProvider != null) {
				var updatedHighlightingStyleRegistry = styleRegistryProvider.HighlightingStyleRegistry;
				if ((updatedHighlightingStyleRegistry != null))
					result = updatedHighlightingStyleRegistry[classificationType];
			}

			if (result == null) {
				result = Instance[classificationType];
			}

			return result;
		}

		#endregion

		#region Static Properties

		/// <summary>
		/// Gets the instance of the <see cref="AmbientHighlightingStyleRegistry"/> class.
		/// </summary>
		/// <value>An <see cref="IHighlightingStyleRegistry"/> instance.</value>
		public static IHighlightingStyleRegistry Instance {
			get {
				if (instance == null) instance = new AmbientHighlightingStyleRegistry();
				return instance;
			}
		}

		#endregion
	}

}

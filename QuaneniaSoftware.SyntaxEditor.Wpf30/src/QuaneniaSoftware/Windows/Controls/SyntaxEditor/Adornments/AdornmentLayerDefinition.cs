#region Imports

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using QuaneniaSoftware.Text.Utility;

#endregion

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Adornments {

	/// <summary>
	/// Represents a definition for an <see cref="AdornmentLayer"/>.
	/// </summary>
	public sealed class AdornmentLayerDefinition : IOrderable {
		
		private string key;
		private IEnumerable<Ordering> orderings;

		/// <summary>
		/// Initializes a new instance of the <see cref="AdornmentLayerDefinition"/> class.
		/// </summary>
		/// <param name="key">The layer key.</param>
		public AdornmentLayerDefinition(string key) : this(key, (IEnumerable<Ordering>)null) {
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="AdornmentLayerDefinition"/> class.
		/// </summary>
		/// <param name="key">The layer key.</param>
		/// <param name="orderings">A collection of <see cref="Ordering"/> instances defining the ordering of the layer.</param>
		public AdornmentLayerDefinition(string key, params Ordering[] orderings) : this(key, (IEnumerable<Ordering>)orderings) {
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="AdornmentLayerDefinition"/> class.
		/// </summary>
		/// <param name="key">The layer key.</param>
		/// <param name="orderings">A collection of <see cref="Ordering"/> instances defining the ordering of the layer.</param>
		public AdornmentLayerDefinition(string key, IEnumerable<Ordering> orderings) {
			if (String.IsNullOrEmpty(key)) throw new ArgumentNullException("key");
			this.Key = key;
			this.Orderings = orderings;
		}
		
		/// <summary>
		/// Gets the key of the definition.
		/// </summary>
		public string Key {
            get { return this.key; }
            private set { this.key = value; }
        }

		/// <summary>
		/// Gets the collection of <see cref="Ordering"/> instances that describe the ordering of the layer.
		/// </summary>
		public IEnumerable<Ordering> Orderings {
            get { return this.orderings; }
            private set { this.orderings = value; }
        }
	}
}

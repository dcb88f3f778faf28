using System.Collections.Generic;
using QuaneniaSoftware.Text.Implementation;
using QuaneniaSoftware.Text.Utility;

/// <summary>
/// Represents a classification type that carries ordering information.
/// </summary>
internal class OrderedClassificationType : ClassificationType, IOrderable {

	private IEnumerable<Ordering> orderings;

	/// <summary>
	/// Initializes a new instance of the <see cref="OrderedClassificationType"/> class.
	/// </summary>
	/// <param name="key">The key.</param>
	/// <param name="description">The description.</param>
	/// <param name="orderings">The orderings.</param>
	public OrderedClassificationType(string key, string description, IEnumerable<Ordering> orderings) : base(key, description) {
		this.Orderings = orderings;
	}

	/// <summary>
	/// Gets the orderings.
	/// </summary>
	public IEnumerable<Ordering> Orderings {
		get { return orderings; }
		private set { orderings = value; }
	}
}

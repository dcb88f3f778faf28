using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Daltemex.Backbone;
using Daltemex.Configuration;
using Daltemex.Data;

namespace Daltemex.Script.Api.Concrete.V3
{
	/// <summary>
	/// A context class encapsulating a piece of OM2 (legacy) DataStorage type metadata.
	/// </summary>
	internal sealed class MetadataFieldLite
	{
		/// <summary>
		/// Instances are immutable, so the hash used in a HashSet cannot change after insertion.
		/// </summary>
		public string Name { get { return _name; } }
		private readonly string _name;

		public BackboneDataType Type { get { return _type; } }
		private readonly BackboneDataType _type;

		public object Value { get { return _value; } }
		private readonly object _value;
		
		/// <summary>
		/// Constructor requiring the metadata field name
		/// </summary>
		/// <param name="name">the metadata field name</param>
		/// <param name="type">the type of the metadata field's value</param>
		/// <param name="value">the value of the metadata field.  May be null.</param>
		public MetadataFieldLite(string name, BackboneDataType type, object value)
		{
			// Null and empty names give different exceptions; a value may be null.
			if (name == null)
				throw new ArgumentNullException("name");
			if (string.IsNullOrEmpty(name))
				throw new ArgumentException("empty", "name");
			_name = name;
			_type = type;
			_value = value;
		}
	}

	/// <summary>
	/// An Daltemex.Script API internal class for comparing legacy Metadata.
	/// </summary>
	internal sealed class MetadataFieldLiteComparer : IComparer, IEqualityComparer<MetadataFieldLite>
	{
		#region IComparer Members

		/// <summary>
		/// Calling this function with two MetadataFieldLite objects will cause
		/// them to be compared for type-strict equality and then based on value.
		/// Values being null will be considered to be handled correctly.
		/// If the type and value are different are considered non-equal.
		/// If the type and the value is the same they are equal.
		/// </summary>
		/// <param name="x">an MetadataFieldLite to compare for internal equality</param>
		/// <param name="y">an MetadataFieldLite to compare for internal equality</param>
		/// <returns>returns an equality status of the two operands</returns>
		public int Compare(object x, object y)
		{
			var s1 = x as MetadataFieldLite;
			var s2 = y as MetadataFieldLite;
			// Value uses reference equality on object, so two equal boxed values compare unequal;
			// as casts give null, and non-MetadataFieldLite input throws.
			if (s1.Name == s2.Name && s1.Type == s2.Type && s1.Value == s2.Value)
				return 0;
			// Never returns a positive result, so this cannot be used to sort, only to test
			// sameness.
			return -1;
		}

		#endregion

		#region IEqualityComparer<MetadataFieldLite> Members

		/// <summary>
		/// <see cref="Compare(object,object)"/>
		/// </summary>
		/// <param name="x">an MetadataFieldLite to compare for internal equality</param>
		/// <param name="y">an MetadataFieldLite to compare for internal equality</param>
		/// <returns>returns a boolean indicating the result of the operands' equality </returns>
		public bool Equals(MetadataFieldLite x, MetadataFieldLite y)
		{
			// The same reference comparison applies, so in a HashSet fields only collapse when
			// they share the very same value object.
			if (x.Name == y.Name && x.Type == y.Type && x.Value == y.Value)
				return true;
			return false;
		}

		/// <summary>
		/// Stardard DOTNET (MSDN) best practice, determining the hashcode of a class must follow
		/// logically from the equals and == operators.
		/// </summary>
		/// <param name="obj">the object to retrieve the hash code for</param>
		/// <returns>the hash code for the supplied object</returns>
		public int GetHashCode(MetadataFieldLite obj)
		{
			// Null values hash with the constant 37 in place of a value hash.
			if (obj.Value != null)
				return obj.Name.GetHashCode() ^ obj.Type.GetHashCode() ^ obj.Value.GetHashCode();
			else
				return obj.Name.GetHashCode() ^ obj.Type.GetHashCode() ^ 37;
		}

		#endregion
	}

	/// <summary>
	/// A context class for creating MetadataFieldLite objects from their raw (xml) representation
	/// or from a MetaDataStorage object.
	/// </summary>
	internal sealed class MetadataFieldLiteFactory
	{
		/// <summary>
		/// Gets the fields from the metaDataStringRaw
		/// </summary>
		/// <param name="metaDataStringRaw">MetaData string from which the fields need to be extracted</param>
		/// <returns>The MetadataFieldLite obtained from the input raw string</returns>
		internal static HashSet<MetadataFieldLite> GetFields(string metaDataStringRaw)
		{
			object fieldValue;
			if (string.IsNullOrEmpty(metaDataStringRaw))
			{
				// Null or empty text gives null rather than an empty set, and callers must handle
				// that.
				return null;
			}

			TelvidorMetaDataCollection metaData;
			if (!TelvidorMetaDataCollection.TryParse(metaDataStringRaw, out metaData))
			{
				Trace.TraceError("Metadata value not set or corrupt.");
				// Text that cannot be parsed also gives null, so callers cannot tell it apart from
				// empty input.
				return null;
			}

			var fields = new HashSet<MetadataFieldLite>(new MetadataFieldLiteComparer());
			BackboneDataType dataType;
			string rawValue;
			foreach (var md in metaData.MetaDataFields)
			{
				// Unknown type names give null and fall back to a string field holding the raw
				// text.
				dataType = BackboneDataType.GetDataType(md.DataType, StorageType.XmlString);
				rawValue = md.Value;
				if (dataType != null)
				{
					try
					{
						if (!dataType.TryDeserializeFromString(rawValue, out fieldValue))
						{
							// A value that does not parse keeps its declared type but holds the
							// raw string.
							fieldValue = rawValue;
						}
					}
					catch (Exception exception)
					{
						if (exception.IsSecurityOrCriticalException())
						{
							throw;
						}
						// Non-critical deserialization exceptions downgrade the field to a plain
						// string rather than failing the whole read.
						dataType = BackboneDataType.StringDataType;
						fieldValue = md.Value;
						LogMessage.WriteTrace(string.Concat("Deserialization Error: ", exception.Message));
					}
				}
				else
				{
					dataType = BackboneDataType.StringDataType;
					fieldValue = rawValue;
				}
				fields.Add(new MetadataFieldLite(md.Name, dataType, fieldValue));
			}
			return fields;
		}

		/// <summary>
		/// Returns a collection of metadata field names that have different values or types.
		/// </summary>
		/// <param name="raw1">a raw metadata string for comparison</param>
		/// <param name="raw2">a raw metadata string for comparison</param>
		/// <param name="changed">the out reference to the list assigned to contains field names
		/// for metadata present in both metadata strings whose types or values differ.</param>
		/// <param name="added">the out reference to the list assigned to contain field names for 
		/// metadata that exist in the second metadata string but not the first.</param>
		/// <param name="removed">the out reference to the list assigned to contain field names for 
		/// metadata that exist in the first metadata string but not the second.</param>
		internal static void CompareMetadataFieldValues(string raw1, string raw2, out List<string> changed, out List<string> added, out List<string> removed)
		{
			changed = null;
			added = null;
			removed = null;
			// If the two strings are identical return null
			if (raw1 == raw2 && raw1 == null)
				return;
			// Identical raw text means no difference; all three lists stay null, not empty.
			if (raw1 == raw2)
			{
				return;
			}
			var fields1 = MetadataFieldLiteFactory.GetFields(raw1);
			var fields2 = MetadataFieldLiteFactory.GetFields(raw2);
			// When neither side parses, all lists stay null.
			if (fields1 == null && fields2 == null)
				return;
			if (fields1 == null)
			{
				added = new List<string>();
				added.AddRange(fields2.Select(r => r.Name));
				// Removed and changed share one empty list, so adding to one also adds to the
				// other.
				removed = changed = new List<string>();
				return;
			}
			if (fields2 == null)
			{
				removed = new List<string>();
				removed.AddRange(fields1.Select(r => r.Name));
				added = changed = new List<string>();
				return;
			}
			changed = new List<string>();
			added = new List<string>();
			removed = new List<string>();

			foreach (var a in fields1)
			{
				// Names are matched case-sensitively; with duplicate names only the first one
				// found is compared.
				var b = fields2.FirstOrDefault((k) => k.Name == a.Name);
				if (b == null)
				{
					removed.Add(a.Name);
					continue;
				}
				if (b.Type.Equals(a.Type))
				{
					// Values are compared with Equals here, unlike the comparer; both null counts
					// as unchanged, one null as changed.
					if ((b.Value != null || a.Value != null) &&
						(b.Value == null || !b.Value.Equals(a.Value)))
						changed.Add(a.Name);
				}
				else
				{
					// A type change counts as changed even when the values look alike.
					changed.Add(a.Name);
				}
			}
			// Only names missing from the first set are added; names in both sets were handled
			// above.
			foreach (var a in fields2)
			{
				var b = fields1.FirstOrDefault((k) => k.Name == a.Name);
				if (b == null)
				{
					added.Add(a.Name);
				}
			}
		}
	}
}

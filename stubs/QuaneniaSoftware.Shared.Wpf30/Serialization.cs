// Stand-in for the vendor shared base's XML layout serialization (QuaneniaSoftware.Windows.Serialization): layout
// node objects and a serializer base that turns an object's layout into XML and applies XML back to the object.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace QuaneniaSoftware.Windows.Serialization {

	/// <summary>Base of the XML nodes of a serialized layout.</summary>
	public abstract class XmlObjectBase {
	}

	/// <summary>Event data naming an object and the XML node it was written to or read from.</summary>
	public class ItemSerializationEventArgs : EventArgs {

		public ItemSerializationEventArgs(object item, XmlObjectBase node) {
			Item = item;
			Node = node;
		}

		public object Item { get; private set; }

		public XmlObjectBase Node { get; private set; }
	}

	/// <summary>Writes the layout of a <typeparamref name="TObject"/> as a <typeparamref name="TRoot"/> XML node tree and applies one back.</summary>
	public abstract class XmlSerializerBase<TObject, TRoot> where TRoot : XmlObjectBase {

		private readonly List<Type> customTypes = new List<Type>();

		protected XmlSerializerBase() {
		}

		protected XmlSerializerBase(TRoot rootNode) {
			RootNode = rootNode;
		}

		/// <summary>Gets or sets the root node last created or loaded.</summary>
		public TRoot RootNode { get; set; }

		/// <summary>Gets the extra node types the XML may hold.</summary>
		public IList<Type> CustomTypes {
			get { return customTypes; }
		}

		/// <summary>Gets or sets the handler called for each object written to a node.</summary>
		public EventHandler<ItemSerializationEventArgs> ObjectSerializedHandler { get; set; }

		/// <summary>Gets or sets the handler called for each object a node was applied to.</summary>
		public EventHandler<ItemSerializationEventArgs> ObjectDeserializedHandler { get; set; }

		/// <summary>Applies <see cref="RootNode"/> to <paramref name="obj"/>.</summary>
		public abstract void ApplyTo(TObject obj);

		/// <summary>Creates the node tree of <paramref name="obj"/>'s layout.</summary>
		public abstract TRoot CreateRootNodeFor(TObject obj);

		/// <summary>Returns the serializer of <typeparamref name="TRoot"/>.</summary>
		protected virtual XmlSerializer GetXmlSerializer() {
			return new XmlSerializer(typeof(TRoot), customTypes.ToArray());
		}

		/// <summary>Returns the layout of <paramref name="obj"/> as XML.</summary>
		public string SaveToString(TObject obj) {
			RootNode = CreateRootNodeFor(obj);
			using (StringWriter writer = new StringWriter(System.Globalization.CultureInfo.InvariantCulture)) {
				GetXmlSerializer().Serialize(writer, RootNode);
				return writer.ToString();
			}
		}

		/// <summary>Reads the layout in <paramref name="xml"/> and applies it to <paramref name="obj"/>.</summary>
		public void LoadFromString(TObject obj, string xml) {
			if (xml == null) throw new ArgumentNullException("xml");
			using (StringReader reader = new StringReader(xml))
				RootNode = (TRoot)GetXmlSerializer().Deserialize(reader);
			ApplyTo(obj);
		}
	}
}

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using QuaneniaSoftware.Windows.Serialization;
using QuaneniaSoftware.Windows.Controls.Navigation.Serialization;

namespace QuaneniaSoftware.Windows.Controls.Navigation.Serialization
{
	/// <summary>
	/// Serializes a NavigationBar object.
	/// </summary>
	public class NavigationBarLayoutSerializer : XmlSerializerBase<NavigationBar, XmlNavigationBarLayout>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="NavigationBarLayoutSerializer"/> class.
		/// </summary>
		/// <overloads>
		/// <summary>
		/// Initializes a new instance of the <see cref="NavigationBarLayoutSerializer"/> class.
		/// </summary>
		/// </overloads>
		public NavigationBarLayoutSerializer()
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="NavigationBarLayoutSerializer"/> class.
		/// </summary>
		/// <param name="layout">An <see cref="XmlNavigationBarLayout"/> object.</param>
		public NavigationBarLayoutSerializer(XmlNavigationBarLayout layout) : 
			base(layout)
		{
		}

		private void ApplyTo(NavigationBar obj, XmlNavigationBarLayout layout)
		{
			// Handle layout items on pane basis
			if (obj.Items.Count == layout.Items.Count)
			{
				int selectedIndex = -1;

				// Get new ItemsSource
				List<NavigationPane> itemsSource = new List<NavigationPane>();

				using (IEnumerator<XmlNavigationPane> enumerator = layout.Items.GetEnumerator())
					while (enumerator.MoveNext())
					{
						XmlNavigationPane xmlNavigationPane = enumerator.Current;
						NavigationPane NavigationPane = ApplyTo(obj, xmlNavigationPane);

						if (NavigationPane != null)
						{
							// Check for selected navigation pane index
							if (NavigationPane.Name == layout.SelectedPaneName) selectedIndex = itemsSource.Count;

							// Add the navigation pane to the items collection
							itemsSource.Add(NavigationPane);
						}
					}

				// Clear the directly added items
				if (obj.ItemsSource == null)
					obj.Items.Clear();

				// Reset the user interface
				obj.ItemsSource = itemsSource;

				obj.MaxLargePaneCount = layout.MaxLargePaneCount;
				if (selectedIndex != -1)
					obj.SelectedIndex = selectedIndex;
			}
			else
				throw new SerializationException("The number of navigation panes in the layout does not match the number of navigation panes in the NavigationBar.");

			if (this.ObjectDeserializedHandler != null)
				this.ObjectDeserializedHandler(this, new ItemSerializationEventArgs(obj, layout));
		}

		private NavigationPane ApplyTo(NavigationBar NavigationBar, XmlNavigationPane xmlNavigationPane)
		{
			NavigationPane NavigationPane = null;
			for (int index = 0; index < NavigationBar.Items.Count; index++)
			{
				NavigationPane = NavigationBar.ItemContainerGenerator.ContainerFromIndex(index) as NavigationPane;
				if ((NavigationPane != null) && (NavigationPane.Name == xmlNavigationPane.Name))
					break;
				NavigationPane = null;
			}

			if (NavigationPane == null)
				throw new SerializationException(string.Format(System.Globalization.CultureInfo.CurrentCulture, "XML pane was not found for the name \"{0}\".  Navigation pane names are required and case-sensitive for proper serialization.", xmlNavigationPane.Name));

			NavigationPane.Visibility = xmlNavigationPane.Visibility;

			if (this.ObjectDeserializedHandler != null)
				this.ObjectDeserializedHandler(this, new ItemSerializationEventArgs(NavigationPane, xmlNavigationPane));

			return NavigationPane;
		}

		private XmlNavigationBarLayout CreateLayoutFor(NavigationBar obj)
		{
			if (obj == null) throw new ArgumentNullException("obj");

			XmlNavigationBarLayout xmlNavigationBarLayout = new XmlNavigationBarLayout();
			xmlNavigationBarLayout.MaxLargePaneCount = obj.MaxLargePaneCount;
			NavigationPane selectedPane = obj.SelectedItem as NavigationPane;
			if (selectedPane != null)
			{
				if (string.IsNullOrEmpty(selectedPane.Name)) throw new SerializationException("Cannot serialize the NavigationBar control because one or more of the NavigationPanes contained within it does not have a name.  XmlLayoutSerializer is dependent on unique NavigationPane names to make layout changes.  Please specify a unique NavigationPane Name.");
				xmlNavigationBarLayout.SelectedPaneName = selectedPane.Name;
			}
			for (int i = 0; i < obj.Items.Count; i++)
			{
				NavigationPane NavigationPane = obj.ItemContainerGenerator.ContainerFromIndex(i) as NavigationPane;
				if (NavigationPane != null)
					xmlNavigationBarLayout.Items.Add(this.CreateRootNodeFor(NavigationPane));
			}

			if (this.ObjectSerializedHandler != null)
				this.ObjectSerializedHandler(this, new ItemSerializationEventArgs(obj, xmlNavigationBarLayout));

			return xmlNavigationBarLayout;
		}

		private XmlNavigationPane CreateRootNodeFor(NavigationPane NavigationPane)
		{
			if (NavigationPane == null) throw new ArgumentNullException("NavigationPane");
			if (string.IsNullOrEmpty(NavigationPane.Name)) throw new SerializationException("Cannot serialize the NavigationBar control because one or more of the NavigationPanes contained within it does not have a name.  XmlLayoutSerializer is dependent on unique NavigationPane names to make layout changes.  Please specify a unique NavigationPane Name.");

			XmlNavigationPane xmlNavigationPane = new XmlNavigationPane();
			xmlNavigationPane.Name = NavigationPane.Name;
			xmlNavigationPane.Visibility = NavigationPane.Visibility;

			if (this.ObjectSerializedHandler != null)
				this.ObjectSerializedHandler(this, new ItemSerializationEventArgs(NavigationPane, xmlNavigationPane));

			return xmlNavigationPane;
		}

		/// <summary>
		/// Applies the layout to the <see cref="NavigationBar"/>
		/// </summary>
		/// <param name="obj">A <see cref="NavigationBar"/> object.</param>
		public override void ApplyTo(NavigationBar obj)
		{
			if (this.RootNode == null) return;
			this.ApplyTo(obj, this.RootNode);
		}

		/// <summary>
		/// Creates the root node that should be serialized.
		/// </summary>
		/// <param name="obj">A <see cref="NavigationBar"/> object.</param>
		/// <returns>An <see cref="XmlNavigationBarLayout"/> representing the root node that should be serialized.</returns>
		public override XmlNavigationBarLayout CreateRootNodeFor(NavigationBar obj)
		{
			return this.CreateLayoutFor(obj);
		}

		/// <summary>
		/// Returns the deserializer to use for the root object.
		/// </summary>
		/// <returns>An <see cref="XmlSerializer"/> instance.</returns>
		protected override XmlSerializer GetXmlSerializer()
		{
			List<Type> types = new List<Type>();
			types.AddRange(new Type[] { typeof(XmlNavigationPane) });

			if (this.CustomTypes.Count > 0)
				types.AddRange(this.CustomTypes);

			return new XmlSerializer(typeof(XmlNavigationBarLayout), types.ToArray());
		}
	}
}

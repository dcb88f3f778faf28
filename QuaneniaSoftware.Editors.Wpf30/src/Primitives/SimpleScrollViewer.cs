using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives
{
	/// <summary>
	/// Represents a window that contains scrolling content.
	/// </summary>
	internal class SimpleScrollViewer : ScrollViewer 
	{
		// Constructors
		/// <summary>
		/// Initializes the static members of the <see cref="SimpleScrollViewer"/> class.
		/// </summary>
		static SimpleScrollViewer() 
		{
			FocusableProperty.OverrideMetadata(typeof(SimpleScrollViewer), new FrameworkPropertyMetadata(false));
			ScrollViewer.HorizontalScrollBarVisibilityProperty.OverrideMetadata(typeof(SimpleScrollViewer), new FrameworkPropertyMetadata(ScrollBarVisibility.Hidden));
			ScrollViewer.VerticalScrollBarVisibilityProperty.OverrideMetadata(typeof(SimpleScrollViewer), new FrameworkPropertyMetadata(ScrollBarVisibility.Disabled));
			ControlTemplate template = CreateDefaultTemplate();
			TemplateProperty.OverrideMetadata(typeof(SimpleScrollViewer), new FrameworkPropertyMetadata(template));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SimpleScrollViewer"/> class.
		/// </summary>
		public SimpleScrollViewer()
		{
			SetResourceReference(StyleProperty, typeof(ScrollViewer));
		}

		/// <summary>
		/// Creates the default control template.
		/// </summary>
		/// <returns>The default control template.</returns>
		private static ControlTemplate CreateDefaultTemplate()
		{
			FrameworkElementFactory scrollContentPresenter = new FrameworkElementFactory(typeof(ScrollContentPresenter), "ScrollContentPresenter");
			scrollContentPresenter.SetValue(FrameworkElement.MarginProperty, new TemplateBindingExtension(Control.PaddingProperty));
			scrollContentPresenter.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(ContentControl.ContentProperty));
			scrollContentPresenter.SetValue(ContentPresenter.ContentTemplateProperty, new TemplateBindingExtension(ContentControl.ContentTemplateProperty));
			scrollContentPresenter.SetValue(ScrollContentPresenter.CanContentScrollProperty, new TemplateBindingExtension(ScrollViewer.CanContentScrollProperty));

			ControlTemplate template = new ControlTemplate(typeof(SimpleScrollViewer));
			template.VisualTree = scrollContentPresenter;
			template.Seal(); 
			return template;
		}

		/// <summary>
		/// Creates a new instance of <see cref="SimpleScrollViewerAutomationPeer"/>.
		/// </summary>
		/// <returns>A new <see cref="SimpleScrollViewerAutomationPeer"/>.</returns>
		protected override AutomationPeer OnCreateAutomationPeer() {
		    return new SimpleScrollViewerAutomationPeer(this);
		}
	}
}

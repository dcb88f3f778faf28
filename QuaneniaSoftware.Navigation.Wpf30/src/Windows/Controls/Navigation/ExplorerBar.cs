/*
 * An ExpanderBar with its own default style key whose generated containers are AnimatedExpanders;
 * only AnimatedExpander items serve as their own containers.
 */
namespace QuaneniaSoftware.Windows.Controls.Navigation {
	public class ExplorerBar : ExpanderBar {
		static ExplorerBar()=>System.Windows.FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ExplorerBar), new System.Windows.FrameworkPropertyMetadata(typeof(ExplorerBar)));
		protected override System.Windows.DependencyObject GetContainerForItemOverride()=>new AnimatedExpander();
		protected override bool IsItemItsOwnContainerOverride(object item)=>item is AnimatedExpander;
	}
}

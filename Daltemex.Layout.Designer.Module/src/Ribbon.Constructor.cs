/*
 * Builds the designer's ribbon page and hands its DevComponents ribbon control to callers through
 * IRibbonView, so they can reach the control without depending on the page type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using DevComponents.WpfRibbon;
using Daltemex.Moxie.PropertyEditor;
using Daltemex.Presentation.Design.Views.Ribbon;
using Daltemex.Presentation.Design.Views.Ribbon.InsertGaugeTypeSelector;
using System.Windows.Media.Effects;
using DevComponents.WpfDock;
using Daltemex.Presentation.Controls;
using DevComponents.WpfShared;
using Daltemex.Presentation.Design.Views.Ribbon.InsertChartTypeSelector;
using Daltemex.Presentation.Transitions;
using Daltemex.BackboneShared;
using Daltemex.Moxie.ContentLogging.Configuration;
using System.Windows.Threading;

namespace Daltemex.Presentation.Design
{
	/// <summary>
	///     Interaction logic for Ribbon.xaml
	/// </summary>
	public partial class Ribbon : Page, IRibbonView
	{
		#region Constructor

		public Ribbon()
		{
			// Loads the page's markup-defined content, so RibbonControl should only be read after
			// construction finishes.
			InitializeComponent();
		}
		#endregion Constructor

		#region RibbonViewInterface
		/// <summary>
		/// The type is fully qualified because inside this class the bare name Ribbon means the
		/// page itself, not the DevComponents control.
		/// </summary>
		public DevComponents.WpfRibbon.Ribbon RibbonControl
		{
			get { return _RibbonControl; }
		}
		#endregion RibbonViewInterface
	}
}

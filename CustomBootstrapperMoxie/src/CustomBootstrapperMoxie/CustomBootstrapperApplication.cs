/*
 * WiX managed bootstrapper entry point: when the engine calls Run, it hands itself to the
 * configurator, which runs the whole wizard.
 */
namespace CustomBootstrapperMoxie
{
	using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

	public class CustomBootstrapperApplication : BootstrapperApplication
	{
		private CustomBoostrapperConfigurator configurator;

		public static System.Windows.Threading.Dispatcher BootstrapperDispatcher { get; private set; }
		protected override void Run()
		{
			this.configurator = new CustomBoostrapperConfigurator(this);
			this.configurator.Configure();
		}
	}
}

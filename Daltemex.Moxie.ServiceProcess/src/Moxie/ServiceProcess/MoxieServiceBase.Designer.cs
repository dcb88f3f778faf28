namespace Daltemex.Moxie.ServiceProcess
{
	using System.ServiceProcess;
	using System.ComponentModel;

	public partial class MoxieServiceBase
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private IContainer components = null;

	    /// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">
		/// true if managed resources should be disposed; otherwise, false.
		/// </param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.CanShutdown = true;
			this.ServiceName = "MoxieServiceBase";
		}
	}
}

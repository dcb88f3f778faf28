using Daltemex.Data;

namespace Daltemex.SystemManager.DataPipeSetting
{
	/// <summary>
	/// Selects whether data pipe settings apply globally or locally.
	/// </summary>
	public enum DataPipeDeploymentType
	{
		GlobalSettings,
		LocalSettings,
		// The data-pipe server's own settings, which DataPipeSettings reads at once.
		Server,
	}
}

namespace Daltemex.EnterpriseSetupLibrary
{
	/// <summary>
	/// Enumeration to show states of the Cache Move Operation    
	/// </summary>
	public enum CacheMoveOperationProgress
	{
		/// <summary>
		/// Values are listed in the order the cache move runs its steps.
		/// </summary>
		GetFilesFromOldLocation,
		StoppingDataServerService,
		CheckingFilesToBeMoved,
		EstimateWorkCompleted,
		ConnectingToDatabase,
		RetrievingRecords,
		UpdateRecordsAndMoveFiles,
		// A file is being copied (the wizard's progress window keeps its last other step shown).
		Copying,
	}

	/// <summary>
	/// Enumeration of options when restarting MoxieServices in the install
	/// </summary>
	public enum MoxieServiceRestartOptions
	{
		/// <summary>
		/// FULL_Install, ADP and none choose which service restart is done during the install.
		/// </summary>
		FULL_Install,
		ADP,
		none,
		// all stops and starts every product service; Default the agent, data servers and data proxies.
		all,
		Default,
		// The wizard's name for ADP (its /install option).
		ADRestart = ADP
	}
}

namespace Daltemex.Moxie.ContentLogging.Status
{
	/// <summary>
	/// Numbers are not in workflow order; keep the values, not the declaration order.
	/// </summary>
	public enum ContentLogStatus
	{
		None = 0,
		NewContentLog = 2,
		WrittingToServer = 1,

		SuccessfulBatchUnpack = 3,
		UnsuccessfulBatchUnpack = 4,

		ReadContentLog = 5,
		SuccessfulUploadToDB = 6,
		UnsuccessfulUploadToDB = 7,
		Packaged = 8,

		// The client logging agent's (015) statuses in its status database: sent to the log server,
		// reported new by it, already stored there, failed there.
		Sent = 9,
		New = 10,
		PreExisting = 11,
		Failed = 12,
	}
}

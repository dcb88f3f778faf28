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
	}
}

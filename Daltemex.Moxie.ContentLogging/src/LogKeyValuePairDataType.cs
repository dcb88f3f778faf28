namespace Daltemex.Moxie.ContentLogging
{
	/// <summary>
	/// Member values are not in declaration order; keep each number unchanged, since serialized
	/// data holds the number.
	/// </summary>
	public enum LogKeyValuePairDataType
	{
		// define Unknown to be 0, else Serialize/Deserialize throw a fit.
		Unknown = 0,
		#region Datatypes supported by the Model
		Text = 2,
		Integer = 1,
		ShortInteger = 9,
		LongInteger = 12,
		Boolean = 3,
		Single = 14,
		Double = 4,
		Decimal = 15,
		DateTime = 42,
		TimeSpan = 41,
		Guid = 27,
		StringChoice = 68,
		SingleChoice = 78,
		#endregion
	}
}

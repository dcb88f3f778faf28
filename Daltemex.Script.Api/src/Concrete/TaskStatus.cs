namespace Daltemex.Script.Api.Concrete
{
	/// <summary>Class for the TaskStatus</summary>
	public class TaskStatus : ITaskStatus
	{
		/// <summary>
		/// Not checked for null, so Update throws if the object was built with a null listener.
		/// </summary>
		private readonly ITaskStatusListener _TaskStatusListener;

		/// <summary>
		/// Initializes a new instance of the <see cref="TaskStatus"/> class.
		/// TaskStatus Constructor
		/// </summary>
		/// <param name="statusListener">Status listener that will provide task status</param>
		public TaskStatus(ITaskStatusListener statusListener)
		{
			_TaskStatusListener = statusListener;
		}

		/// <summary>
		/// Finalizer
		/// </summary>
		~TaskStatus()
		{
		}

		/// <summary>
		/// Sends the message to the listener listening for status updates
		/// </summary>
		/// <param name="statusMessage">Status message to send</param>
		public void Update(string statusMessage)
		{
			// Forwards the message unchanged; any filtering or storage is left to the listener.
			_TaskStatusListener.Update(statusMessage);
		}
	}
}

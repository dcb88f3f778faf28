using System;

namespace Daltemex.Script.Api.Concrete
{
	/// <summary>
	/// Class to signal status updates.
	/// These updates get sent back to the script engine as the task progresses
	/// </summary>
	public class TaskStatusListener : ITaskStatusListener
	{
		/// <summary>
		/// Event to signal when a new TaskStatus has been written.
		/// </summary>
		public event EventHandler<DebugMessageEventArgs> TaskStatusWritten
		{
			// The explicit accessors are not synchronized, so adding and removing handlers from
			// several threads can race.
			add => _TaskStatusWritten += value;
			remove => _TaskStatusWritten -= value;
		}

		/// <summary>
		/// Backing delegate for the event; null while nobody is subscribed.
		/// </summary>
		private EventHandler<DebugMessageEventArgs> _TaskStatusWritten;
		private string _lastStatus;

		/// <summary>
		/// OnTaskStatusWritten handler
		/// </summary>
		/// <param name="message">Message to raise</param>
		private void OnTaskStatusWritten(string message)
		{
			// Reading the field twice means a handler removed on another thread between the check
			// and the call can cause a null reference.
			if (_TaskStatusWritten != null)
			{
				_TaskStatusWritten(this, new DebugMessageEventArgs(message));
			}
		}

		/// <summary>
		/// Gets the current status
		/// </summary>
		/// <returns>String of the current status</returns>
		public string CurrentStatus()
		{
			return _lastStatus;
		}

		/// <summary>
		/// Sends the status message to listeners subscribed to this object.
		/// </summary>
		/// <param name="statusMessage">The status message to be sent</param>
		public void Update(string statusMessage)
		{
			// The status is stored before the event is raised, so handlers calling CurrentStatus
			// see the new message.
			_lastStatus = statusMessage;
			OnTaskStatusWritten(_lastStatus);
		}
	}
}

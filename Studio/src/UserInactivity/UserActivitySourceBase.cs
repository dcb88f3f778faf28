/*
 * Base for sources that report user activity: subclasses raise UserActivityRecorded through
 * OnUserActivityRecorded, which stays silent while IsActive is false.
 */
using System;

namespace Daltemex.Studio.UserInactivity
{
	internal abstract class UserActivitySourceBase
	{
		/// <summary>
		/// IsActive starts false, so a subclass must set it to true before any activity is
		/// reported.
		/// </summary>
		public bool IsActive { get; protected set; }
		public String Name { get; protected set; }

		protected event EventHandler _userActivityRecorded;
		public event EventHandler UserActivityRecorded
		{
			add { _userActivityRecorded += value; }
			remove { _userActivityRecorded -= value; }
		}

		protected void OnUserActivityRecorded()
		{
			var handler = _userActivityRecorded;
			if (handler != null && IsActive) handler(this, EventArgs.Empty);
		}

		internal UserActivitySourceBase(String name)
		{
			if (name == null) throw new ArgumentNullException("name");
			// Null and whitespace-only names are rejected separately, so Name, which ToString
			// returns, always holds visible text.
			if (String.IsNullOrWhiteSpace(name)) throw new ArgumentException("empty or white spaces are invalid values", "name");
			Name = name;
		}

		public override string ToString()
		{
			return Name;
		}

		public abstract void Disable();
	}
}

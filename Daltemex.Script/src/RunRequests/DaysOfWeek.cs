/*
 * Holds seven day flags, all true by default. Each setter goes through Set, which assigns the new
 * value and raises PropertyChanged only when the value differs. ToString lists the chosen days
 * from Monday to Sunday.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Daltemex.Script.RunRequests
{
    /// <summary>The days of the week a timed script task may run on.</summary>
    public class DaysOfWeek : INotifyPropertyChanged
    {
        /// <summary>
        /// All days start chosen, so a task whose XML sets no day flag runs every day.
        /// </summary>
        private bool _Monday = true;
        private bool _Tuesday = true;
        private bool _Wednesday = true;
        private bool _Thursday = true;
        private bool _Friday = true;
        private bool _Saturday = true;
        private bool _Sunday = true;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool Monday { get { return _Monday; } set { Set(ref _Monday, value, "Monday"); } }

        public bool Tuesday { get { return _Tuesday; } set { Set(ref _Tuesday, value, "Tuesday"); } }

        public bool Wednesday { get { return _Wednesday; } set { Set(ref _Wednesday, value, "Wednesday"); } }

        public bool Thursday { get { return _Thursday; } set { Set(ref _Thursday, value, "Thursday"); } }

        public bool Friday { get { return _Friday; } set { Set(ref _Friday, value, "Friday"); } }

        public bool Saturday { get { return _Saturday; } set { Set(ref _Saturday, value, "Saturday"); } }

        public bool Sunday { get { return _Sunday; } set { Set(ref _Sunday, value, "Sunday"); } }

        /// <summary>
        /// Raises PropertyChanged only on a real change. For example, setting Monday to true when
        /// it is already true does nothing.
        /// </summary>
        private void Set(ref bool field, bool value, string propertyName)
        {
            if (field == value)
            {
                return;
            }
            field = value;
            // The handler is copied into a local so that an unsubscription on another thread
            // cannot null it between the check and the call.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>The chosen days, e.g. "Monday, Wednesday".</summary>
        public override string ToString()
        {
            // The list follows the fixed week order, not the order in which flags were set. With
            // only Sunday and Monday chosen, the result is "Monday, Sunday"; with no day chosen,
            // it is an empty string.
            var days = new List<string>();
            if (Monday) days.Add("Monday");
            if (Tuesday) days.Add("Tuesday");
            if (Wednesday) days.Add("Wednesday");
            if (Thursday) days.Add("Thursday");
            if (Friday) days.Add("Friday");
            if (Saturday) days.Add("Saturday");
            if (Sunday) days.Add("Sunday");
            return string.Join(", ", days);
        }
    }
}

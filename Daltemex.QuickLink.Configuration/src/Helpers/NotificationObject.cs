/*
 * Lets derived models raise PropertyChanged with the property name read from a lambda's expression
 * tree, so the name is compile-checked; the lambda itself is never run.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Daltemex.QuickLink.Configuration.Helpers
{
    /// <summary>
    /// Base of the bindable models: raises PropertyChanged for a property named by an expression,
    /// e.g. RaisePropertyChanged(() => Name).
    /// </summary>
    public abstract class NotificationObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            if (propertyExpression == null)
            {
                throw new ArgumentNullException("propertyExpression");
            }

            // Only a bare member access passes: () => Name gives "Name", while a body like () =>
            // (object)Count is a conversion, not a MemberExpression, and throws.
            var member = propertyExpression.Body as MemberExpression;
            if (member == null)
            {
                throw new ArgumentException("The expression must name a property.", "propertyExpression");
            }

            // The local copy keeps the handler from turning null between check and call.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(member.Member.Name));
            }
        }
    }
}

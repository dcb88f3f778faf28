/*
 * A message with a severity type, attached to a Node through its Notification property. Both
 * values are dependency properties, so changes notify bindings. An instance made with the
 * parameterless constructor keeps the registered defaults of NotificationType.OK and an empty
 * message.
 */
using System;
using System.Windows;

namespace Daltemex.Controls
{
    public class Notification : DependencyObject
    {
        public Notification()
        {
            
        }

        /// <summary>
        /// Sets both values through the property setters, so they pass through the dependency
        /// property system just as later changes do.
        /// </summary>
        public Notification(NotificationType type, string message)
        {
            this.NotificationType = type;
            this.Message = message;
        }

        #region NotificationType

        public NotificationType NotificationType
        {
            get { return (NotificationType)GetValue(NotificationTypeProperty); }
            set { SetValue(NotificationTypeProperty, value); }
        }

        public static readonly DependencyProperty NotificationTypeProperty = DependencyProperty.Register(
            "NotificationType", typeof(NotificationType), typeof(Notification), new UIPropertyMetadata(NotificationType.OK));

        #endregion

        #region Message

        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register(
            "Message", typeof(string), typeof(Notification), new UIPropertyMetadata(String.Empty));

        #endregion
    }
}

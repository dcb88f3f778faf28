/*
 * Represents one progress message from an operation, together with a severity level. The icon
 * glyph, icon colour and label text are all computed from that level rather than stored. Setting
 * MessageLevel raises change notifications for itself and for the icon and colour properties, so
 * bound views re-read those derived values. Message is independent text with its own notification.
 */
using Daltemex.QuickLink.Configuration.Helpers;
using Daltemex.QuickLink.Resources;
using System;
using System.Linq.Expressions;
using System.Windows.Media;

namespace Daltemex.QuickLink.Configuration.Models
{
    public class OperationNotification : NotificationObject
    {
        #region Private Fields
        private MessageType _messageLevel;
        private string _message;
        #endregion

        
		#region Constructor
        public OperationNotification() { }

        /// <summary>
        /// Assigns through the property setters rather than the fields, so the usual change
        /// notifications fire for any value that differs from the default.
        /// </summary>
        public OperationNotification(string message, MessageType messageLevel)
        {
            Message = message;
            MessageLevel = messageLevel;
        }
        #endregion

		#region Public Properties
        /// <summary>
        /// Message Level Database Migration Operation
        /// </summary>
        public MessageType MessageLevel
        {
            get { return _messageLevel; }
            set
            {
                if (_messageLevel != value)
                {
                    _messageLevel = value;
                    // The two derived properties have no setters of their own. They must be
                    // announced here, or a bound view would keep showing the old icon and colour
                    // after the level changes.
                    RaisePropertyChanged(() => MessageLevel);
                    RaisePropertyChanged(() => MessageLevelFontIcon);
                    RaisePropertyChanged(() => MessageLevelForegroundColor);
                }
            }
        }

        /// <summary>
        /// Migration Database Migration Operation Progress texts.
        /// </summary>
        public string Message
        {
            get { return _message; }
            set
            {
                if (_message != value)
                {
                    _message = value;
                    RaisePropertyChanged(() => Message);
                }
            }
        }

        /// <summary>
        /// Icon specific to message level
        /// </summary>
        public string MessageLevelFontIcon
        {
            get
            {
                // Each of the three known levels maps to one fixed glyph character, and any other
                // value yields an empty string.
                switch (MessageLevel)
                {
                    case MessageType.Information:
                        return "\uE146";
                    case MessageType.Warning:
                        return "\uE145";
                    case MessageType.Error:
                        return "\uE088";
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Color of the level's message level icon.
        /// </summary>
        public Brush MessageLevelForegroundColor
        {
            get
            {
                // A new brush is built on every read. Information, Warning and Error use the RGB
                // values shown, and any other level falls back to black (0, 0, 0).
                switch (MessageLevel)
                {
                case MessageType.Information:
                    return new SolidColorBrush(Color.FromRgb(9, 77, 197));
                case MessageType.Warning:
                    return new SolidColorBrush(Color.FromRgb(240, 163, 10));
                case MessageType.Error:
                    return new SolidColorBrush(Color.FromRgb(216, 45, 45));
                default:
                    return new SolidColorBrush(Color.FromRgb(0, 0, 0));
                }
            }
        }

        /// <summary>
        /// Text label specific to the message level
        /// </summary>
        public string MessageLevelLabel
        {
            get 
            {
                // The label text comes from the QLC resource class, and unknown levels give an
                // empty string.
                switch (MessageLevel)
                {
                    case MessageType.Information:
                        return QLC.MessageLevelInfo;
                    case MessageType.Warning:
                        return QLC.MessageLevelWarn;
                    case MessageType.Error:
                        return QLC.MessageLevelError;
                    default:
                        return string.Empty;
                }
            }

        }
        #endregion
    }
}

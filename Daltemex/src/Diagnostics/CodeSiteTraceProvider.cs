/*
 * Sends trace output from the TraceProvider pipeline to CodeSite. The base class filters each call
 * by level and then calls one of the On* overrides here, which forward to a CodeSiteLogger created
 * on first use. Creating that logger makes CodeSiteConnectionManager connect, so no connection is
 * opened until a message first passes the level filter. The category colors come from the
 * provider's XML element during Load; a later change reaches the logger at once if it exists, or
 * when it is created.
 */
using System;
using System.Drawing;
using System.Xml.Linq;
using Daltemex.Diagnostics;
using Raize.CodeSiteLogging;

namespace Daltemex.Diagnostics
{
    internal sealed class CodeSiteTraceProvider : TraceProvider
    {
        Color _BackgroundColor = Color.White;
        Color _ForegroundColor = Color.Black;
        CodeSiteLogger _Logger;

        public Color BackgroundColor
        {
            get { return _BackgroundColor; }
            set
            {
                _BackgroundColor = value;
                // Before the logger exists only the field is set; Initialize copies the stored
                // colors when it builds the logger.
                if (_Logger != null)
                {
                    _Logger.CategoryBackColor = value;
                }
            }
        }

        public Color ForegroundColor
        {
            get { return _ForegroundColor; }
            set
            {
                _ForegroundColor = value;
                if (_Logger != null)
                {
                    _Logger.CategoryForeColor = value;
                }
            }
        }

        private CodeSiteLogger Logger
        {
            get
            {
                Initialize();
                return _Logger;
            }
        }

        /// <summary>
        /// The connection is opened before the logger is built. Category is copied only at this
        /// point, so a Category assigned later does not reach an existing logger.
        /// </summary>
        private void Initialize()
        {
            if (_Logger == null)
            {
                CodeSiteConnectionManager.Connect();
                _Logger = new CodeSiteLogger
                    {
                        Category = this.Category,
                        CategoryBackColor = BackgroundColor,
                        CategoryForeColor = ForegroundColor,
                        Enabled = true
                    };
            }
        }

        #region Implementor Management

        /// <summary>
        /// Maps levels from most severe (Critical gives Level1) to least (Verbose gives Level5);
        /// any other value is sent as a Note.
        /// </summary>
        private static int GetCodeSiteMessageType(TraceLevel level)
        {
            switch (level)
            {
                case TraceLevel.Critical:
                    return CodeSiteMsgType.Level1;
                case TraceLevel.Error:
                    return CodeSiteMsgType.Level2;
                case TraceLevel.Warning:
                    return CodeSiteMsgType.Level3;
                case TraceLevel.Information:
                    return CodeSiteMsgType.Level4;
                case TraceLevel.Verbose:
                    return CodeSiteMsgType.Level5;
                default:
                    return CodeSiteMsgType.Note;
            }
        }

        /// <summary>
        /// Only this override uses level, to choose the message type; the other overrides receive
        /// calls already filtered by the base class and ignore it.
        /// </summary>
        protected override void OnTrace(TraceLevel level, string message)
        {
            Logger.Send(GetCodeSiteMessageType(level), message);
        }

        /// <summary>
        /// A null obj selects the logger overload that takes only the method name.
        /// </summary>
        protected override void OnEnterMethod(TraceLevel level, object obj, string methodName)
        {
            if (obj == null)
            {
                Logger.EnterMethod(methodName);
            }
            else
            {
                Logger.EnterMethod(obj, methodName);
            }
        }

        protected override void OnExitMethod(TraceLevel level, object obj, string methodName)
        {
            if (obj == null)
            {
                Logger.ExitMethod(methodName);
            }
            else
            {
                Logger.ExitMethod(obj, methodName);
            }
        }

        /// <summary>
        /// A null message sends the exception alone instead of passing null as its text.
        /// </summary>
        protected override void OnTraceException(TraceLevel level, string message, System.Exception e)
        {
            if (message == null)
            {
                Logger.SendException(e);
            }
            else
            {
                Logger.SendException(message, e);
            }
        }

        protected override void OnTraceStackTrace(TraceLevel level, string message)
        {
            Logger.SendStackTrace(message);
        }

        protected override void OnTraceXmlData(TraceLevel level, string message, string xmlData)
        {
            Logger.SendXmlData(message, xmlData);
        }

        /// <summary>
        /// TraceProvider.Load has already set Level before this runs. Each color keeps its current
        /// value when its attribute is missing or cannot be parsed.
        /// </summary>
        protected override void OnLoad(XElement element)
        {
            base.OnLoad(element);
            BackgroundColor = GetColor(element, "BackgroundColor", BackgroundColor);
            ForegroundColor = GetColor(element, "ForegroundColor", ForegroundColor);
        }

        private static Color GetColor(XElement element, string propertyName, Color defaultColor)
        {
            var colorAttribute = element.Attribute(propertyName);
            Color color;
            if ((colorAttribute == null) || !TryParseColor(colorAttribute.Value, out color))
            {
                color = defaultColor;
            }
            return color;
        }

        /// <summary>
        /// Parses with the WPF ColorConverter, which accepts color names and hex forms; for example
        /// "#80FF0000" gives A=128, R=255, G=0, B=0. Other parse failures return false, but
        /// exceptions that ExceptionUtils treats as security or critical are rethrown.
        /// </summary>
        private static bool TryParseColor(string value, out Color color)
        {
            try
            {
                color = Convert((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(value));
                return true;
            }
            catch (Exception e)
            {
                if (ExceptionUtils.IsSecurityOrCriticalException(e))
                {
                    throw;
                }
            }
            // Black only fills the out parameter; GetColor substitutes the default whenever false
            // is returned.
            color = Color.Black;
            return false;
        }

        private static Color Convert(System.Windows.Media.Color color)
        {
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        #endregion
    }
}

/*
 * Base class for trace outputs. Each public method checks Enabled and the configured Level and, if
 * the message passes, hands it to the matching abstract On* method of the subclass. Load reads the
 * Level attribute from the provider's XML element and then calls OnLoad, so a subclass can read
 * its own attributes with Level already set.
 */
using System;
using System.Xml.Linq;

namespace Daltemex.Diagnostics
{
    internal abstract class TraceProvider
    {
        #region Base Class Members

        public string Category { get; internal set; }

        public bool Enabled { get; set; }

        public TraceLevelSettings Level { get; set; }

        /// <summary>
        /// A provider starts enabled; Level keeps its default value until Load runs.
        /// </summary>
        public TraceProvider()
        {
            Enabled = true;
        }

        /// <summary>
        /// A message passes when its level's numeric value is no greater than the configured
        /// setting's, so this relies on TraceLevel and TraceLevelSettings being numbered in the
        /// same order.
        /// </summary>
        private bool ShouldTrace(TraceLevel level)
        {
            return (Enabled && ((int)Level >= (int)level));
        }

        public void Trace(TraceLevel level, string message)
        {
            if (ShouldTrace(level))
            {
                OnTrace(level, message);
            }
        }

        public void EnterMethod(TraceLevel level, object obj, string methodName)
        {
            if (ShouldTrace(level))
            {
                OnEnterMethod(level, obj, methodName);
            }
        }

        public void ExitMethod(TraceLevel level, object obj, string methodName)
        {
            if (ShouldTrace(level))
            {
                OnExitMethod(level, obj, methodName);
            }
        }

        public void TraceException(TraceLevel level, string message, Exception e)
        {
            if (ShouldTrace(level))
            {
                OnTraceException(level, message, e);
            }
        }

        public void TraceStackTrace(TraceLevel level, string message)
        {
            if (ShouldTrace(level))
            {
                OnTraceStackTrace(level, message);
            }
        }

        public void TraceXmlData(TraceLevel level, string message, string xmlData)
        {
            if (ShouldTrace(level))
            {
                OnTraceXmlData(level, message, xmlData);
            }
        }

        internal void Load(XElement element)
        {
            Level = GetLevel(element);
            OnLoad(element);
        }

        /// <summary>
        /// Enum.TryParse is case-sensitive here and also accepts numeric strings, even ones that
        /// match no named member; a missing attribute or text that cannot be parsed falls back to
        /// Off.
        /// </summary>
        private static TraceLevelSettings GetLevel(XElement element)
        {
            var levelAttribute = element.Attribute("Level");
            TraceLevelSettings level;
            if ((levelAttribute == null) || !Enum.TryParse<TraceLevelSettings>(levelAttribute.Value, out level))
            {
                level = TraceLevelSettings.Off;
            }
            return level;
        }

        /// <summary>
        /// Empty by default, so a subclass that has no extra settings does not need to override it.
        /// </summary>
        protected virtual void OnLoad(XElement element)
        {
        }

        #endregion

        #region Implementor Management

        protected abstract void OnTrace(TraceLevel level, string message);
        protected abstract void OnEnterMethod(TraceLevel level, object obj, string methodName);
        protected abstract void OnExitMethod(TraceLevel level, object obj, string methodName);
        protected abstract void OnTraceException(TraceLevel level, string message, Exception e);
        protected abstract void OnTraceStackTrace(TraceLevel level, string message);
        protected abstract void OnTraceXmlData(TraceLevel level, string message, string xmlData);

        #endregion
    }
}

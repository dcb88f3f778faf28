/*
 * Holds a window's saved size, its splitter position and any extra string key/value pairs, which
 * the serializer fills and reads.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using System;
using System.Windows.Controls;
namespace Daltemex.Presentation.Controls
{
    internal sealed class WindowStateDescriptor
    {
        public Size WindowSize {get; set;}
        public double SplitterPosition {get; set;}

        private Dictionary<string, string> _otherStateProperties = new Dictionary<string, string>(StringComparer.InvariantCulture);
        public WindowStateDescriptor()
        {
            // -1 marks a splitter position that was never set.
            SplitterPosition = -1;
        }

        /// <summary>
        /// Rejects a null or empty key or value, and overwrites any existing entry with the same
        /// key.
        /// </summary>
        public void UpdateOtherStateProperty(string key, string value)
        {
            if (string.IsNullOrEmpty(key))
            {throw new System.ArgumentException("invalid key", "key");}
            if (string.IsNullOrEmpty(value))
            {throw new System.ArgumentException("invalid value", "value");}

            _otherStateProperties[key]       = value;
        }

        public IReadOnlyDictionary<string,string> GetOtherKeyValues()
        {
            // Returns a read-only view over the live dictionary, so later updates show through it.
            return new ReadOnlyDictionary<string, string>(_otherStateProperties);
        }
    }
}

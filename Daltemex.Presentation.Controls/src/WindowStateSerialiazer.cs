/*
 * Converts a WindowStateDescriptor to and from a small XML string: a wp element with a size
 * attribute, plus one detail element with k and v attributes for each extra pair. Both writing and
 * reading use invariant culture for the size, so a stored string reads back the same on any
 * machine.
 */
using System;
using System.Windows;
using System.Xml.Linq;
using System.Diagnostics;
using System.Windows.Markup;
using System.Globalization;

namespace Daltemex.Presentation.Controls
{
    internal class WindowStateSerialiazer
    {
        private const string WindowPositionElementName = "wp";
        private const string WindowSizeAttributeName = "size";

        private const string DetailElementName = "detail";
        private const string KeyAttributeName = "k";
        private const string ValueAttributeName = "v";

        public WindowStateDescriptor WindowState(string serialiazedWindowPosition)
        {
            WindowStateDescriptor windowState = null;

            try
            {
                if (string.IsNullOrEmpty(serialiazedWindowPosition))
                { return null; }

                // A missing size attribute or an unparsable size throws here; the exception is
                // caught below and the method returns null.
                var ele = XElement.Parse(serialiazedWindowPosition);
                var sizeString = ele.Attribute(WindowSizeAttributeName).Value;

                windowState = new WindowStateDescriptor
                {
                    WindowSize = Size.Parse(sizeString),
                };

                XAttribute k;
                XAttribute v;
                // adding any extra pairs
                foreach (var element in ele.Elements(DetailElementName))
                {
                    k = element.Attribute(KeyAttributeName);
                    v = element.Attribute(ValueAttributeName);
                    // Detail elements missing either attribute are skipped. An empty key or value
                    // makes UpdateOtherStateProperty throw, which ends the loop and returns the
                    // state read so far.
                    if (k == null || v == null) continue;
                    windowState.UpdateOtherStateProperty(k.Value, v.Value);
                }
            }
            catch (Exception ex)
            {
                // Out-of-memory is rethrown; every other failure is traced and swallowed.
                if (ex is OutOfMemoryException) throw;

                Trace.TraceError("Error {0}", ex);
            }

            return windowState;
        }

        public string GetWindowStateRaw(WindowStateDescriptor windowStateDescriptor)
        {
            if (windowStateDescriptor == null)
            { return string.Empty; }

            var ele = new XElement(WindowPositionElementName);

            var size = windowStateDescriptor.WindowSize;
            string width = size.Width.ToString(CultureInfo.InvariantCulture);
            string height = size.Height.ToString(CultureInfo.InvariantCulture);
            // For example, 1024.5 by 768 gives "1024.5,768", the form Size.Parse reads back.
            var sizeString = string.Format("{0},{1}", width, height);
            ele.SetAttributeValue(WindowSizeAttributeName, sizeString);

            // insert extra pairs
            foreach (var item in windowStateDescriptor.GetOtherKeyValues())
            {
                var detailEle = new XElement(DetailElementName);
                detailEle.SetAttributeValue(KeyAttributeName, item.Key);
                detailEle.SetAttributeValue(ValueAttributeName, item.Value);
                ele.Add(detailEle);
            }

            return ele.ToString();
        }
    }
}

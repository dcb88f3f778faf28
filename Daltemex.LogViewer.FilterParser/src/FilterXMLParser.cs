/*
 * Loads a set of filters from an XML document and tests log entries against all of them. The
 * document's top-level Filters element carries a Limit attribute and one child element per Filter.
 * TryLoad replaces the current list, and FitsFilter requires every loaded filter to match.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Daltemex.Common;

namespace Daltemex.LogViewer.FilterParser
{
    public class FilterXMLParser
    {
        /// <summary>
        /// Limit attribute of the last Filters element loaded; it keeps its earlier value if a new
        /// document has no Filters element.
        /// </summary>
        double _Limit;

        List<Filter> _FilterList;

        public FilterXMLParser()
        {
            _Limit = 0;
            _FilterList = new List<Filter>();
        }

        public double GetLimit()
        {
            return _Limit;
        }

        /// <summary>
        /// Returns a specialized validity for each log object type
        /// </summary>
        /// <param name="log"></param>
        /// <returns></returns>
        public bool FitsFilter(LogListStructure log)
        {
            // An empty filter list accepts every entry; the first filter that fails ends the
            // check.
            foreach (Filter filter in _FilterList)
            {
                if (!filter.FitsFilter(log))
                {
                    return false;
                }
                else
                {
                    continue;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the live list, so a caller's changes affect later FitsFilter calls, and a later
        /// load clears it.
        /// </summary>
        public List<Filter> GetFilters()
        {
            return _FilterList;
        }

        public void Load(string XML)
        {
            // The success flag from TryLoad is discarded.
            TryLoad(XML);
        }

        public bool TryLoad(string XML)
        {
            // The list is cleared before parsing; filters added before an exception stay in it
            // while TryLoad returns false.
            _FilterList.Clear();
            
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;
            try
            {
                xmlDocument.LoadXml(XML);

                foreach (XmlNode node in xmlDocument.ChildNodes)
                {
                    if (node.Name == "Filters")
                    {
                        // A missing or non-numeric Limit throws here and the load fails; parsing
                        // uses the current culture.
                        _Limit = double.Parse(node.Attributes["Limit"].Value);
                        if (node.ChildNodes.Count > 0)
                        {
                            foreach (XmlNode fNode in node.ChildNodes)
                            {
                                _FilterList.Add(new Filter(fNode));
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}

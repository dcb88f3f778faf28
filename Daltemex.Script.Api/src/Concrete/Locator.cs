/*
 * Builds and compares locator strings case-insensitively: a sheet locator is the location, one '|'
 * separator and the sheet name, and a child is any locator starting with its parent.
 */
using System;

namespace Daltemex.Script.Api.Concrete
{
    internal class Locator
    {
        internal string Combine(string location, string sheetName)
        {
            string locator = location;

            if (!locator.EndsWith("|"))
                locator += "|";

            locator += sheetName;

            return locator;
        }
        internal int Compare(string a,string b)
        {
            return String.Compare(a.ToLower(), b.ToLower());
        }
        internal bool IsChildOf(string parent,string child) 
        {
            return child.ToLower().StartsWith(parent.ToLower());
        }

    }
}

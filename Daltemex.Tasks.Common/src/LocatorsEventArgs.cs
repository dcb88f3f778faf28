/*
 * Holds a list of locator strings and exposes it through the read-only Locators property.
 */
using System.Collections.Generic;

namespace Daltemex.Tasks.Common
{
    public class LocatorsEventArgs
    {
        #region ***** Public Properties *****

        public List<string> Locators
        {
            get{ return _locators;}
        }

        #endregion

        #region ***** Private Data Members *****

        private readonly List<string> _locators = new List<string>();

        #endregion

        #region ***** Constructors & Destructor *****

        public LocatorsEventArgs(List<string> locatorList)
        {
            // The caller's list itself replaces the initial empty list, so Locators returns that
            // same instance, or null if null was passed.
            _locators = locatorList;
        }

        #endregion
    }
}

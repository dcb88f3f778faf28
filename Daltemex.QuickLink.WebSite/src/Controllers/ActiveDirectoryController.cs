/*
 * Provides the Active Directory search widget. SearchBox renders an empty criteria form.
 * SearchActiveDirectory takes the posted criteria, asks the user manager for matching users or
 * groups and renders them sorted by display name in a partial view. Invalid or missing criteria
 * yield an empty list rather than an error, while unexpected exceptions are logged with their
 * stack trace and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web.Mvc;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.Resources;


namespace Daltemex.QuickLink.WebSite.Controllers
{
    public class ActiveDirectoryController : BaseController
    {
        private ILogService _logService;
        private IUserManager _userManager;

        public ActiveDirectoryController(ILogService logService, IUserManager userManager)
            : base(null, userManager)
        {
            _logService = logService;
            _userManager = userManager;
        }

        /// <summary>
        /// Search the Active Directory for Users or Groups
        /// </summary>
        /// <param name="searchCriteria">The params by which to search</param>
        /// <returns>The list of items that match the search criteria</returns>
        [HttpPost]
        public ActionResult SearchActiveDirectory(SearchCriteria searchCriteria)
        {
            try
            {
                var list = new List<IUser>();
                //only return AD users if the fields are valid
                if (ModelState.IsValid && searchCriteria != null)
                {
                    // A trailing asterisk turns the name into a prefix search, so "Smi" becomes
                    // "Smi*", and a null name becomes just "*". The change is made on the criteria
                    // object itself, which is then handed to the manager.
                    searchCriteria.Name = searchCriteria.Name + '*';
                    // Any other search type leaves the list empty.
                    switch (searchCriteria.SearchType)
                    {
                        case SearchType.Users:
                            list = _userManager.SearchActiveDirectoryUsersByName(searchCriteria).OrderBy(o => o.DisplayName).ToList();
                            break;
                        case SearchType.Groups:
                            list = _userManager.SearchActiveDirectoryGroupsByName(searchCriteria).OrderBy(o => o.DisplayName).ToList();
                            break;
                    }
                }
                
                return PartialView("SearchActiveDirectory", list == null ? new List<IUser>() : list);
            }
            catch (Exception ex)
            {
                // The message is formatted with the invariant culture. The bare throw then
                // rethrows the original exception and keeps its stack trace.
                _logService.LogError(string.Format(CultureInfo.InvariantCulture, ErrorLogResources.LogMessagesAndStackTrace, ex.Message, ex.StackTrace));
                throw;
            }
        }

        /// <summary>
        /// Returns the SearchBox Partial View
        /// </summary>
        /// <returns>The SearchBox View</returns>
        public PartialViewResult SearchBox()
        {
            var searchCriteria = new SearchCriteria();
            return PartialView(searchCriteria);
        }
    }
}

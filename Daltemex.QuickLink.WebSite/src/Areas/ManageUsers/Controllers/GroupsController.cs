using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.Resources;
using Daltemex.QuickLink.WebSite.Areas.ManageUsers.Models;
using Daltemex.QuickLink.WebSite.App_Start;
using Daltemex.QuickLink.WebSite.Controllers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Web.Mvc;

namespace Daltemex.QuickLink.WebSite.Areas.ManageUsers.Controllers
{
    [CustomAuthorise(Roles = "Administrator")]
    public class GroupsController : BaseController
    {
        #region Fields
        private ILogService _logService;
        private IGroupManager _groupManager;
        private IPageVisitManager _pageVisitManager;
        private IUserManager _userManager;
        #endregion Fields

        #region Constructors

        public GroupsController(ILogService logService, IGroupManager groupManager, IPageVisitManager pageVisit, IBrandingManager brandManager, IUserManager userManager)
            : base(brandManager, userManager)
        {
            _logService = logService;
            _groupManager = groupManager;
            _pageVisitManager = pageVisit;
            _userManager = userManager;
        }

        #endregion Constructors

        #region Methods

        //
        // GET: /Groups/Instructions
        [HttpGet]
        public ActionResult Instructions()
        {
            // this is to enable setting a dynamic title
            ViewBag.Title = ManageGroupsController.InstructionsPageTitle;
            return View();
        }

        //
        // GET: /Groups/
        [HttpGet]
        public ActionResult Index(int? Id)
        {
            //create page visit entry
            _pageVisitManager.CreatePageVisit(GetPageVisitEntry());

            ViewBag.Title = ManageQuickLink.PageTitle;
            return View();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [GracefulAntiForgeryFail]
        public ActionResult Search(string name, long startIndex = 0, int pageSize = 25)
        {
            long totalRecordCount = 0;

            var results = _groupManager.SearchGroupByName(GetCurrentRequestContext(), name, startIndex, pageSize, out totalRecordCount);

            var groupCollection = new GroupCollection
            {
                Records = results,
                Offset = startIndex,
                PageSize = pageSize,
                Result = "OK",
                TotalRecordCount = totalRecordCount
            };

            return PartialView(groupCollection);
        }

        //
        // GET: /Groups/AddGroup
        [HttpGet]
        public ActionResult AddGroup()
        {
            try
            {
                var groupTypeResults = _groupManager.GetPermissionLevelList().OrderBy(x => x.Value);
                // Preselects the permission level whose key is 3 in the dropdown for a new group.
                ViewBag.GroupTypeList = new SelectList(groupTypeResults, "Key", "Value", 3);

                return PartialView();
            }
            catch (Exception ex)
            {
                // Log Exception
                _logService.LogError(string.Format(CultureInfo.InvariantCulture, ErrorLogResources.LogMessagesAndStackTrace, ex.Message, ex.StackTrace));
                throw;
            }
        }

        //
        // Post: /Groups/AddGroup
        [ValidateAntiForgeryToken]
        [GracefulAntiForgeryFail]
        [HttpPost]
        public JsonResult AddGroup(Group group)
        {
            // Note - no need to log an error here as we are already doing that in the "BL" level
            var permissionLevelResults = _groupManager.GetPermissionLevelList();
            // Filled before validation so the ViewBag list is available whichever result is
            // returned.
            ViewBag.GroupTypeList = new SelectList(permissionLevelResults, "Key", "Value"); //reloading...
            try
            {
                // ensure that name  not passed as blank i.e. normally this would not happen as we have employed a client side validation to make sure that this is not blank.
                // However if javascript is diabled, then we will need this check, hence it is included
                if (string.IsNullOrEmpty(group.Name))
                {
                    // The text/html content type is passed with every JSON reply from this action.
                    return Json(new { Status = "ERROR", Message = ManageGroupsController.AddGroupNameMissing }, "text/html");
                }

                // ensure that Group Type is not passed a 0 i.e. normally this would not be possible as default is a positive integer, However if javascript is diabled, then we will need this check, hence it is included 
                if (group.PermissionLevelId <= 0)
                {
                    return Json(new { Status = "ERROR", Message = ManageGroupsController.AddGroupPermissionLevelMissing }, "text/html");
                }
                CustomError customError = new CustomError();
                if (_groupManager.AddGroup(GetCurrentRequestContext(), group, out customError))
                {
                    return Json(new { Status = "OK" }, "text/html");
                }
                return Json(new { Status = "ERROR", Message = customError.ErrorMessage }, "text/html");
            }
            catch (Exception ex)
            {
                // The exception message is returned to the client and is not logged here.
                return Json(new { Status = "ERROR", Message = ex.Message }, "text/html");
            }
        }

        //
        // Get: /Groups/Edit/5
        [HttpGet]
        public ActionResult Edit(long id)
        {
            // Resets the status code so an error code set earlier in the response does not carry
            // over into this partial view.
            Response.StatusCode = 200; //In case the last action had a error and it was trying to update the set error code, we set it back to default 200 status code

            var group = _groupManager.GetGroupById(id, false);
            // Note: we cannot send Group object directly with a View.Model, as we do not want the entire ViewModel base to serialize out, as this is a security risk
            var mngGroup = new Group { Id = group.Id, Name = group.Name, PermissionLevelId = group.PermissionLevelId };
            // First throws if the group's permission level is not in the list; the Key is a
            // string, so the id is compared as text.
            ViewBag.GroupType = _groupManager.GetPermissionLevelList().First(g => g.Key == group.PermissionLevelId.ToString()).Value;
            var groupTypeResults = _groupManager.GetPermissionLevelList().OrderBy(x => x.Value);
            ViewBag.GroupTypeList = new SelectList(groupTypeResults, "Key", "Value", group.PermissionLevelId);
            return PartialView(mngGroup);
        }

        //
        // Post: /Groups/Edit/5
        [HttpPost]
        [GracefulAntiForgeryFail]
        [ValidateAntiForgeryToken]
        public JsonResult Edit(Group group)
        {
            // note - no need to log an error here as we are already doing that in the "BL" level
            var permissionLevelResults = _groupManager.GetPermissionLevelList();
            ViewBag.GroupTypeList = new SelectList(permissionLevelResults, "Key", "Value"); //reloading...
            try
            {
                // ensure that name  not passed as blank i.e. normally this would not happen as we have employed a client side validation to make sure that this is not blank.
                // However if javascript is diabled, then we will need this check, hence it is included
                if (string.IsNullOrEmpty(group.Name))
                {
                    return Json(new { Status = "ERROR", Message = ManageGroupsController.AddGroupNameMissing }, "text/html");
                }

                // ensure that Group Type is not passed a 0 i.e. normally this would not be possible as default is a positive integer, However if javascript is diabled, then we will need this check, hence it is included 
                if (group.PermissionLevelId <= 0)
                {
                    return Json(new { Status = "ERROR", Message = ManageGroupsController.AddGroupPermissionLevelMissing }, "text/html");
                }
                CustomError customError = new CustomError();
                if (_groupManager.UpdateGroup(GetCurrentRequestContext(), group, out customError))
                {
                    return Json(new { Status = "OK" }, "text/html");
                }
                return Json(new { Status = "ERROR", Message = customError.ErrorMessage }, "text/html");
            }
            catch (Exception ex)
            {
                return Json(new { Status = "ERROR", Message = ex.Message }, "text/html");
            }
        }

        //
        // Get: /Groups/Members
        [HttpGet]
        public ActionResult Members(long? id)
        {
            try
            {
                if (id != null)
                {
                    var result = _groupManager.GetGroupById(id.Value, true);
                    // Shows the group name as the title of the current site map node, for example
                    // in breadcrumbs.
                    var curNode = MvcSiteMapProvider.SiteMaps.Current.CurrentNode;
                    if (curNode != null)
                    {
                        curNode.Title = result.Name;
                    }

                    //create page visit entry
                    _pageVisitManager.CreatePageVisit(GetPageVisitEntry());

                    return View(result);
                }
                else
                {
                    // Without an id there is no group to show, so the user is sent back to the
                    // group list.
                    return RedirectToAction("Index", "Groups");
                }
            }
            catch (Exception ex)
            {
                // Log Exception
                _logService.LogError(string.Format(CultureInfo.InvariantCulture, ErrorLogResources.LogMessagesAndStackTrace, ex.Message, ex.StackTrace));
                throw;
            }
        }

        //
        // Post: /Groups/Members
        // Data object expected here is not the same as the "Group" object we have in the DAL and above
        [HttpPost]
        [GracefulAntiForgeryFail]
        [ValidateAntiForgeryToken]
        public JsonResult DeleteMember(int? group, string[] sids)
        {
            try
            {
                var customError = new CustomError();
                if (group == null)
                {
                    customError.ErrorCode = "E10000";
                    customError.ErrorMessage = ErrorLogResources.E10000;
                    return Json(customError);
                }

                if (sids == null)
                {
                    // A null sids array is treated as an empty selection, so the count check above
                    // and the loop below both see zero entries and nothing is removed.
                    sids = new List<string>().ToArray();
                }

                var mngGroup = _groupManager.GetGroupById(group.Value, true);
                // An Id of 0 is treated as meaning the group was not found.
                if (mngGroup.Id == 0)
                {
                    customError.ErrorCode = "E10001";
                    customError.ErrorMessage = ErrorLogResources.E10001;
                    return Json(customError);
                }

                // Blocks removing every member from a group whose permission level is Administrator, so the
                // administrators group is never emptied. The check compares counts only: with 3
                // members and 3 sids posted, it refuses, but 3 sids that are not all current
                // members would also be refused.
                if (mngGroup.PermissionLevelId == (int)PermissionLevel.Administrator && mngGroup.UserCollection.Count() == sids.Length)
                {
                    customError.ErrorCode = "E10006";
                    customError.ErrorMessage = ErrorLogResources.E10006;
                    return Json(customError);
                }

                var memberList = new List<IUser>();
                for (var i = 0; i < sids.Length; i++)
                {
                    memberList.Add(new User { UniqueIdentifier = sids[i] });
                }

                // Only sids that match an existing member are removed; unknown sids are silently
                // ignored. The query is lazy, so it is evaluated while the loop runs.
                var oldMembers = mngGroup.UserCollection.Where(w => memberList.Select(o => o.UniqueIdentifier).Contains(w.UniqueIdentifier));
                foreach (var user in oldMembers)
                {

                    // Stops at the first failed disassociation, so members removed before the
                    // failure stay removed and the response reports an error.
                    if (!_groupManager.DisassociateUserFromGroup(user.Id, mngGroup.Id, ViewData["CurrentUsername"].ToString()))
                    {
                        customError.ErrorCode = "E10003";
                        customError.ErrorMessage = ErrorLogResources.E10003;
                        return Json(customError);
                    }
                }

                return Json(new CustomMessage { Message = ManageGroups.GroupMembersUpdateSuccess, Status = "OK" });
            }
            catch (Exception ex)
            {
                _logService.LogError(ex, MethodInfo.GetCurrentMethod(), group);
                // The client receives only a generic message; the details are written to the log.
                return Json(new CustomError { ErrorCode = "0", ErrorMessage = "Internal Error" });
            }
        }

        //
        // Post: /Groups/Members
        // Data object expected here is not the same as the "Group" object we have in the DAL and above
        [ValidateAntiForgeryToken]
        [GracefulAntiForgeryFail]
        [HttpPost]
        public JsonResult AddMembers(long groupId, string[] sids, bool[] isGroups, string ticket)
        {
            //Sanity Checks
            if (groupId <= 0)
            {
                // These guards sit outside the try block, so bad arguments raise an exception to
                // the caller instead of producing a JSON error reply.
                throw new ArgumentException("group");
            }

            if (sids == null)
            {
                throw new ArgumentNullException("sids");
            }

            if (isGroups == null)
            {
                throw new ArgumentNullException("isGroups");
            }

            try
            {
                var sidsFromClient = (from sid in sids
                                      select new User
                                      {
                                          UniqueIdentifier = sid
                                      }).ToArray();

                // Refuses the whole request when the check reports the current user, or a group
                // they belong to, among the posted sids. The ticket is echoed back so the client
                // can match the reply to its request.
                var membersToBeDeleted = _groupManager.CheckIfMemberToBeDeleted(sidsFromClient, groupId);

                if (membersToBeDeleted)
                //Either the user adding members is adding the current user or one of the groups the current user belongs to!
                {
                    return Json(new { Status = "Self", Message = ManageGroups.SelfAdditionDisplayMessage, Ticket = ticket });
                }

                //OK, No sign of self adding - now go ahead and add each member...
                var status = true;

                //Check if the member(s) are already added
                var mngGroup = _groupManager.GetGroupById(groupId, true);

                // sids and isGroups are paired by index. A shorter isGroups throws
                // IndexOutOfRangeException, which the catch below turns into an E10002 reply.
                for (var i = 0; i < sids.Count(); i++)
                {
                    var user = new User()
                    {
                        UniqueIdentifier = sids[i],
                        IsGroup = isGroups[i]
                    };

                    // Skips existing members so posting the same sid twice never creates a
                    // duplicate association.
                    var isAlreadyMember = mngGroup.UserCollection.Where(u => u.UniqueIdentifier == user.UniqueIdentifier).Count() > 0;

                    if (!isAlreadyMember)
                    {
                        if (!_groupManager.AssociateUserToGroup(user, mngGroup, ViewData["CurrentUsername"].ToString()))
                        {
                            // A failure does not stop the loop; the remaining members are still
                            // tried, and one overall status is reported.
                            status = false;
                        }
                    }

                }

                // On success and on partial failure alike, Status carries the message text and
                // ErrorCode is always "OK", so the client has to inspect Status.
                return Json(new { Status = status == true ? ManageGroups.GroupMembersUpdateSuccess : ErrorLogResources.E10002, ErrorCode = "OK", Ticket = ticket });
            }
            catch (Exception ex)
            {
                _logService.LogError(ex, MethodInfo.GetCurrentMethod(), groupId, sids, isGroups);

                return Json(new { Status = "E10002", Message = ex.Message, Ticket = ticket });
            }
        }

        // Used to cater for "in one go" usage
        [ValidateAntiForgeryToken]
        [GracefulAntiForgeryFail]
        [HttpPost]
        public JsonResult Members(int? group, string[] sids, bool[] isUserMap)
        {
            var customError = new CustomError();
            if (group == null)
            {
                customError.ErrorCode = "E10000";
                customError.ErrorMessage = ErrorLogResources.E10000;
                return Json(customError);
            }

            if (sids == null)
            {
                // A null sids array means the group should end up with no members, so every
                // current member is removed, except that the permission level 1 group is never
                // emptied.
                sids = new List<string>().ToArray();
                // Reset together with sids so the length check passes for the empty case.
                isUserMap = new List<bool>().ToArray();
            }

            // The two arrays are paired by index, so they must have the same length; otherwise
            // isUserMap[i] below would throw.
            if (sids.Length != isUserMap.Length)
            {
                customError.ErrorCode = "E10005";
                customError.ErrorMessage = ErrorLogResources.E10005;
                return Json(customError);
            }

            var mngGroup = _groupManager.GetGroupById(group.Value, true);
            if (mngGroup.Id == 0)
            {
                customError.ErrorCode = "E10001";
                customError.ErrorMessage = ErrorLogResources.E10001;
                return Json(customError);
            }

            var memberList = new List<IUser>();
            for (var i = 0; i < sids.Length; i++)
            {
                memberList.Add(new User { UniqueIdentifier = sids[i], IsGroup = isUserMap[i] });
            }

            if (mngGroup.PermissionLevelId == (int)PermissionLevel.Administrator && mngGroup.UserCollection.Any() && mngGroup.UserCollection.All(w => !memberList.Select(o => o.UniqueIdentifier).Contains(w.UniqueIdentifier)))
            {
                customError.ErrorCode = "E10006";
                customError.ErrorMessage = ErrorLogResources.E10006;
                return Json(customError);
            }

            // Both sets are computed lazily from the current member list. removedMembers is
            // evaluated only after the additions loop has called AddUser, and the members just
            // added are in memberList, so they are never picked up for removal.
            var removedMembers = mngGroup.UserCollection.Where(w => !memberList.Select(o => o.UniqueIdentifier).Contains(w.UniqueIdentifier));
            // Members present in both lists are left alone, so posting the same list twice does
            // nothing.
            var addedMembers = memberList.Where(w => !mngGroup.UserCollection.Select(o => o.UniqueIdentifier).Contains(w.UniqueIdentifier));
            foreach (var user in addedMembers)
            {
                // Returns on the first failed association, leaving earlier additions in place and
                // skipping all removals.
                if (!_groupManager.AssociateUserToGroup(user, mngGroup, ViewData["CurrentUsername"].ToString()))
                {
                    customError.ErrorCode = "E10002";
                    customError.ErrorMessage = ErrorLogResources.E10002;
                    return Json(customError);
                }
                // Keeps the in-memory group in step so later lookups against UserCollection see
                // the new member.
                mngGroup.AddUser(user);
            }

            foreach (var user in removedMembers)
            {

                if (!_groupManager.DisassociateUserFromGroup(user.Id, mngGroup.Id, ViewData["CurrentUsername"].ToString()))
                {
                    customError.ErrorCode = "E10003";
                    customError.ErrorMessage = ErrorLogResources.E10003;
                    return Json(customError);
                }
            }
            return Json(new CustomMessage { Message = ManageGroups.GroupMembersUpdateSuccess, Status = "OK" });
        }

        // Post: /Groups/Members
        // This is the Grou-Member search/listener via AJAX
        // NOTE THIS RETURNS A PARTIAL VIEW
        [HttpPost]
        [GracefulAntiForgeryFail]
        [ValidateAntiForgeryToken]
        public ActionResult SearchMember(long? groupId, string name, long startIndex = 0, int pageSize = 25)
        {
            if (groupId == null)
            {
                // A missing group id sends the request back to the group list instead of returning
                // a partial view.
                return RedirectToAction("Index", "Groups");
            }

            long totalRecordCount = 0;

            var results = _groupManager.SearchGroupMemberByName(GetCurrentRequestContext(), Convert.ToInt64(groupId), name, startIndex, pageSize, out totalRecordCount);

            var memberCollection = new MemberCollection
            {
                Records = results,
                Offset = startIndex,
                PageSize = pageSize,
                Result = "OK",
                TotalRecordCount = totalRecordCount
            };

            return PartialView(memberCollection);
        }

        // POST: /Groups/Members
        // This is the AD search
        // NOTE: THIS RETURNS A PARTIAL VIEW
        [HttpPost]
        [GracefulAntiForgeryFail]
        [ValidateAntiForgeryToken]
        public ActionResult SearchActiveDirectory(SearchCriteria searchCriteria)
        {
            try
            {
                List<IUser> userResults = null;
                // When the model is invalid, the criteria are null or the search type is
                // unmatched, userResults stays null and an empty list is rendered.
                if (ModelState.IsValid && searchCriteria != null)
                {
                    switch (searchCriteria.SearchType)
                    {
                        case SearchType.User:
                            userResults = _userManager.SearchActiveDirectoryUsers(searchCriteria).OrderBy(o => o.DisplayName).ToList();
                            break;
                        case SearchType.Group:
                            userResults = _userManager.SearchActiveDirectoryGroupsByName(searchCriteria).OrderBy(o => o.DisplayName).ToList();
                            break;
                    }
                }
                var tableViewName = "SearchActiveDirectory";
                return PartialView(tableViewName, userResults ?? new List<IUser>());
            }
            catch (Exception ex)
            {
                _logService.LogError(string.Format(CultureInfo.InvariantCulture, ErrorLogResources.LogMessagesAndStackTrace, ex.Message, ex.StackTrace));
                throw;
            }
        }

        //
        // Post: /Groups/Delete
        [HttpPost]
        [GracefulAntiForgeryFail]
        [ValidateAntiForgeryToken]
        public JsonResult DeleteGroup(int? id)
        {
            try
            {
                if (id != null)
                {
                    CustomError customError = new CustomError();
                    var success = _groupManager.DeleteGroupById(GetCurrentRequestContext(), id.Value, ViewData["CurrentUsername"].ToString(), out customError);
                    if (success)
                    {
                        return Json(new CustomMessage { Message = ManageGroups.DeleteSuccessfull, Status = "OK" });
                    }
                    // Only a failed delete sets 500; a missing id returns E10000 with the default
                    // status.
                    Response.StatusCode = 500;
                    return Json(customError);
                }
                var message = new CustomError { ErrorCode = "E10000", ErrorMessage = ErrorLogResources.E10000 };
                return Json(message);
            }
            catch (Exception ex)
            {
                _logService.LogError(string.Format(CultureInfo.InvariantCulture, ErrorLogResources.LogMessagesAndStackTrace, ex.Message, ex.StackTrace));
                throw;
            }
        }

        #endregion Methods
    }
}

/*
 * Serves the Administrator pages that list, add, edit and delete zones in a layout, plus the image
 * library used when building a zone. The add and edit wizards receive a JSON-encoded ZoneModel.
 * PoplateZoneObject validates it and copies it into a fresh Zone and ZoneTypeDetail, which then go
 * to the zone manager. The edit GET runs the other way: it turns a stored zone, its data pipe cell
 * mappings and its group permissions back into a ZoneModel for the wizard. Text zones point at a
 * range of cells on a data pipe sheet, while content zones point at library and sync folders.
 * Replies carry a Result of "OK", "ERROR" or "EXISTS", and GetError also sets HTTP 500.
 */
using Microsoft.Win32;
using MvcSiteMapProvider;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.DataObjects.Interfaces;
using Daltemex.QuickLink.DataPipe;
using Daltemex.QuickLink.DataPipe.Model;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.Notification.Service;
using Daltemex.QuickLink.Permission.Interfaces;
using Daltemex.QuickLink.Resources;
using Daltemex.QuickLink.WebSite.App_Start;
using Daltemex.QuickLink.WebSite.Areas.DefineMessages.Models;
using Daltemex.QuickLink.WebSite.Controllers;
using Daltemex.QuickLink.WebSite.Helpers;
using Daltemex.QuickLink.WebSite.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web.Mvc;
using System.Web.Script.Serialization;

namespace Daltemex.QuickLink.WebSite.Areas.DefineMessages.Controllers
{
    /// <summary>
    /// The CustomAuthorise attribute with the Administrator role applies to every action below. The
    /// services are injected once through the constructor and are held in the fields that follow.
    /// </summary>
    [CustomAuthorise(Roles = "Administrator")]
    public class ZoneController : BaseController
    {
        /// <summary>
        /// _logService records exceptions caught in the Add and Edit posts, and the not-found
        /// message in TryGetLayout.
        /// </summary>
        private ILogService _logService;
        private ILayoutManager _layoutManager;
        private IZoneManager _zoneManager;
        private IGroupManager _groupManager;
        private readonly IEmailSenderService _emailSenderService;
        private IPageVisitManager _pageVisitManager;
        /// <summary>
        /// Provides the sorted sync and library folder lists for the wizard, and turns stored
        /// folders into relative paths when a content zone is edited.
        /// </summary>
        private IMediaFolderManager _mediaFolderManager;
        /// <summary>
        /// Source of sheet names, the cells of a sheet and sheet-name lookups by index, all used by
        /// text zones.
        /// </summary>
        private IDataPipeClient _dataPipeClient;
        private ILibraryManager _libraryManager;

        /// <summary>
        /// brandManager and userManager go to the BaseController constructor. brandManager is not
        /// kept in this class, while every other service is stored in a field.
        /// </summary>
        public ZoneController(ILogService logService, ILayoutManager layoutManager, IZoneManager zoneManager, IDataPipeClient dataPipeClient, IEmailSenderService emailSenderService, IGroupManager groupManager, IPageVisitManager pageVisit, IBrandingManager brandManager, IMediaFolderManager mediaFolderManager, ILibraryManager libraryManager, IUserManager userManager)
            : base(brandManager, userManager)
        {
            // A missing service stops construction at once with ArgumentNullException naming the
            // parameter, instead of failing later inside an action.
            if (logService == null) throw new ArgumentNullException("logService");
            if (layoutManager == null) throw new ArgumentNullException("layoutManager");
            if (zoneManager == null) throw new ArgumentNullException("zoneManager");
            if (dataPipeClient == null) throw new ArgumentNullException("dataPipeClient");
            if (emailSenderService == null) throw new ArgumentNullException("emailSenderService");
            if (groupManager == null) throw new ArgumentNullException("groupManager");
            if (pageVisit == null) throw new ArgumentNullException("pageVisit");
            if (brandManager == null) throw new ArgumentNullException("brandManager");
            if (mediaFolderManager == null) throw new ArgumentNullException("mediaFolderManager");
            if (libraryManager == null) throw new ArgumentNullException("libraryManager");

            _logService = logService;
            _zoneManager = zoneManager;
            _layoutManager = layoutManager;
            _emailSenderService = emailSenderService;
            _groupManager = groupManager;
            _pageVisitManager = pageVisit;
            _mediaFolderManager = mediaFolderManager;
            _dataPipeClient = dataPipeClient;
            _libraryManager = libraryManager;
        }
               
        /// <summary>
        /// These checks apply to this POST: the request must carry an anti-forgery token, and
        /// GracefulAntiForgeryFail deals with the case where the check fails.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [GracefulAntiForgeryFail]
        public ActionResult Search(long layoutId, string name, long startIndex = 0, int pageSize = 25)
        {
            long totalCount = 0;

            var zones = _zoneManager.SearchZoneByName(GetCurrentRequestContext(), layoutId, name, startIndex, pageSize, out totalCount);

            // Result is always "OK" here because this action has no failure branch of its own.
            // Exceptions from the manager are not caught.
            var model = new ZoneCollection
            {
                Records = zones,
                Offset = startIndex,
                PageSize = pageSize,
                Result = "OK",
                TotalRecordCount = totalCount
            };

            return PartialView(model);
        }

        /// <summary>
        /// Renders the zone list page for one layout. It also prepares everything the embedded add
        /// dialog needs: a blank model, the zone types and two JSON strings.
        /// </summary>
        [HttpGet]
        public ActionResult Index(long layoutId)
        {
            // Releases the cached site map so that changing the breadcrumb title below affects
            // this request.
            SiteMaps.ReleaseSiteMap();

            Layout layout;
            // The result is ignored. If the layout is not found, a blank Layout is used, so the
            // breadcrumb and the layout id come from its default values.
            TryGetLayout(layoutId, out layout);

            var node = SiteMaps.Current.CurrentNode;
            
            if(node != null)
            {
                node.Title = string.Format(ZoneResource.ZoneListBreadcrumbLabel, layout.Name);
            }
            
            // Every GET of this page writes a page visit entry before the view data is built.
            var pageVisit = GetPageVisitEntry();

            _pageVisitManager.CreatePageVisit(pageVisit);

            var model = new ZoneModel();

            // When TryGetLayout failed, layout.Id is the default value of a new Layout, not the
            // layoutId that was requested.
            model.LayoutId = layout.Id;

            ViewData["AddZoneModel"] = model;

            var zoneTypes = _zoneManager.GetZoneType();

            ViewData["LayoutId"] = layout.Id;
            // Each zone type entry becomes an option whose value is its Key and whose text is its
            // Value.
            ViewData["ZoneType"] = new SelectList(zoneTypes, "Key", "Value");
            ViewData["ZoneDataTypeJson"] = new JavaScriptSerializer().Serialize(_zoneManager.GetCellDataType());
            // The data pipe client is asked for the sheet names on every request to this page.
            ViewData["DataPipeSheetNamesJson"] = new JavaScriptSerializer().Serialize(_dataPipeClient.GetSheetNameCollection());

            return View();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [GracefulAntiForgeryFail]
        public JsonResult SearchGroup(string name, PermissionLevel permissionLevel)
        {
            var searchResult = _groupManager.SearchGroup(name, permissionLevel, false);

            return Json(new { d = searchResult.ToArray() }, JsonRequestBehavior.AllowGet);
        }

        [HttpGet]
        public ActionResult Add(long s)
        {
            var serializer = new JavaScriptSerializer();

            var model = new ZoneModel()
            {
                ImageName = ZoneResource.SampleImageFile,
                ZoneDataPipeModel = new List<ZoneDataPipeModel>(), LayoutId = s
            };


            var zoneTypes = _zoneManager.GetZoneType();

            ViewData["AddZoneModel"] = model;
            ViewData["ZoneType"] = new SelectList(zoneTypes, "Key", "Value");
            // The model is serialised before the folder collections are added, so they are absent
            // from the JSON and sent only through the view model.
            ViewData["ZoneModelJson"] = serializer.Serialize(model);
            model.SyncFolderCollection = _mediaFolderManager.GetMediaFolderCollectionByFolderType(FolderType.Sync).OrderBy(x => x.FolderLocation);
            model.LibraryFolderCollection = _mediaFolderManager.GetMediaFolderCollectionByFolderType(FolderType.Library).OrderBy(x => x.FolderLocation);
      
            return PartialView("_Wizard", model);
        }

        /// <summary>
        /// Flattens a range into start column, start row, end column, end row. PoplateZoneObject
        /// relies on this index order.
        /// </summary>
        private int[] ParseCellRange(string cellRange)
        {
            var range = new CellRange(cellRange);

            return new[]
            {
                range.Start.Column,
                range.Start.Row,
                range.End.Column,
                range.End.Row            
            };
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [GracefulAntiForgeryFail]
        public JsonResult Add(string serial)
        {
            try
            {
                var serializer = new JavaScriptSerializer();
                // A malformed string makes Deserialize throw, which the catch below turns into an
                // ERROR reply with the exception text. A null model is reported by
                // PoplateZoneObject as ErrorGeneric.
                var model = serializer.Deserialize<ZoneModel>(serial);
                var zoneTypeDetail = new ZoneTypeDetail();
                var zone = new Zone();
                string errorMessage = string.Empty;
                PoplateZoneObject(model, zone, zoneTypeDetail, out errorMessage);

                // Any validation message means the zone and its detail may be only partly filled,
                // so they are never passed to the manager in that case.
                if (!string.IsNullOrEmpty(errorMessage))
                    return GetError(errorMessage);

                // A new zone has no id yet, so the layout id is the only route value in this
                // context.
                var dictionary = new Dictionary<string, object> { { "layoutId", zone.LayoutId } };

                var result = _zoneManager.CreateZone(GetCurrentRequestContext(dictionary, "Index", "Zones", "EditMessages"), zone, zoneTypeDetail);

                // A false result from CreateZone gives the generic error message with HTTP 500
                // through GetError.
                if (!result)
                {
                    return GetError(ZoneModelResource.ErrorGeneric);
                }
            }
            catch(Exception ex)
            {
                // The error is logged against this method before the exception message is sent
                // back to the client.
                _logService.LogError(ex, MethodBase.GetCurrentMethod());
                // The "text/html" content type is used on these JSON replies, and on the success
                // reply below.
                return Json(new { Result = "ERROR", Message = ex.Message },"text/html");
            }

            return Json(new { Result = "OK", Message = ZoneResource.AddCompete },"text/html");
        }

        [HttpGet]
        public ActionResult Edit(long id)
        {
            var serializer = new JavaScriptSerializer();
            var zone = _zoneManager.GetZoneById(id);

            var model = new ZoneModel();

            model.Id = zone.Id;
            model.LayoutId = zone.LayoutId;
            model.ZoneTypeDetailId = zone.ZoneTypeDetail.Id;
            model.Name = zone.Name;
            model.Description = zone.Description;
            model.ZoneType = (int)zone.ZoneType;
            model.ImageName = zone.ImageName;
            model.RequiresApproval = zone.RequiresApproval;
            model.AllEditorsApprove = zone.AllEditorsApprove;
            model.ZoneDataPipeModel = new List<ZoneDataPipeModel>();
            model.Metadata = new List<string>();

            // Content zones keep their metadata and folders in ZoneTypeDetail. The folders are
            // shown as relative paths, converted by folder type: Library for the source folder and
            // Sync for the destination.
            if (zone.ZoneType == ZoneType.Content)
            {
                model.Metadata = zone.ZoneTypeDetail.Metadata;
                model.LibraryFolder = _mediaFolderManager.GetRelativePath(zone.ZoneTypeDetail.LibraryFolder, FolderType.Library);
                model.DestinationFolder = _mediaFolderManager.GetRelativePath(zone.ZoneTypeDetail.DestinationFolder, FolderType.Sync);
            }
            else
            {
                model.Sheet = zone.ZoneTypeDetail.Sheet;
                foreach (var item in zone.ZoneTypeDetail.DataPipeMappingCollection)
                {
                    //converting cell location back to a column/row
                    var isCellNameInColumnRowFormat = item.Name.Equals(item.CellLocation, StringComparison.Ordinal);

                    // Unnamed Text mappings are left out of the editable list. Only named cells or
                    // cells with a non-Text data type are returned to the wizard.
                    if (isCellNameInColumnRowFormat && item.CellDataType == CellDataType.Text)
                        continue;

					// The stored location is read as an RC location to get back the column and row
					// numbers the wizard edits.
					var location = new DataPipeCell(item.CellLocation, CellLocationType.RC);

                    model.ZoneDataPipeModel.Add(new ZoneDataPipeModel()
                    {
                        CellDataType = (int)item.CellDataType,
                        CellName = isCellNameInColumnRowFormat ? string.Empty : item.Name,
                        Column = location.Column,
                        Row = location.Row
                    });
                }

                // The stored start and end bounds and the sheet are put back together as a range.
                // That range is then printed in the user interface form, using the sheet name
                // looked up from its index.
                var range = new CellRange(zone.ZoneTypeDetail.StartingColumn, zone.ZoneTypeDetail.StartingRow, zone.ZoneTypeDetail.EndingColumn, zone.ZoneTypeDetail.EndingRow, model.Sheet);

                model.CellRange = range.GetUserInterfaceRange(false,_dataPipeClient.GetSheetNameBySheetIndex(range.Start.Sheet));
            }

            model.RequiresApproval = zone.RequiresApproval;
            model.AllEditorsApprove = zone.AllEditorsApprove;

            var editors = new List<PermissionListModel>();
            var contributors = new List<PermissionListModel>();
            // All groups are loaded once and searched for each permission, so no extra lookup is
            // made per group.
            var allGroups = _groupManager.GetAllGroups(true);

            foreach (var permission in zone.GroupPermissions)
            {

                // First throws if a permission refers to a group missing from GetAllGroups(true).
                // Groups at any other permission level are skipped by the branches below.
                var group = allGroups.First(g => g.Id == permission.GroupId);

                // Editor groups become plain entries. Their upload flag is not read, because
                // PoplateZoneObject only records upload rights for contributors.
                if (group.PermissionLevelId == (int)PermissionLevel.Editor)
                {
                    editors.Add(new PermissionListModel()
                    {
                        GroupId = group.Id,
                        Name = group.Name
                    });
                }
                else if (group.PermissionLevelId == (int)PermissionLevel.Contributor)
                {
                    var listModel = new PermissionListModel()
                    {
                        GroupId = group.Id,
                        Name = group.Name
                    };

                    // A contributor can upload only when a zone permission of type Add exists for
                    // its group. With no matching entry, CanUpload keeps its default value.
                    var userCanUploadPermission = zone.ZonePermissions.FirstOrDefault(o => o.UserGroupId == group.Id);

                    if(userCanUploadPermission!=null)
                    {
                        listModel.CanUpload = userCanUploadPermission.Permission == ZonePermissionType.Add;
                    }
                    
                    contributors.Add(listModel);
                }
            }

            // These two lists replace any values the model had, so a zone without permissions
            // opens the wizard with empty lists.
            model.EditorPermissions = editors;
            model.ContributorPermissions = contributors;

            var zoneTypes = _zoneManager.GetZoneType();

            ViewData["AddZoneModel"] = model;
            ViewData["ZoneType"] = new SelectList(zoneTypes, "Key", "Value");
            // The JSON is serialised before the folder collections are assigned below, so those
            // collections are not part of ZoneModelJson.
            ViewData["ZoneModelJson"] = serializer.Serialize(model);
            model.SyncFolderCollection = _mediaFolderManager.GetMediaFolderCollectionByFolderType(FolderType.Sync).OrderBy(x => x.FolderLocation);
            model.LibraryFolderCollection = _mediaFolderManager.GetMediaFolderCollectionByFolderType(FolderType.Library).OrderBy(x => x.FolderLocation);
            return PartialView("_Wizard", model);
        }


        [HttpPost]
        [ValidateAntiForgeryToken]
        [GracefulAntiForgeryFail]
        public JsonResult Edit(string serial)
        {
            try
            {
                var serializer = new JavaScriptSerializer();
                var model = serializer.Deserialize<ZoneModel>(serial);
                var zoneTypeDetail = new ZoneTypeDetail();
                var zone = new Zone();
                string errorMessage = string.Empty;
                PoplateZoneObject(model, zone, zoneTypeDetail, out errorMessage);

                if (!string.IsNullOrEmpty(errorMessage))
                    return GetError(errorMessage);

                // The ids are set after PoplateZoneObject, because that method fills a fresh Zone
                // and detail and does not carry the ids over.
                zone.Id = model.Id;
                // Without the detail id the update could not refer to the existing ZoneTypeDetail,
                // because PoplateZoneObject works on a new instance.
                zoneTypeDetail.Id = model.ZoneTypeDetailId;

                var dictionary = new Dictionary<string, object> { { "layoutId", zone.LayoutId }, {"zoneId", zone.Id } };
                
                var page = string.Empty;

                // The request context names the page to return to after the update, chosen by zone
                // type.
                if (zone.ZoneType == ZoneType.Content)
                    page = "Content";
                else
                    page = "Text";
                
                // A false result gives the generic message with HTTP 500. An exception is logged,
                // and its message goes back as an ERROR reply with status unchanged.
                var result = _zoneManager.UpdateZone(GetCurrentRequestContext(dictionary, "Index", page, "EditMessages"), zone, zoneTypeDetail);

                if (!result)
                {
                    return GetError(ZoneModelResource.ErrorGeneric);
                }
            }
            catch(Exception ex)
            {
                _logService.LogError(ex, MethodBase.GetCurrentMethod());
                return Json(new { Result = "ERROR", Message = ex.Message },"text/html");
            }

            return Json(new { Result = "OK", Message = ZoneResource.EditComplete },"text/html");
        }
              
        [HttpPost]
        [ValidateAntiForgeryToken]
        [GracefulAntiForgeryFail]
        public JsonResult Delete(long id)
        {
            try
            {
                var result = _zoneManager.DeleteZone(GetCurrentRequestContext(), id);

                if (result)
                {
                    // These two replies use the default JSON content type, while the catch below
                    // uses text/plain.
                    return this.Json(new { Result = "OK", Message = ZoneResource.DeleteMessage });
                }
                else
                {
                    return this.Json(new { Result = "ERROR", Message = ZoneResource.DeleteFailMessage });
                }
            }
            catch (Exception)
            {
                // The exception is neither logged nor reported in detail. The client receives only
                // the generic E500 code.
                return Json(new CustomError { ErrorCode = "E500", ErrorMessage = ErrorLogResources.E500 }, "text/plain");
            }
        }
               
        [HttpGet]
        public ActionResult Library(long zoneId, string name, int startIndex=0,int pageSize=8)
        {
            ViewBag.CurrentLayout = zoneId;
            ViewBag.Offset = startIndex;
            ViewBag.PageSize = pageSize;
            ViewBag.SearchTerm = name;
            long totalCount = 0;
            // totalCount is the full number of matches, not the size of this page. The view gets
            // it as TotalRecordCount.
            var files = _zoneManager.GetLibraryFileList(name,startIndex,pageSize,out totalCount);
            var listOfFiles = new List<string>();
            foreach(var file in files)
            {
                // Only the file name is kept, and it is mapped to the virtual LibraryZone folder.
                listOfFiles.Add("~/Content/LibraryZone/" + new FileInfo(file).Name);
            }
            ViewBag.TotalRecordCount = totalCount;
            
            return PartialView("~/Views/Shared/MediaLibrary/Library.cshtml", listOfFiles);
        }

        [HttpGet]
        public JsonResult GetDataPipeSheet(int sheetIndex)
        {
            try
            {
                var collection = _dataPipeClient.GetSheetCells(sheetIndex);

                return Json(collection, JsonRequestBehavior.AllowGet);
            }
            catch (Exception)
            {
                return Json(new CustomError { ErrorCode = "E500", ErrorMessage = ErrorLogResources.E500 }, "text/plain");
            }
        }
        
        [HttpGet]
        public ActionResult LibraryUpload()
        {
            var model = new DisplayImageModel { Library = LibraryType.Library };

            return PartialView("~/Areas/DefineMessages/Views/Shared/UploadDisplayImage.cshtml", model);
        }

        [ValidateAntiForgeryToken]
        [GracefulAntiForgeryFail]
        [HttpPost]
        public ActionResult IsFileExists(string file)
        {
            if (string.IsNullOrEmpty(file))
            {
                return Json(new { Result = "ERROR", Message = LibraryResource.NoFileMessage }, "text/plain");
            }

            var fileExists = _libraryManager.FileExist(file, LibraryType.Library);

            if (fileExists)
            {
                return Json(new { Result = "EXISTS", Message = LibraryResource.FileExistsMessage }, "text/plain"); 
            }

            return Json(new { Result = "OK" }, "text/plain");
        }


        [HttpPost]
        [GracefulAntiForgeryFail]
        [ValidateAntiForgeryToken]
        public ActionResult LibraryUpload(DisplayImageModel displayImage)
        {
            if (displayImage != null && displayImage.DisplayImageUpload != null)
            {
                // The content type sent by the client must be an image type and the file name
                // must carry a known image extension.
                if (!displayImage.DisplayImageUpload.ContentType.StartsWith("image/", StringComparison.OrdinalIgnoreCase)
                    || !UploadedImage.HasImageExtension(displayImage.DisplayImageUpload.FileName))
                {
                    return Json(new { Result = "ERROR", Message = LibraryResource.ImageOnlyErrorMessage }, "text/html");
                }
                
                // The library manager works out the stored file name from the name the client
                // sent. That same call is repeated below to build the reply.
                var fileNameWithExtension = _libraryManager.GetFileName(displayImage.DisplayImageUpload.FileName);
                
                // The upload stream is passed straight to the library manager along with the
                // request context. The value CreateFile returns is not used.
                _libraryManager.CreateFile(GetCurrentRequestContext(), fileNameWithExtension, LibraryType.Library, displayImage.DisplayImageUpload.InputStream);

            }
            else
            {
                // A missing model and a model without a file give the same NoFileMessage reply.
                return Json(new { Result = "ERROR", Message = LibraryResource.NoFileMessage }, "text/plain");
            }
            // The stored name is computed again from the upload's file name, so it has to match
            // the name CreateFile was given above.
            var path = Url.Content("~/Content/LibraryZone/" + _libraryManager.GetFileName(displayImage.DisplayImageUpload.FileName));
            return Json(new { Result = "OK", FileName = _libraryManager.GetFileName(displayImage.DisplayImageUpload.FileName), Path = path, Message = LibraryResource.UploadSuccessMessage },"text/plain");
        }

        /// <summary>
        /// Returns true with the layout that was found. In the not-found case it returns false, and
        /// the out value is a new Layout, never null.
        /// </summary>
        private bool TryGetLayout(long layoutId, out Layout layout)
        {
            try
            {
                layout = _layoutManager.GetLayoutById(layoutId);
                // Only LayoutNotFoundException is handled here. Any other exception from the
                // manager propagates to the caller.
                return true;
            }
            catch (LayoutNotFoundException ex)
            {
                // Not-found is logged only at info level, because the caller goes on with an empty
                // layout.
                _logService.LogInfo(ex.Message);
                layout = new Layout();
                return false;
            }
        }

        private JsonResult GetError(string message)
        {
            // Every error returned through this helper carries HTTP 500, which the client can use
            // to tell a failure from success.
            Response.StatusCode = (int)System.Net.HttpStatusCode.InternalServerError;
            // Its text/html content type matches the other replies that the Add and Edit posts
            // return.
            return Json(new { Result = "ERROR", Message = message }, "text/html");
        }

        /// <summary>
        /// Copies a posted zone model into the given Zone and ZoneTypeDetail. On any validation
        /// failure it sets errorMessage and returns early, leaving both objects partly or wholly
        /// unfilled, so callers must check errorMessage before using them.
        /// </summary>
        private void PoplateZoneObject(ZoneModel zoneModel, Zone zone, ZoneTypeDetail zoneTypeDetail, out string errorMessage)
        {
            // Cleared first, so an empty string tells the caller that the checks passed.
            errorMessage = "";

            if (zoneModel == null)
            {
                errorMessage = ZoneModelResource.ErrorGeneric;
                return;
            }

            // ModelState covers only the action's bound parameter, the serial string. Data
            // annotations on the deserialised ZoneModel are not checked here.
            if (!ModelState.IsValid)
            {
                errorMessage = ZoneModelResource.ErrorGeneric;
                return;
            }

            // Only text zones have their size checked. Content zones never parse a cell range.
            if (zoneModel.ZoneType == (int) ZoneType.Text)
            {
                // The indices are start column, start row, end column and end row, in the order
                // ParseCellRange gives them.
                var cellRange = ParseCellRange(zoneModel.CellRange);

                // The range is inclusive at both ends, hence the +1. For example, columns 1 to 10
                // and rows 1 to 5 give 10 * 5 = 50 cells.
                var numberOfCells = (cellRange[2] - cellRange[0] + 1) * (cellRange[3] - cellRange[1] + 1);

                // Text zones are capped at 10000 cells. Any larger range is rejected before any
                // field of the zone is set.
                if (numberOfCells > 10000)
                {
                    errorMessage = ZoneModelResource.ErrorTooManyCells;
                    return;
                }
            }
            // When approval is required but not every editor has to approve, at least one editor
            // group must be listed. Otherwise there would be no group to approve.
            if (zoneModel.RequiresApproval && !zoneModel.AllEditorsApprove && (zoneModel.EditorPermissions == null || zoneModel.EditorPermissions.Count() == 0))
            {
                errorMessage = ZoneModelResource.ErrorNoEditors;
                return;
            }

            // The fields are copied only after every check has passed, so no error path leaves a
            // zone with some fields set.
            zone.Name = zoneModel.Name;
            zone.Description = zoneModel.Description;
            zone.ImageName = zoneModel.ImageName;
            zone.LayoutId = zoneModel.LayoutId;
            zone.ZoneType = (ZoneType)zoneModel.ZoneType;
            zone.AllEditorsApprove = zoneModel.AllEditorsApprove;
            zone.RequiresApproval = zoneModel.RequiresApproval;

            // Any zone type other than Content is filled as a text zone with a sheet, a range and
            // cell mappings.
            if (zone.ZoneType == ZoneType.Content)
            {

                zoneTypeDetail.DestinationFolder = zoneModel.DestinationFolder;
                zoneTypeDetail.LibraryFolder = zoneModel.LibraryFolder;
                zoneTypeDetail.Metadata = zoneModel.Metadata;
            }
            else
            {
                zoneTypeDetail.Sheet = zoneModel.Sheet;
                // The range is parsed a second time here. For a text zone it has already been
                // parsed for the size check.
                var cellRange = ParseCellRange(zoneModel.CellRange);
                zoneTypeDetail.StartingColumn = cellRange[0];
                zoneTypeDetail.StartingRow = cellRange[1];
                zoneTypeDetail.EndingColumn = cellRange[2];
                zoneTypeDetail.EndingRow = cellRange[3];

                // A null ZoneDataPipeModel list throws here. Add and Edit catch that and reply
                // with ERROR and the exception message.
                foreach (var cell in zoneModel.ZoneDataPipeModel)
                {
                    zoneTypeDetail.AddMapping(new ZoneDataPipeMapping
                    {
                        Name = cell.CellName,
                        CellDataType = (CellDataType)cell.CellDataType,
                        CellLocation = String.Format("S{0}R{1}C{2}", zoneTypeDetail.Sheet, cell.Row, cell.Column)
                    });
                }
            }

            // Each editor group gets a View group permission on the ContentZone asset. Edit GET
            // later sorts groups into lists by each group's own permission level.
            if (zoneModel.EditorPermissions != null)
            {
                foreach (var permission in zoneModel.EditorPermissions)
                {
                    zone.AddGroupPermission(new GroupPermission
                    {
                        Asset = PermissionedAsset.ContentZone,
                        GroupId = permission.GroupId,
                        Permission = GroupPermissionType.View
                    });
                }
            }

            if (zoneModel.ContributorPermissions != null)
            {
                foreach (var permission in zoneModel.ContributorPermissions)
                {
                    // Contributor groups get the same View group permission as editors. Upload
                    // rights are recorded only as a separate Add zone permission.
                    zone.AddGroupPermission(new GroupPermission
                    {
                        Asset = PermissionedAsset.ContentZone,
                        GroupId = permission.GroupId,
                        Permission = GroupPermissionType.View
                    });

                    // Only contributors with CanUpload get an Add zone permission. Edit GET reads
                    // CanUpload back from that record for each contributor group.
                    if (permission.CanUpload)
                    {
                        zone.AddZonePermission(new ZonePermission
                        {
                            UserGroupId = permission.GroupId,
                            Permission = ZonePermissionType.Add
                        });
                    }
                }
            }
        }
      
    }
}

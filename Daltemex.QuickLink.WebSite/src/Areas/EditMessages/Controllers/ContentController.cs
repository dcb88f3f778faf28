/*
 * Serves the message-editing pages for one zone's content: listing and paging content items,
 * browsing the zone's file library, adding items from the library or from an upload, editing an
 * item's description and metadata, checking for an existing file name and deleting items. Every
 * action that takes a zone id first asks the zone manager whether the current request context may
 * view that zone. When it may not, the action redirects, returns a plain-text denial or a JSON
 * object with Result "ERROR"; Search instead returns an empty page of results. Metadata moves
 * between the model's field collections and the XML string on a content item through the metadata
 * manager's TryEncode and TryDecode. The upload path is split in two: the GET Add issues a fresh
 * UploadKey, and the POST Add hands that key to CreateContent, where the library path hands over
 * the library file name instead.
 */
using System;
using System.IO;
using System.Web.Routing;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using MvcSiteMapProvider;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.MimeTypes;
using Daltemex.QuickLink.Notification.Service;
using Daltemex.QuickLink.Resources;
using Daltemex.QuickLink.WebSite.Areas.EditMessages.Models;
using Daltemex.QuickLink.WebSite.App_Start;
using Daltemex.QuickLink.WebSite.Controllers;
using Daltemex.QuickLink.WebSite.Helper;

namespace Daltemex.QuickLink.WebSite.Areas.EditMessages.Controllers
{
    /// <summary>
    /// Content controller.
    /// </summary>
    [CustomAuthorise]
    public class ContentController : BaseController
    {
        /// <summary>
        /// The log service
        /// </summary>
        private ILogService _logService;

        /// <summary>
        /// The layout manager
        /// </summary>
        private ILayoutManager _layoutManager;

        /// <summary>
        /// The zone manager
        /// </summary>
        private IZoneManager _zoneManager;

        /// <summary>
        /// The content manager
        /// </summary>
        private IContentManager _contentManager;

        /// <summary>
        /// The mime type provider
        /// </summary>
        private IMimeTypeProvider _mimeTypeProvider;
        
        /// <summary>
        /// The email sender service.
        /// </summary>
        private readonly IEmailSenderService _EmailSenderService;

        /// <summary>
        /// Converts between metadata field collections and the XML kept on a content item; Search
        /// decodes with it, and the create and update actions encode with it.
        /// </summary>
        private IMetadataManager _MetadataManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="ContentController" /> class.
        /// </summary>
        /// <param name="logService">The log service.</param>
        /// <param name="layoutManager">The layout manager.</param>
        /// <param name="zoneManager">The zone manager.</param>
        /// <param name="contentManager">The content manager.</param>
        /// <param name="mimeTypeProvider">The mime type provider.</param>
        /// <param name="emailSenderService">The email sender service.</param>
        /// <param name="brandManager">The branding manager.</param>
        /// <param name="MetadataManager">The metadata manager.</param>
        /// <param name="userManager">The user manager.</param>
        public ContentController(
            ILogService logService, ILayoutManager layoutManager, IZoneManager zoneManager
            , IContentManager contentManager, IMimeTypeProvider mimeTypeProvider
            , IEmailSenderService emailSenderService
            , IBrandingManager brandManager, IMetadataManager MetadataManager, IUserManager userManager
            )
            :base(brandManager, userManager)
        {
            // The branding and user managers go only to the base controller; the remaining
            // services are kept for the actions below.
            _logService = logService;
            _zoneManager = zoneManager;
            _layoutManager = layoutManager;
            _contentManager = contentManager;
            _mimeTypeProvider = mimeTypeProvider;
            _EmailSenderService = emailSenderService;
            _MetadataManager = MetadataManager;
        }
        /// <summary>
        /// Indexes the specified layout identifier.
        /// </summary>
        /// <param name="layoutId">The layout identifier.</param>
        /// <param name="zoneId">The zone identifier.</param>
        /// <param name="usource">The source where usage is called from.</param>
        /// <returns><see cref="ActionResult" />.</returns>
        [MvcSiteMapNode(Title = "Content", ParentKey = "EditMessageLayoutListZone", PreservedRouteParameters = "layoutId,zoneId")]
        [HttpGet]
        public ActionResult Index(long layoutId, long zoneId, string usource = "")
        {
            // An extra safety net to ensure user should be able to access the zone
            if (!_zoneManager.HasAccess(GetCurrentRequestContext(), GroupPermissionType.View, new Zone()
                {
                    Id = zoneId
                }))
            {
                // A zone the user cannot view sends the browser back to the layout's zone list
                // rather than showing an error page.
                return RedirectToAction("Index", "Zones", new
                    {
                        layoutId = layoutId
                    });
            }

            // The cached site map is released before the current node is read, so the node whose
            // titles are changed below comes from a freshly loaded map.
            SiteMaps.ReleaseSiteMap();

            Layout layout;
            // The boolean result is not checked: when the layout is not found, the helper supplies
            // an empty Layout, so the breadcrumb below still builds, only without a layout name.
            TryGetLayout(layoutId, out layout);

            Zone zone;
            // When the helper catches its not-found exception it supplies an empty Zone, so the
            // ZoneType test next reads a default value.
            TryGetZone(zoneId, out zone);

            // We don't support editing messages for check in / check out zone
            if (zone.ZoneType == ZoneType.CheckInCheckOutZone)
            {
                // Check-in/check-out zones take the same route back to the zone list as a denied
                // zone.
                return RedirectToAction("Index", "Zones", new
                {
                    layoutId = layoutId
                });
            }

            var currentNode = SiteMaps.Current.CurrentNode;

            // Both the node and its parent must exist before their titles are replaced.
            if (currentNode != null && currentNode.ParentNode != null)
            {
                // For a zone named Lobby in a layout named Main, the breadcrumb reads "Main zones"
                // followed by "Lobby content".
                currentNode.Title = $"{zone.Name} content";
                currentNode.ParentNode.Title = $"{layout.Name} zones";
            }

            // The upload permission is tested against the fully loaded zone, while Add tests a
            // Zone that carries only its Id.
            ViewBag.CanUpload = _zoneManager.HasPermission(GetCurrentRequestContext(), ZonePermissionType.CanUploadFile, zone);
            ViewBag.CurrentZone = zone;
            ViewBag.CurrentLayout = layout;

            return View();
        }

        /// <summary>
        /// Searches the specified zone id.
        /// </summary>
        /// <param name="zoneId">The zone id.</param>
        /// <param name="name">The name search term.</param>
        /// <param name="startIndex">The start index.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <returns><see cref="ActionResult" /></returns>
        [GracefulAntiForgeryFail]
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Search(long zoneId, string name, long startIndex = 0, int pageSize = 25)
        {

            // totalCount stays 0 and the list stays empty when access is denied, so the caller
            // still gets a page with Result "OK" and no records.
            long totalCount = 0;
            var searchedContents = new List<ContentModel>();
            var hasAccess = _zoneManager.HasAccess(GetCurrentRequestContext(), GroupPermissionType.View, new Zone()
            {
                Id = zoneId
            });
            if (hasAccess)
            {
                // Fetches one page of matches starting at startIndex; for example, startIndex 25
                // with pageSize 25 gives the second page. totalCount receives the number of all
                // matches for the pager.
                var contents = _contentManager.Search(zoneId, name, startIndex, pageSize, out totalCount);
                foreach (var contentItem in contents)
                {
                    IEnumerable<MetadataField> Metadatas;
                    // The flag returned by TryDecode is not checked; the model takes whatever
                    // collection the out parameter holds.
                    _MetadataManager.TryDecode(contentItem.MetadataXml, out Metadatas);
                    searchedContents.Add(new ContentModel()
                    {
                        ContentItemId = contentItem.Id,
                        ZoneId = contentItem.ZoneId,
                        FileName = contentItem.FileName,
                        Description = contentItem.Description,
                        MimeType = contentItem.MimeType,
                        PendingApproval = contentItem.PendingApproval,
                        MetadataFieldXmlCollection = Metadatas,
                    });
                }
            }
            // Offset and PageSize echo the request, and TotalRecordCount carries the full match
            // count, so the client can work out the number of pages.
            var contentCollection = new MessageCollection<ContentModel>()
            {
                Records = searchedContents.ToArray(),
                Offset = startIndex,
                PageSize = pageSize,
                Result = "OK",
                TotalRecordCount = totalCount
            };

            Zone zone = null;
            // Starts as an empty array so the view has a value even when no zone is loaded.
            ViewBag.MetadataEntries = new List<string>().ToArray();
            TryGetZone(zoneId, out zone);
            if (zone != null)
            {
                // Turns the zone's destination folder into an application-relative URL: it
                // lower-cases the path, replaces the application's physical root with "~/" and
                // turns backslashes into slashes. With a root of C:\Site\ and a folder
                // C:\Site\Sync\Zone1 the result is "~/sync/zone1". Because the comparison is made
                // on lower-cased text, differences in case between the two paths do not matter.
                ViewBag.SyncFolderUrl = zone.ZoneTypeDetail.DestinationFolder.ToLowerInvariant()
                            .Replace(Request.ServerVariables["APPL_PHYSICAL_PATH"]
                            .ToLowerInvariant(), "~/")
                            .Replace(@"\", @"/");

                // The zone type's metadata entries are given to the partial view along with the
                // records.
                ViewBag.MetadataEntries = zone.ZoneTypeDetail.Metadata;
            }

            return PartialView(contentCollection);
        }

        /// <summary>
        /// Displays content library.
        /// </summary>
        /// <param name="layoutId">The layout id.</param>
        /// <param name="zoneId">The zone id.</param>
        /// <param name="name">The name.</param>
        /// <param name="startIndex">The start index.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <returns>The library partial view.</returns>
        [HttpGet]
        public ActionResult Library(long layoutId, long zoneId, string name, int startIndex = 0, int pageSize = 8)
        {
            var hasAccess = _zoneManager.HasAccess(GetCurrentRequestContext(), GroupPermissionType.View, new Zone
            {
                Id = zoneId
            });
            // Unlike the JSON actions, a denial here is the plain text "Not Authorized." returned
            // in place of the partial view.
            if (!hasAccess)
                return new ContentResult {Content = "Not Authorized.", ContentType = "text/html"};

            // These request values are echoed back so the library view can render its pager and
            // search box.
            ViewBag.CurrentLayout = layoutId;
            ViewBag.CurrentZone = zoneId;
            ViewBag.Offset = startIndex;
            ViewBag.PageSize = pageSize;
            ViewBag.SearchTerm = name;

            var fileList = new List<KeyValuePair<string, string>>();
            long totalCount = 0;
            // Returns one page of library file paths (8 by default) and the total count of files
            // matching the name.
            var files = _contentManager.GetLibraryFileList(zoneId, name, startIndex, pageSize, out totalCount);

            foreach (var file in files)
            {
                // Only the name part of each returned path goes into the list and the thumbnail
                // URL.
                var fi = new FileInfo(file);
                var fileName = fi.Name;
                // Each pair holds the file name as key and, as value, a URL to the Thumbnail
                // controller's Index action in the root area. That URL carries the zone id, the
                // file name, and the Zone source and Library folder type as numbers.
                fileList.Add(new KeyValuePair<string, string>(fileName,
                    Url.Action("Index", "Thumbnail", new
                    {
                        area = "",
                        operation = (int)ThumbnailFileSource.Zone,
                        location = (long)FolderType.Library,
                        id = zoneId,
                        file = fileName
                    })));
            }

            // The total count lets the view page through all library files, not just the ones
            // shown.
            ViewBag.TotalRecordCount = totalCount;

            return PartialView(fileList.ToArray());
        }

        /// <summary>
        /// Adds from library.
        /// </summary>
        /// <param name="zoneId">The zone id.</param>
        /// <returns><see cref="PartialViewResult" /></returns>
        [HttpGet]
        public ActionResult AddFromLibrary(long zoneId)
        {
            // Adding from the library needs only view access; unlike Add, no upload permission is
            // checked.
            var hasAccess = _zoneManager.HasAccess(GetCurrentRequestContext(), GroupPermissionType.View, new Zone
            {
                Id = zoneId
            });
            if (hasAccess)
            {
                var metadatas = _zoneManager.GetMetadataFieldByZoneId(zoneId);
                // The model starts empty except for the zone, its metadata field definitions and
                // the Library source, which the form posts back to the POST overload.
                var contentInfo = new ContentModel
                {
                    ZoneId = zoneId,
                    MetadataCollection = metadatas.ToArray(),
                    Source = ContentSource.Library
                };
                return PartialView(contentInfo);
            }
            // The denial is returned as text in place of the form.
            return new ContentResult { Content = ContentItemResource.AccessDenied, ContentType = "text/html" };
        }

        /// <summary>
        /// Adds from library save.
        /// </summary>
        /// <param name="contentInfo">Content parameters</param>
        /// <returns><see cref="JsonResult" /></returns>
        [ValidateAntiForgeryToken]
        [GracefulAntiForgeryFail]
        [HttpPost]
        public JsonResult AddFromLibrary(ContentModel contentInfo)
        {
            try
            {
                // This one context, built with these route values, serves both the access check
                // and CreateContent.
                IRequestContext requestContext = GetCurrentRequestContext(null, "Index", "Messages", "ApproveMessages");
                var hasAccess = _zoneManager.HasAccess(requestContext, GroupPermissionType.View, new Zone
                {
                    Id = contentInfo.ZoneId
                });
                if (hasAccess)
                {
                    string metadataXml = string.Empty;
                    // The flag returned by TryEncode is not checked; metadataXml holds whatever
                    // the out parameter returns.
                    _MetadataManager.TryEncode(contentInfo.MetadataCollection, out metadataXml);

                    var customError = new CustomError();
                    // The library file name is used both as the new item's FileName and as the
                    // source argument. Any failure reason comes back through customError, whose
                    // message is returned to the client.
                    if (_contentManager.CreateContent(requestContext, new ContentItem
                        {
                            ZoneId = contentInfo.ZoneId,
                            FileName = contentInfo.LibraryFileName,
                            Description = contentInfo.Description,
                            MetadataXml = metadataXml                                
                        }, contentInfo.LibraryFileName, ref customError))
                    {
                        return Json(new { Result = "OK", Message = ContentItemResource.AddedSuccessfully }, "text/html");
                    }

                    return Json(new { Result = "ERROR", Message = customError.ErrorMessage }, "text/html");
                }

                // Failing the view check here yields the AddLibraryError message, not
                // AccessDenied.
                return Json(new { Result = "ERROR", Message = ContentItemResource.AddLibraryError }, "text/html");
            }
            catch (Exception ex)
            {
                // The exception message goes straight back to the client and is not logged here.
                return Json(new { Result = "ERROR", Message = ex.Message }, "text/html");
            }
        }

        /// <summary>
        /// Updates the metadata.
        /// </summary>
        /// <param name="contentId">The content identifier.</param>
        /// <returns><see cref="PartialViewResult" />.</returns>
        [HttpGet]
        public ActionResult UpdateMetadata(long contentId)
        {
            try
            {
                // The item is loaded first because its zone id is the only way to know which zone
                // to check. A failed lookup lands in the catch below.
                var contentItem = _contentManager.GetContentItemById(contentId);
                if (!_zoneManager.HasAccess(GetCurrentRequestContext(), GroupPermissionType.View, new Zone { Id = contentItem.ZoneId }))
                {
                    return new ContentResult { Content = ContentItemResource.AccessDenied, ContentType = "text/html" };
                }
                // The metadata collection holds the zone's current field definitions; the item's
                // stored metadata XML is not decoded here.
                var contentInfo = new ContentModel
                {
                    ContentItemId = contentItem.Id,
                    ZoneId = contentItem.ZoneId,
                    MetadataCollection = _zoneManager.GetMetadataFieldByZoneId(contentItem.ZoneId).ToArray(),
                    FileName = contentItem.FileName,
                    Description = contentItem.Description
                };
                return PartialView(contentInfo);
            }
            catch (Exception ex)
            {
                // The error is logged and the user sees only the generic internal-error text.
                _logService.LogError(ex);
                return new ContentResult { Content = ContentItemResource.InternalError, ContentType = "text/html" };
            }
        }

        /// <summary>
        /// Updates the metadata.
        /// </summary>
        /// <param name="contentInfo">Content parameters</param>
        /// <returns><see cref="JsonResult" /></returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [GracefulAntiForgeryFail]
        public JsonResult UpdateMetadata(ContentModel contentInfo)
        {
            try
            {
                
                // Access is checked against the ZoneId posted by the form.
                var hasAccess = _zoneManager.HasAccess(GetCurrentRequestContext(), GroupPermissionType.View, new Zone
                {
                    Id = contentInfo.ZoneId
                });
                if (!hasAccess)
                {
                    return Json(new { Result = "ERROR", Message = ContentItemResource.AccessDenied });
                }

                string metadataXml = string.Empty;
                _MetadataManager.TryEncode(contentInfo.MetadataCollection, out metadataXml);

                // The update receives a fresh ContentItem built from the posted id, zone, name,
                // description and newly encoded XML. It runs under a context built with different
                // route values from the one used for the access check.
                if (_contentManager.UpdateMetadata(
                        GetCurrentRequestContext(null, "Index", "Messages", "ApproveMessages")
                        , new ContentItem()
                        {
                            Id = contentInfo.ContentItemId,
                            ZoneId = contentInfo.ZoneId,
                            FileName = contentInfo.FileName,
                            Description = contentInfo.Description,
                            MetadataXml = metadataXml
                        }))
                {
                    return Json(new { Result = "OK", Message = ContentItemResource.MetadataUpdatedSuccessfully }, "text/html");
                }

                // A false return from UpdateMetadata is reported with the AddError message.
                return Json(new { Result = "ERROR", Message = ContentItemResource.AddError }, "text/html");
            }
            catch (Exception ex)
            {
                _logService.LogError(ex);
                // Any exception is logged, and the client gets the generic internal-error message.
                return Json(new { Result = "ERROR", Message = ContentItemResource.InternalError });
            }
        }

        /// <summary>
        /// Adds the specified zone id.
        /// </summary>
        /// <param name="zoneId">The zone id.</param>
        /// <returns><see cref="ActionResult" /></returns>
        [HttpGet]
        public ActionResult Add(long zoneId)
        {
            // Showing the upload form needs both view access and upload permission on the zone;
            // failing either yields AccessDenied below.
            var hasAccess = _zoneManager.HasAccess(GetCurrentRequestContext(), GroupPermissionType.View, new Zone
            {
                Id = zoneId
            });
            var hasPermission = _zoneManager.HasPermission(GetCurrentRequestContext(), ZonePermissionType.CanUploadFile, new Zone
            {
                Id = zoneId
            });
            if (hasAccess)
            {
                if (hasPermission)
                {
                    var metadatas = _zoneManager.GetMetadataFieldByZoneId(zoneId);
                    // A new UploadKey is generated each time the form is shown; the POST Add
                    // passes it back to CreateContent, so the key links the form to the content it
                    // creates.
                    var contentInfo = new ContentModel
                    {
                        ZoneId = zoneId,
                        Source = ContentSource.Upload,
                        MetadataCollection = metadatas.ToArray(),
                        UploadKey = Guid.NewGuid()
                    };
                    return PartialView(contentInfo);
                }
            }
            return new ContentResult { Content = ContentItemResource.AccessDenied, ContentType = "text/html" };
        }

        /// <summary>
        /// Adds the specified content information.
        /// </summary>
        /// <param name="contentInfo">Content parameters</param>
        /// <returns><see cref="JsonResult" /></returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [GracefulAntiForgeryFail]
        public JsonResult Add(ContentModel contentInfo)
        {
            try
            {
                var hasAccess = _zoneManager.HasAccess(GetCurrentRequestContext(), GroupPermissionType.View, new Zone
                {
                    Id = contentInfo.ZoneId
                });
                var hasPermission = _zoneManager.HasPermission(GetCurrentRequestContext(), ZonePermissionType.CanUploadFile, new Zone
                {
                    Id = contentInfo.ZoneId
                });

                // create stays false when the model state is invalid, so that case falls through
                // to the error reply at the end.
                var create = false;
                // Both view access and upload permission are required, as in the GET overload.
                if (!hasPermission || !hasAccess)
                {
                    return Json(new { Result = "ERROR", Message = ContentItemResource.AccessDenied }, "text/html");
                }
                if (ModelState.IsValid)
                {
                    if (contentInfo == null)
                        return Json(new { Result = "ERROR", Message = ContentItemResource.InternalError }, "text/html");

                    // A missing upload name is rejected before any content is built.
                    if (string.IsNullOrEmpty(contentInfo.FileUploadName))
                    {
                        return Json(new
                        {
                            Result = "ERROR",
                            Message = ContentItemResource.UploadFileMalformed
                        }, "text/html");
                    }

                    // Keeps only the part after the last backslash, so a full client path such as
                    // C:\Docs\photo.jpg becomes photo.jpg. A name without backslashes stays
                    // unchanged.
                    var files = contentInfo.FileUploadName.Split(new[] { '\\' });
                    var content = new ContentItem();
                    content.FileName = files[files.Length - 1];
                    content.Description = contentInfo.Description;
                    content.ZoneId = contentInfo.ZoneId;

                    string metadataXml = string.Empty;
                    _MetadataManager.TryEncode(contentInfo.MetadataCollection, out metadataXml);
                    content.MetadataXml = metadataXml;

                    var customError = new CustomError();
                    // CreateContent receives the UploadKey issued by the GET Add form together
                    // with the new item.
                    create = _contentManager.CreateContent(GetCurrentRequestContext(null, "Index", "Messages", "ApproveMessages"), content, contentInfo.UploadKey, ref customError);
                }

                if (create)
                {
                    return Json(new { Result = "OK", Message = ContentItemResource.AddedSuccessfully }, "text/html");
                }

                // Any false result, whether from an invalid model or a refused creation, is
                // reported with the PendingDeleteError message.
                return Json(new { Result = "ERROR", Message = ContentItemResource.PendingDeleteError }, "text/html");

            }
            catch (Exception ex)
            {
                // The exception message is returned to the client as is.
                return Json(new { Result = "ERROR", Message = ex.Message }, "text/html");
            }
        }

        /// <summary>
        /// File is exists.
        /// </summary>
        /// <param name="zoneId">The zone id.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <returns><see cref="JsonResult" />.</returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [GracefulAntiForgeryFail]
        public JsonResult IsFileExists(long zoneId, string fileName)
        {
            Zone zone;
            // Unlike the other actions, the full zone is loaded before the access check. When
            // TryGetZone returns false, the reply is ContentNotFound and no access check runs.
            if (TryGetZone(zoneId, out zone))
            {
                var hasAccess = _zoneManager.HasAccess(GetCurrentRequestContext(), GroupPermissionType.View, zone);
                if (!hasAccess)
                {
                    return Json(new { Result = "ERROR", Message = ContentItemResource.AccessDenied }, "text/html");
                }
            }
            else
            {
                return Json(new { Result = "ERROR", Message = ContentItemResource.ContentNotFound }, "text/html");
            }

            try
            {
                // Result is "OK" whether or not the file exists; the answer itself is in
                // FileExists. The check is made for the Add action.
                var fileExists = _contentManager.IsFileExists(zoneId, fileName, ActionPerformed.Add);
                return Json(new { Result = "OK", FileExists = fileExists }, "text/html");
            }
            catch (Exception)
            {
                return Json(new { Result = "ERROR", Message = ContentItemResource.InternalError }, "text/html");
            }
        }

        /// <summary>
        /// Notifications this instance.
        /// </summary>
        /// <returns><see cref="ActionResult" /></returns>
        public ActionResult Notifications()
        {
            // Sets the no-cache directive, so caches must revalidate the page with the server
            // before reusing it.
            Response.CacheControl = "no-cache";
            return View();
        }

        /// <summary>
        /// Deletes the specified id.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns><see cref="JsonResult" /></returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [GracefulAntiForgeryFail]
        public JsonResult Delete(long[] id)
        {
            try
            {
                var require = false;
                // Deletes every id in the array in one call. The require flag tells whether the
                // deletion was only queued for approval; for example, a true result with require
                // true yields DeleteSentForApproval.
                var result = _contentManager.DeleteContent(GetCurrentRequestContext(null, "Index", "Messages", "ApproveMessages"), id, out require);
                if (result)
                {
                    if (!require)
                    {
                        return Json(new { Result = "OK", Message = ContentItemResource.DeleteSuccessfully });
                    }
                    return Json(new { Result = "OK", Message = ContentItemResource.DeleteSentForApproval });
                }

                return Json(new { Result = "ERROR", Message = ContentItemResource.DeleteError });
            }
            catch (ContentNotFoundException ex)
            {
                // A missing item's own message is shown to the user, while other exceptions are
                // logged and replaced by the generic text.
                return Json(new { Result = "ERROR", Message = ex.Message });
            }
            catch (Exception ex)
            {
                _logService.LogError(ex);
                return Json(new { Result = "ERROR", Message = ContentItemResource.InternalError });
            }
        }

        /// <summary>
        /// Gets the metadata by file name.
        /// </summary>
        /// <param name="zoneId">The zone identifier.</param>
        /// <param name="fileName">The name of the file.</param>
        /// <returns><see cref="JsonResult" />.</returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [GracefulAntiForgeryFail]
        public JsonResult GetMetadataByFileName(long zoneId, string fileName)
        {
            // Ids of zero or below and empty file names are rejected before the access check is
            // made.
            if (zoneId <= 0)
            {
                return Json(new { Result = "ERROR", Message = "Zone id not provided." }, "text/html");
            }

            if (string.IsNullOrEmpty(fileName))
            {
                return Json(new { Result = "ERROR", Message = "fileName missing." }, "text/html");
            }

            if (!_zoneManager.HasAccess(GetCurrentRequestContext(), GroupPermissionType.View, new Zone { Id = zoneId }))
            {
                return Json(new { Result = "ERROR", Message = ContentItemResource.AccessDenied }, "text/html");
            }

            var metadatas = _contentManager.GetMetadataByFileName(zoneId, fileName);
            // This reply uses the default JSON content type rather than the "text/html" type used
            // by most actions here.
            return Json(new { Result = "OK", Metadatas = metadatas }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Uploads this instance.
        /// </summary>
        /// <returns><see cref="ActionResult" />.</returns>
        [HttpGet]
        public ActionResult Upload()
        {
            return View();
        }

        #region Helpers

        /// <summary>
        /// Tries the get layout.
        /// </summary>
        /// <param name="layoutId">The layout identifier.</param>
        /// <param name="layout">The layout.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        private bool TryGetLayout(long layoutId, out Layout layout)
        {
            try
            {
                // Only LayoutNotFoundException is caught; any other exception from GetLayoutById
                // reaches the caller. A missing layout is logged as info, not as an error.
                layout = _layoutManager.GetLayoutById(layoutId);
                return true;
            }
            catch (LayoutNotFoundException ex)
            {
                _logService.LogInfo(ex.Message);
                layout = new Layout();
                return false;
            }
        }

        /// <summary>
        /// Tries the get zone.
        /// </summary>
        /// <param name="zoneId">The zone identifier.</param>
        /// <param name="zone">The zone.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        private bool TryGetZone(long zoneId, out Zone zone)
        {
            try
            {
                // Only LayoutNotFoundException is caught here as well; any other exception from
                // GetZoneById reaches the caller. On that exception the caller gets an empty Zone
                // and false.
                zone = _zoneManager.GetZoneById(zoneId);
                return true;
            }
            catch (LayoutNotFoundException ex)
            {
                _logService.LogInfo(ex.Message);
                zone = new Zone();
                return false;
            }
        }

        #endregion
    }
}

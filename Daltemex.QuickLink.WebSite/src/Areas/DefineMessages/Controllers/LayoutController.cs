/*
 * Administrator-facing MVC controller for display layouts. It records a page visit for the index
 * page, serves a paged layout search, and handles add, edit and delete, which reply with small
 * JSON objects. It also reports how many zones a layout has and browses and uploads images in the
 * layout media library. Most manager calls receive the request context from BaseController's
 * GetCurrentRequestContext. Failures in Delete and Edit come back as a CustomError
 * (ErrorCode/ErrorMessage) rather than the Result/Message shape, so callers have to handle both
 * shapes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web.Mvc;
using Daltemex.QuickLink.WebSite.Models;
using System.Globalization;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.Notification.Service;
using Daltemex.QuickLink.Resources;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.WebSite.App_Start;
using Daltemex.QuickLink.WebSite.Controllers;
using Daltemex.QuickLink.WebSite.Helpers;

namespace Daltemex.QuickLink.WebSite.Areas.DefineMessages.Controllers
{
    [CustomAuthorise(Roles = "Administrator")]
    public class LayoutController : BaseController
    {
        private ILogService _logService;
        /// <summary>
        /// Layout manager used for search, add, update, delete, lookup by id and library file
        /// listing.
        /// </summary>
        private ILayoutManager _layoutManager;
        private IPageVisitManager _pageVisitManager;
        private readonly IEmailSenderService _emailSenderService;
        private IZoneManager _zoneManager;
        private ILibraryManager _libraryManager;


        /// <summary>
        /// brandManager and userManager go only to BaseController; the rest are kept for the
        /// actions below.
        /// </summary>
        public LayoutController(ILogService logService, ILayoutManager layoutManager, IPageVisitManager pageVisit,
            IBrandingManager brandManager, IEmailSenderService emailSenderService, IZoneManager zoneManager,
            ILibraryManager libraryManager, IUserManager userManager)
            : base(brandManager, userManager)
        {
            _logService = logService;
            _layoutManager = layoutManager;
            _pageVisitManager = pageVisit;
            _emailSenderService = emailSenderService;
            _zoneManager = zoneManager;
            _libraryManager = libraryManager;
        }

        [HttpGet]
        public ActionResult Index()
        {
            var pageVisit = GetPageVisitEntry();
            // The title from the base entry becomes the format argument of the
            // LayoutResources.PageTitle pattern before the visit is stored.
            pageVisit.PageTitle = string.Format(LayoutResources.PageTitle, pageVisit.PageTitle);
            _pageVisitManager.CreatePageVisit(pageVisit);
            return View();
        }

        [GracefulAntiForgeryFail]
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Search(string name, long startIndex = 0, int pageSize = 25)
        {
            // Filled by the search with the total number of matches, not just the size of this
            // page.
            long totalRecords = 0;
            // startIndex is a record offset, so startIndex 50 with pageSize 25 asks for the third
            // page of results.
            var layouts = _layoutManager.SearchLayoutByName(GetCurrentRequestContext(), name, startIndex, pageSize, out totalRecords);
            // Offset and PageSize are sent back with the records so the partial view can build
            // paging from the same values the search used.
            var collection = new LayoutCollection
            {
                Records = layouts,
                Offset = startIndex,
                PageSize = pageSize,
                Result = "OK",
                TotalRecordCount = totalRecords
            };

            return PartialView(collection);
        }

        [HttpGet]
        public ActionResult Instructions()
        {
            return View();
        }

        [CustomAuthorise(Roles = "Administrator")]
        [HttpPost]
        [ValidateAntiForgeryToken]
        [GracefulAntiForgeryFail]
        public JsonResult ZoneCount(long layoutId)
        {
            try
            {
                // A missing or zoneless layout is not told apart here; whatever the manager
                // returns is passed through.
                long zoneCount = _zoneManager.GetZoneCountByLayoutId(GetCurrentRequestContext(), layoutId);
                return Json(new { Result = "OK", LayoutId = layoutId, ZoneCount = zoneCount });
            }
            catch (Exception)
            {
                // Any failure reports ZoneCount 0, so callers must check Result to tell an error
                // from a layout with no zones.
                return Json(new { Result = "ERROR", LayoutId = layoutId, ZoneCount = 0 });
            }
        }

        [HttpGet]
        [CustomAuthorise(Roles = "Administrator")]
        public ActionResult Add()
        {
            var layout = new LayoutModel();
            // An empty model gives Id 0, which makes LayoutModel's RequiredIf rule demand an image
            // name on submit.
            return PartialView(layout);
        }

        [GracefulAntiForgeryFail]
        [HttpPost]
        [ValidateAntiForgeryToken]
        [CustomAuthorise(Roles = "Administrator")]
        public JsonResult Add(LayoutModel layoutInfo)
        {
            try
            {
                // Model validation runs LayoutModel's attributes: Name required and at most 50
                // characters, Description at most 255, ImageName required while Id is 0.
                if (ModelState.IsValid)
                {
                    // These checks run only after validation passes and give a specific message
                    // for each missing value.
                    if (layoutInfo == null) return Json(new { Result = "ERROR", Message = LayoutResources.ErrorGeneric }, "text/html");
                    if (string.IsNullOrEmpty(layoutInfo.Name)) return Json(new { Result = "ERROR", Message = LayoutResources.ErrorNameMissing }, "text/html");

                    if (string.IsNullOrEmpty(layoutInfo.ImageName))
                        return Json(new { Result = "ERROR", Message = LayoutResources.ErrorImageNotSpecified }, "text/html");

                    var layout = new DataObjects.Layout
                    {
                        Name = layoutInfo.Name,
                        Description = layoutInfo.Description,
                        ImageName = layoutInfo.ImageName
                    };

                    // The image name goes both on the layout object and as a separate argument to
                    // AddLayout.
                    _layoutManager.AddLayout(layout, layout.ImageName, GetCurrentRequestContext());
                }
                else
                {
                    // When model state is invalid nothing is saved and an error is returned.
                    return Json(new { Result = "ERROR", Message = LayoutResources.ErrorGeneric }, "text/html");
                }
                return Json(new { Result = "OK" }, "text/html");
            }
            catch (Exception exc)
            {
                // Any exception from saving is returned to the client with its own message text.
                return Json(new { Result = "ERROR", Message = exc.Message }, "text/html");
            }
        }

        [CustomAuthorise(Roles = "Administrator")]
        [HttpPost]
        [ValidateAntiForgeryToken]
        [GracefulAntiForgeryFail]
        public JsonResult Delete(long id)
        {
            try
            {
                // DeleteLayout reports failure either by returning false or by throwing; both
                // paths are mapped to JSON here.
                var result = _layoutManager.DeleteLayout(id, GetCurrentRequestContext());
                if (result) return Json(new { Result = "OK", Message = LayoutResources.LayoutDeletionSuccessMessage });
                return Json(new { Result = "ERROR", Message = LayoutResources.LayoutDeletionProblem });
            }
            catch (LayoutNotFoundException)
            {
                // A layout that no longer exists is reported with code E11000, any other exception
                // with E500.
                return Json(new CustomError { ErrorCode = "E11000", ErrorMessage = ErrorLogResources.E11000 });
            }
            catch (Exception)
            {
                return Json(new CustomError { ErrorCode = "E500", ErrorMessage = ErrorLogResources.E500 });
            }
        }

        [HttpGet]
        [CustomAuthorise(Roles = "Administrator")]
        public ActionResult Edit(long id)
        {
            // The not-found branch below replaces this with a 404 through HttpNotFoundResult.
            Response.StatusCode = 200;
            try
            {
                var layout = _layoutManager.GetLayoutById(id);
                var layoutModel = new LayoutModel()
                {
                    Description = layout.Description,
                    ImageName = layout.ImageName,
                    Name = layout.Name,
                    Id = layout.Id
                };

                return PartialView(layoutModel);
            }
            catch (LayoutNotFoundException)
            {
                return new HttpNotFoundResult(ErrorLogResources.E11000);
            }
            catch
            {
                // Exceptions other than a missing layout propagate to MVC's normal error handling.
                throw;
            }
        }

        [CustomAuthorise(Roles = "Administrator")]
        [HttpPost]
        [ValidateAntiForgeryToken]
        [GracefulAntiForgeryFail]
        public JsonResult Edit(LayoutModel layout)
        {
            try
            {
                // This exception is caught by the general handler below, so a null model ends up
                // as an E500 response.
                if (layout == null) throw new ArgumentNullException("layout");
                if (string.IsNullOrEmpty(layout.Name)) return Json(new { Result = "ERROR", Message = LayoutResources.ErrorNameMissing }, "text/html");

                // Unlike Add, an empty ImageName is passed on as is; the model's RequiredIf rule
                // only requires it when Id is 0.
                var layoutEntry = new DataObjects.Layout
                {
                    Id = layout.Id,
                    ImageName = layout.ImageName,
                    Name = layout.Name,
                    Description = layout.Description
                };

                // A false result from UpdateLayout is reported with the edit-problem message
                // rather than as an error code.
                var result = _layoutManager.UpdateLayout(layoutEntry, layout.ImageName, GetCurrentRequestContext());
                if (result) return Json(new { Result = "OK", Message = LayoutResources.LayoutUpdateMessage }, "text/html");
                return Json(new { Result = "ERROR", Message = LayoutResources.LayoutEditProblem }, "text/html");
            }
            catch (LayoutNotFoundException)
            {
                return Json(new CustomError { ErrorCode = "E11000", ErrorMessage = ErrorLogResources.E11000 }, "text/html");
            }
            catch (Exception)
            {
                return Json(new CustomError { ErrorCode = "E500", ErrorMessage = ErrorLogResources.E500 }, "text/html");
            }
        }

        [HttpGet]
        [CustomAuthorise(Roles = "Administrator")]
        public ActionResult Library(long layoutId, string name, int startIndex = 0, int pageSize = 8)
        {
            // ViewBag carries the layout id, paging values and search term to the shared library
            // view so it can rebuild its paging and search links.
            ViewBag.CurrentLayout = layoutId;
            ViewBag.Offset = startIndex;
            ViewBag.PageSize = pageSize;
            ViewBag.SearchTerm = name;

            long totalFiles = 0;
            // totalFiles receives the full number of matching files; pages hold 8 files unless
            // pageSize is given.
            var fileList = _layoutManager.GetLibraryFileList(name, startIndex, pageSize, out totalFiles);
            ViewBag.TotalRecordCount = totalFiles;

            return PartialView("~/Views/Shared/MediaLibrary/Library.cshtml", fileList);
        }

        [HttpGet]
        public ActionResult LibraryUpload()
        {
            // The model is tagged with the layout library so the shared upload view posts files
            // for this library.
            var libraryImageModel = new Areas.DefineMessages.Models.DisplayImageModel { Library = LibraryType.LibraryLayout };
            return PartialView("~/Areas/DefineMessages/Views/Shared/UploadDisplayImage.cshtml", libraryImageModel);
        }

        [GracefulAntiForgeryFail]
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult IsFileExists(string file)
        {
            // Three outcomes are possible: ERROR for an empty name, EXISTS when the layout library
            // already has the file, otherwise OK.
            if (string.IsNullOrEmpty(file)) return Json(new { Result = "ERROR", Reason = LibraryResource.NoFileMessage }, "text/plain");

            var result = _libraryManager.FileExist(file, LibraryType.LibraryLayout);
            if (result) return Json(new { Result = "EXISTS", Reason = LibraryResource.FileExistsMessage }, "text/plain");
            return Json(new { Result = "OK" }, "text/plain");
        }

        [GracefulAntiForgeryFail]
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult LibraryUpload(Areas.DefineMessages.Models.DisplayImageModel displayImage)
        {
            // A missing model or a form without a file is rejected before any file check.
            if (displayImage == null || displayImage.DisplayImageUpload == null)
                return Json(new { Result = "ERROR", Message = LibraryResource.NoFileMessage }, "text/html");

            // The declared content type, which the browser sets, must be an image type and the
            // file name must carry a known image extension.
            if (!displayImage.DisplayImageUpload.ContentType.StartsWith("image/",
                StringComparison.OrdinalIgnoreCase)
                || !UploadedImage.HasImageExtension(displayImage.DisplayImageUpload.FileName))
                return Json(new { Result = "ERROR", Message = LibraryResource.ImageOnlyErrorMessage }, "text/html");

            // The posted stream is stored in the layout library under the uploaded file name.
            _libraryManager.CreateFile(GetCurrentRequestContext(), displayImage.DisplayImageUpload.FileName, LibraryType.LibraryLayout,
                displayImage.DisplayImageUpload.InputStream);

            // Filename and Path both come from GetFileName on the uploaded name, and Path points
            // under ~/Content/LibraryLayout/.
            return Json(
                new
                {
                    Result = "OK",
                    Filename = _libraryManager.GetFileName(displayImage.DisplayImageUpload.FileName),
                    Path = Url.Content("~/Content/LibraryLayout/" + _libraryManager.GetFileName(displayImage.DisplayImageUpload.FileName)),
                    Message = LibraryResource.UploadSuccessMessage
                }, "text/plain");
        }

        private static Byte[] ConvertUploadToByteArray(LayoutModel layoutInfo)
        {
            byte[] layoutImageBytes;
            using (var stream = layoutInfo.FileUpload.InputStream)
            {
                var inputStream = stream as MemoryStream;
                if (inputStream == null)
                {
                    inputStream = new MemoryStream();
                    stream.CopyTo(inputStream);
                }
                layoutImageBytes = inputStream.ToArray();
            }
            return layoutImageBytes;
        }

        private static string GenerateUploadedFileName(LayoutModel layoutInfo)
        {
            var layoutImageName = Guid.NewGuid().ToString("N") +
                         Path.GetExtension(layoutInfo.FileUpload.FileName).ToLower(CultureInfo.InvariantCulture);
            return layoutImageName;
        }
    }
}

/*
 * Returns a stored thumbnail as a PNG image to any caller. It returns 404 when the arguments fail
 * the checks or when the thumbnail manager finds nothing.
 */
using System.Web.Mvc;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.WebSite.Controllers
{
    public class ThumbnailController : Controller
    {
        private readonly IThumbnailManager _thumbManager;

        public ThumbnailController(IThumbnailManager thumbManager)
        {
            _thumbManager = thumbManager;
        }

        [AllowAnonymous]
        [HttpGet]
        public ActionResult Index(int operation, long location, int id, string file)
        {
            // An empty file name, a negative operation or location, or an id of zero or less gives
            // 404 without calling the manager; for example, id=0 stops here.
            if (string.IsNullOrEmpty(file) || operation < 0 || location < 0 || id <= 0)
            {
                return new HttpNotFoundResult();
            }

            byte[] bytes;

            // The bytes are sent as image/png only when TryGetThumbnail reports success.
            if (_thumbManager.TryGetThumbnail((ThumbnailFileSource)operation, id, (FolderType)location, file, out bytes))
            {
                return File(bytes, "image/png");
            }
            
            return new HttpNotFoundResult();
        }

    }
}

/*
 * Serves the settings page of the Options area, which edits the data pipe, SMTP, RSS news feed and
 * branding logo, and manages media folders. Index builds its model through GetCurrentSettings,
 * which fills in defaults and blanks the stored SMTP password before the view sees it. The save
 * actions share one path: a model-state check, a private Validate helper that returns false with a
 * message, a request context for Index/AppSetting/Options, the manager's save call, and then
 * SendOptionChange with one true flag naming the section that changed. Results go back as JSON
 * objects carrying a status of OK or ERROR, often with a message and a form name. SendTestEmail
 * sends mail straight through SmtpClient from the posted values without saving them.
 */
using System;
using System.Net.Mail;
using System.Text.RegularExpressions;
using System.Web.Mvc;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.DataPipe;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Notification;
using Daltemex.QuickLink.Notification.Service;
using SmtpConfig = Daltemex.QuickLink.DataObjects.SmtpConfig;
using Daltemex.QuickLink.WebSite.App_Start;
using Daltemex.QuickLink.WebSite.Controllers;
using Daltemex.QuickLink.WebSite.Areas.Options.Models;
using System.Reflection;
using System.Collections.Generic;
using Daltemex.QuickLink.Resources;
using System.Web;
using System.Net;
using System.Globalization;
using System.IO;
using Daltemex.QuickLink.WebSite.Helpers;

namespace Daltemex.QuickLink.WebSite.Areas.Options.Controllers
{
    /// <summary>
    /// Access is restricted by CustomAuthorise to the Administrator role. GetDataPipeStatus and
    /// GetMediaFolders pass AllowGet and answer GET requests; every other JSON action here is
    /// marked HttpPost.
    /// </summary>
    [CustomAuthorise(Roles = "Administrator")]
    public class AppSettingController : BaseController
    {
        /// <summary>
        /// These readonly services are set once in the constructor, and each action reaches its
        /// data only through them.
        /// </summary>
        private readonly ILogService _logService;
        private readonly ISmtpManager _smtpManager;
        private readonly IRssFeedManager _rssFeedManager;
        private readonly IPageVisitManager _pageVisitManager;
        private readonly IDataPipeManager _dataPipeManager;
        private readonly IMediaFolderManager _mediaFolderManager;
        private readonly IBrandingManager _brandingManager;
        private readonly IDataPipeService _dataPipeService;
        private readonly INotificationManager _notificationManager;
        private readonly IEmailSenderService _emailSenderService;

        /// <summary>
        /// brandingManager and userManager are also passed to BaseController; userManager is not
        /// kept in a field here.
        /// </summary>
        public AppSettingController(ILogService logService, ISmtpManager smtpManager, IRssFeedManager rssFeedManager, IPageVisitManager pageVisit, IDataPipeManager dataPipeManager, IBrandingManager brandingManager, IMediaFolderManager mediaFolderManager, IDataPipeService dataPipeService, INotificationManager notificationManager, IEmailSenderService emailSenderService, IUserManager userManager) : base(brandingManager, userManager)
        {
            // These checks run after the base constructor, because the base call executes first
            // and has already received brandingManager and userManager.
            if (logService == null) { throw new ArgumentNullException("logService"); }
            if (smtpManager == null) { throw new ArgumentNullException("smtpManager"); }
            if (rssFeedManager == null) { throw new ArgumentNullException("rssFeedManager"); }
            if (pageVisit == null) { throw new ArgumentNullException("pageVisit"); }
            if (dataPipeManager == null) { throw new ArgumentNullException("dataPipeManager"); }
            if (brandingManager == null) { throw new ArgumentNullException("brandingManager"); }
            if (mediaFolderManager == null) { throw new ArgumentNullException("mediaFolderManager"); }
            if (dataPipeService == null) { throw new ArgumentNullException("dataPipeService"); }
            if (notificationManager == null) { throw new ArgumentNullException("notificationManager"); }
            if (emailSenderService == null) { throw new ArgumentNullException("emailSenderService"); }

            _logService = logService;
            _smtpManager = smtpManager;
            _pageVisitManager = pageVisit;
            _rssFeedManager = rssFeedManager;
            _dataPipeManager = dataPipeManager;
            _mediaFolderManager = mediaFolderManager;
            _brandingManager = brandingManager;
            _dataPipeService = dataPipeService;
            _notificationManager = notificationManager;
            _emailSenderService = emailSenderService;
        }

        [HttpGet]
        public ActionResult Index()
        {
            ViewBag.Title = AppSettingResource.PageTitle;
            // The view must read the second key exactly as spelled, "IsSyncFolderset", with a
            // lowercase s.
            ViewBag.IsLibraryFolderSet = _mediaFolderManager.IsFolderSet(FolderType.Library);
            ViewBag.IsSyncFolderset = _mediaFolderManager.IsFolderSet(FolderType.Sync);

            // The visit is recorded before the model is built, so it stays logged even if
            // GetCurrentSettings throws.
            _pageVisitManager.CreatePageVisit(GetPageVisitEntry());
            return View(GetCurrentSettings());
        }

        [HttpGet]
        public ActionResult Instructions()
        {
            return View();
        }

        [ValidateAntiForgeryToken]
        [HttpPost]
        public PartialViewResult MediaFolderPartial(int folderType)
        {
            try
            {
                // Enum.Parse accepts any numeric string, so an integer with no named FolderType
                // member still yields a FolderType value and no exception.
                FolderType folder = (FolderType)Enum.Parse(typeof(FolderType), folderType.ToString());
                IEnumerable<MediaFolder> mediaFolders = _mediaFolderManager.GetMediaFolderCollectionByFolderType(folder);
                return PartialView(mediaFolders);
            }
            catch (Exception exc)
            {
                // Unlike the JSON actions, this one logs the folder type and rethrows with
                // "throw;", which keeps the original stack trace.
                this._logService.LogError(exc, MethodBase.GetCurrentMethod(), folderType);
                throw;
            }
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public JsonResult SaveDataPipe(DataPipeConfig dataPipeConfig)
        {
            // This check sits outside the try block, so a null model raises an exception instead
            // of becoming a JSON error.
            if (dataPipeConfig == null) { throw new ArgumentNullException("dataPipeConfig"); }

            try
            {
                // An invalid model state skips validation and falls through to the generic save
                // error, not to a specific validation message.
                if (ModelState.IsValid)
                {
                    string validationMessage;
                    // On failure, the message from ValidateDataPipeConfig is the text of the last
                    // check that failed.
                    if (!ValidateDataPipeConfig(dataPipeConfig, out validationMessage))
                    {
                        return Json(new { status = "ERROR", message = validationMessage, formName = "DataPipe" }, "text/html");
                    }
                    IRequestContext context = GetCurrentRequestContext(null, "Index", "AppSetting", "Options");
                    // If the manager returns false, no notification is sent and control reaches
                    // the generic error below.
                    if (_dataPipeManager.SaveDataPipeConfig(dataPipeConfig, context))
                    {
                        // The four flags appear to follow the order data pipe, SMTP, RSS, branding
                        // across the save actions; only the data pipe flag is set here.
                        _notificationManager.SendOptionChange(context, true, false, false, false);
                        return Json(new { status = "OK", message = AppSettingResource.DataPipeSaveSuccess, formName = "DataPipe" }, "text/html");
                    }
                }
                return Json(new { status = "ERROR", message = AppSettingResource.DataPipeSaveError, formName = "DataPipe" }, "text/html");
            }
            catch
            {
                // Any exception in saving or notifying ends up as the same generic message, and it
                // is not logged.
                return Json(new { status = "ERROR", message = AppSettingResource.DataPipeSaveError, formName = "DataPipe" }, "text/html");
            }
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public JsonResult SaveSmtp(SmtpConfig smtpConfig)
        {
            if (smtpConfig == null) { throw new ArgumentNullException("smtpConfig"); }

            try
            {
                if (ModelState.IsValid)
                {
                    string validationMessage = string.Empty;
                    // Only the first failing SMTP check is reported, since ValidateSmtpConfig uses
                    // an else-if chain.
                    if (!ValidateSmtpConfig(smtpConfig, out validationMessage))
                    {
                        return Json(new { status = "ERROR", message = validationMessage, formName = "Smtp" }, "text/html");
                    }
                    IRequestContext context = GetCurrentRequestContext(null, "Index", "AppSetting", "Options");

                    if (_smtpManager.SaveSmtpConfig(smtpConfig, context))
                    {
                        // The second flag is set, marking the SMTP section as changed.
                        _notificationManager.SendOptionChange(context, false, true, false, false);
                        return Json(new { status = "OK", message = AppSettingResource.SmtpSaveSuccess, formName = "Smtp" }, "text/html");
                    }
                }
                return Json(new { status = "ERROR", message = AppSettingResource.SmtpSaveError, formName = "Smtp" }, "text/html");
            }
            catch
            {
                // An exception here is neither logged nor passed to the client; only the generic
                // SMTP error is returned.
                return Json(new { status = "ERROR", message = AppSettingResource.SmtpSaveError, formName = "Smtp" }, "text/html");
            }
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public JsonResult SaveRss(RssConfigModel rssFeed)
        {
            // The model is checked here, outside the try block, so a null model throws rather than
            // returning JSON.
            if (rssFeed == null) { throw new ArgumentNullException("rssConfig"); }

            try
            {
                if (ModelState.IsValid)
                {
                    string validationMessage;
                    if (!ValidateRssFeed(rssFeed, out validationMessage))
                    {
                        return Json(new { status = "ERROR", message = validationMessage, formName = "Rss" }, "text/html");
                    }

                    IRequestContext context = GetCurrentRequestContext(null, "Index", "AppSetting", "Options");

                    // The string link becomes a Uri here. A malformed or relative value such as
                    // "feed.xml" has no scheme, so the constructor throws UriFormatException,
                    // which the first catch turns into the invalid-URI message.
                    if (_rssFeedManager.SaveNewsRssFeed(new RssFeed() { FeedTitle = rssFeed.FeedTitle, FeedLink = new Uri(rssFeed.FeedLink) }, context))
                    {
                        // The third flag is set, marking the RSS feed as changed.
                        _notificationManager.SendOptionChange(context, false, false, true, false);
                        return Json(new { status = "OK", message = AppSettingResource.RssSaveSuccess, formName = "Rss" }, "text/html");
                    }
                }
                return Json(new { status = "ERROR", message = AppSettingResource.RssSaveError, formName = "Rss" }, "text/html");
            }
            catch (UriFormatException)
            {
                return Json(new { status = "ERROR", message = AppSettingResource.RssInvalidUri, formName = "Rss" }, "text/html");
            }
            catch
            {
                return Json(new { status = "ERROR", message = AppSettingResource.RssSaveError, formName = "Rss" }, "text/html");
            }
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public JsonResult SaveBrand(BrandConfigModel brandConfig)
        {
            if (brandConfig == null) { throw new ArgumentNullException("brandConfig"); }

            try
            {
                if (ModelState.IsValid)
                {
                    IRequestContext context = GetCurrentRequestContext(null, "Index", "AppSetting", "Options");

                    // If no file was posted, nothing is saved and the response is the generic
                    // branding error below.
                    if (brandConfig.BrandingLogoUpload != null)
                    {
                        // The client-declared type must start with "image/" in any letter case,
                        // and the file name must carry a known image extension.
                        if (!brandConfig.BrandingLogoUpload.ContentType.StartsWith("image/", StringComparison.OrdinalIgnoreCase)
                            || !UploadedImage.HasImageExtension(brandConfig.BrandingLogoUpload.FileName))
                        {
                            return Json(new { status = "ERROR", message = AppSettingResource.BrandInvalidFormatError, formName = "Brand" }, "text/html");
                        }
                        // Reading the upload disposes its input stream, so the file cannot be read
                        // again after this line.
                        byte[] contentBytes = ConvertUploadToByteArray(brandConfig);
                        Branding config = new Branding();
                        // The stored name comes from a new GUID, not from the client's file name,
                        // so two uploads of "logo.png" never collide.
                        config.LogoFileName = GenerateUploadedFileName(brandConfig);

                        if (_brandingManager.SaveBrandingLogo(context, config, contentBytes))
                        {
                            _notificationManager.SendOptionChange(context, false, false, false, true);
                            // The generated file name is returned in the response as well as the
                            // status.
                            return Json(new { status = "OK", message = AppSettingResource.BrandingSaveSuccess, filename = config.LogoFileName, formName = "Brand" }, "text/html");
                        }
                    }
                }
                return Json(new { status = "ERROR", message = AppSettingResource.BrandingSaveError, formName = "Brand" }, "text/html");
            }
            catch
            {
                return Json(new { status = "ERROR", message = AppSettingResource.BrandingSaveError, formName = "Brand" }, "text/html");
            }
        }

        [HttpPost]
        public JsonResult CheckMediaFolder(MediaFolder mediaFolder)
        {
            try
            {
                string message = string.Empty;
                // TestMediaFolder reports success as its return value and fills message by ref
                // when it fails.
                bool passed = _mediaFolderManager.TestMediaFolder(mediaFolder, ref message);

                if (passed)
                {
                    return Json(new { status = "OK" }, "text/html");
                }
                else
                {
                    return Json(new { status = "ERROR", message = message }, "text/html");
                }
            }
            catch (Exception ex)
            {
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), mediaFolder);
                // On an exception, the raw exception message is sent to the client after it has
                // been logged with the folder.
                return Json(new { status = "ERROR", message = ex.Message }, "text/html");
            }
        }

        [HttpGet]
        public JsonResult GetDataPipeStatus()
        {
            // Reads the current primary and backup connection flags from the data pipe service
            // without touching stored settings.
            return Json(new { isPrimaryConnected = _dataPipeService.IsPrimaryConnected, isBackupConnected = _dataPipeService.IsBackupConnected }, "text/html", JsonRequestBehavior.AllowGet);
        }

        [ValidateAntiForgeryToken]
        [HttpPost]
        public JsonResult SendTestEmail(SmtpConfig smtpConfig)
        {
            try
            {
                string validationMessage = string.Empty;

                if (ModelState.IsValid)
                {
                    // When UseEmail is false, validation passes without checking host, port or
                    // sender.
                    if (!ValidateSmtpConfig(smtpConfig, out validationMessage))
                    {
                        return Json(new { status = "ERROR", message = validationMessage }, "text/html");
                    }

                    bool result = false;
                    // The inner try separates send failures, which are logged with the settings,
                    // from other failures, which the outer catch hides.
                    try
                    {
                        using (MailMessage msg = new MailMessage())
                        {
                            // The display name is optional; without one the address alone is used.
                            if (!string.IsNullOrEmpty(smtpConfig.FromName))
                            {
                                msg.From = new MailAddress(smtpConfig.FromEmail, smtpConfig.FromName);
                            }
                            else
                            {
                                msg.From = new MailAddress(smtpConfig.FromEmail);
                            }
                            // The test message goes to the sender address itself, so delivery can
                            // be checked in that mailbox.
                            msg.To.Add(smtpConfig.FromEmail);
                            msg.Subject = AppSettingResource.SmtpTestEmailSubjectLine;
                            msg.Body = AppSettingResource.SmtpTestEmailBodyText;
                            msg.IsBodyHtml = false;

                            // The port is parsed with the invariant culture. If UseEmail was
                            // false, it never passed the range check, and a non-numeric value
                            // throws here into the inner catch.
                            using (SmtpClient sc = new SmtpClient(smtpConfig.Host, int.Parse(smtpConfig.Port, CultureInfo.InvariantCulture)))
                            {
                                if (smtpConfig.UseCredentials)
                                {
                                    // Credentials are attached only when UseCredentials is set;
                                    // otherwise the client sends without them.
                                    sc.Credentials = new NetworkCredential(smtpConfig.UserName, smtpConfig.Password);
                                }
                                // The timeout is in milliseconds, so 300000 gives five minutes
                                // before Send gives up.
                                sc.Timeout = 300000;
                                sc.Send(msg);
                            }
                        }
                        result = true;
                    }
                    catch (Exception exc)
                    {
                        // The log records the connection settings, user name and exception
                        // details, but not the password.
                        this._logService.LogError(String.Format("FromEmail: {0}, FromName: {1}, Host: {2}, Port: {3}, UserCredentials: {4}, UserName: {5}, Exception: {6}, StackTrace: {7}",
                            smtpConfig.FromEmail,
                            smtpConfig.FromName,
                            smtpConfig.Host,
                            smtpConfig.Port,
                            smtpConfig.UseCredentials,
                            smtpConfig.UserName,
                            exc.Message,
                            exc.StackTrace));
                        result = false;
                    }


                    if (!result)
                    {
                        // A send failure returns ERROR with no message, so the client cannot tell
                        // why it failed.
                        return Json(new { status = "ERROR" }, "text/html");
                    }

                    return Json(new { status = "OK" }, "text/html");
                }

                return Json(new { status = "ERROR" }, "text/html");
            }
            catch
            {
                return Json(new { status = "ERROR" }, "text/html");
            }
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public JsonResult CreateMediaFolder(MediaFolder mediaFolder)
        {
            try
            {
                string message = string.Empty;
                IRequestContext context = GetCurrentRequestContext(null, "Index", "AppSetting", "Options");
                // TryCreateMediaFolder returns whether the folder was created and fills message by
                // ref with the reason when it was not.
                bool created = _mediaFolderManager.TryCreateMediaFolder(context, mediaFolder, ref message);
                if (created)
                {
                    return Json(new { status = "OK" }, "text/html");
                }
                else
                {
                    return Json(new { status = "ERROR", message = message }, "text/html");
                }
            }
            catch (Exception ex)
            {
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), mediaFolder);
                return Json(new { status = "ERROR", message = ex.Message }, "text/html");
            }
        }

        [ValidateAntiForgeryToken]
        [HttpPost]
        public JsonResult DeleteMediaFolderById(long id)
        {
            try
            {
                IRequestContext context = GetCurrentRequestContext(null, "Index", "AppSetting", "Options");

                if (_mediaFolderManager.DeleteMediaFolderById(context, id))
                {
                    return Json(new { status = "OK" }, "text/html");
                }
                // A false result from the manager maps to the fixed resource message, while an
                // exception below returns its own text.
                return Json(new { status = "ERROR", message = AppSettingResource.DeleteMediaFolderError }, "text/html");
            }
            catch (Exception ex)
            {
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), id);
                return Json(new { status = "ERROR", message = ex.Message }, "text/html");
            }
        }

        [HttpGet]
        public JsonResult GetMediaFolders(string path, int folder)
        {
            // The integer is cast to FolderType without a range check, which C# allows for any int
            // value.
            var folderList = _mediaFolderManager.GetDirectory(path, (FolderType)folder);
            return Json(folderList, JsonRequestBehavior.AllowGet);
        }

        [ValidateAntiForgeryToken]
        [HttpPost]
        public JsonResult CreateFolder(string path, string newFolderName, int folder)
        {
            // A successful create returns OK with an empty message; a false result returns the
            // resource error. Exceptions are not caught here.
            if (_mediaFolderManager.CreatePhysicalFolder(newFolderName, path, (FolderType)folder))
            {
                return Json(new { status = "OK", message = "" }, "text/html", JsonRequestBehavior.AllowGet);
            }
            return Json(new { status = "ERROR", message = AppSettingResource.CreateFolderErrorMessage }, "text/html");
        }

        #region Helper Methods

        /// <summary>
        /// Checks run only when UseEmail is set, in the order host, port, user name, then sender
        /// address. The first failure sets the message and ends the chain.
        /// </summary>
        private bool ValidateSmtpConfig(SmtpConfig config, out string message)
        {
            bool result = true;
            message = string.Empty;

            if (config.UseEmail)
            {
                // The pattern accepts decimal ports from 0 to 65535. Any one to four digits match,
                // including "0080". "65535" matches through the 6553[0-5] branch, but "65536"
                // matches no branch. A null port is treated as empty, which fails.
                Match match = Regex.Match(config.Port ?? String.Empty, @"^([0-9]{1,4}|[1-5][0-9]{4}|6[0-4][0-9]{3}|65[0-4][0-9]{2}|655[0-2][0-9]|6553[0-5])$", RegexOptions.IgnoreCase); if (string.IsNullOrEmpty(config.Host) || string.IsNullOrWhiteSpace(config.Host))
                {
                    message = SmtpConfigController.ErrorMessageHostMissing;
                    result = false;
                }
                else if (!match.Success)
                {
                    message = SmtpConfigController.ErrorMessagePortRange;
                    result = false;
                }
                else if (config.UseCredentials && string.IsNullOrEmpty(config.UserName))
                {
                    message = SmtpConfigController.ErrorMessageUserName;
                    result = false;
                }
                else if (string.IsNullOrEmpty(config.FromEmail) || string.IsNullOrWhiteSpace(config.FromEmail))
                {
                    message = SmtpConfigController.ErrorMessageFromEmail;
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Unlike the SMTP check, every test runs even after a failure, so message ends up holding
        /// the text of the last failing check. For example, a blank host together with port "70000"
        /// reports the port-range message.
        /// </summary>
        private bool ValidateDataPipeConfig(DataPipeConfig config, out string message)
        {
            bool result = true;
            message = string.Empty;

            // With UseDataPipe off, the config passes whatever its other fields contain.
            if (config.UseDataPipe)
            {
                if (string.IsNullOrEmpty(config.ClientIdentifier) || string.IsNullOrWhiteSpace(config.ClientIdentifier))
                {
                    message = Resources.DataPipeConfigResource.ValidationClientIdentifierRequired;
                    result = false;
                }
                if (string.IsNullOrEmpty(config.Host) || string.IsNullOrWhiteSpace(config.Host))
                {
                    message = Resources.DataPipeConfigResource.ValidationHostRequired;
                    result = false;
                }

                // This uses the same 0–65535 pattern as the SMTP check, but applies it to Port
                // directly with no null fallback.
                Match match = Regex.Match(config.Port, @"^([0-9]{1,4}|[1-5][0-9]{4}|6[0-4][0-9]{3}|65[0-4][0-9]{2}|655[0-2][0-9]|6553[0-5])$", RegexOptions.IgnoreCase);
                if (!match.Success)
                {
                    message = Resources.DataPipeConfigResource.ValidationPortRange;
                    result = false;
                }


                // The secondary host and port are checked only when UseSecondary is set.
                if (config.UseSecondary)
                {
                    if (string.IsNullOrEmpty(config.SecondaryHost) || string.IsNullOrWhiteSpace(config.SecondaryHost))
                    {
                        message = Resources.DataPipeConfigResource.ValidationSecondaryHostRequired;
                        result = false;
                    }
                }

                if (config.UseSecondary)
                {
                    // A missing secondary port gets the same range message as an out-of-range one.
                    if (string.IsNullOrEmpty(config.SecondaryPort))
                    {
                        message = Resources.DataPipeConfigResource.ValidationSecondaryPortRange;
                        result = false;
                    }
                    else
                    {
                        Match matchSecondary = Regex.Match(config.SecondaryPort, @"^([0-9]{1,4}|[1-5][0-9]{4}|6[0-4][0-9]{3}|65[0-4][0-9]{2}|655[0-2][0-9]|6553[0-5])$", RegexOptions.IgnoreCase);
                        if (config.UseSecondary && !matchSecondary.Success)
                        {
                            message = Resources.DataPipeConfigResource.ValidationSecondaryPortRange;
                            result = false;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Only a null link is rejected. An empty string passes here and then fails when SaveRss
        /// builds the Uri.
        /// </summary>
        private bool ValidateRssFeed(RssConfigModel rssFeed, out string message)
        {
            bool result = true;
            message = string.Empty;

            if (rssFeed.FeedLink == null)
            {
                message = RssFeedResource.ValidationFeedLinkRequired;
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Loads all four stored configurations and turns them into the view model for Index.
        /// </summary>
        private AppSettingCollection GetCurrentSettings()
        {
            DataPipeConfig dataPipeConfig = _dataPipeManager.GetDataPipeConfig();
            SmtpConfig smtpConfig = _smtpManager.GetSmtpConfig();
            RssFeed rssFeed = _rssFeedManager.GetNewsRssFeedSetting();
            Branding brandConfig = _brandingManager.GetBrandingLogo();

            // The password is cleared so the stored value is never rendered into the page.
            if (smtpConfig != null)
            {
                smtpConfig.Password = string.Empty;
            }

            // When no data pipe config is stored, the form is prefilled with the machine name for
            // every host field and "9091" for both ports, with the secondary connection off.
            if (dataPipeConfig == null)
            {
                dataPipeConfig = new DataPipeConfig() { UseDataPipe = false };
                dataPipeConfig = new DataPipeConfig();
                dataPipeConfig.ClientIdentifier = Environment.MachineName;
                dataPipeConfig.Host = Environment.MachineName;
                dataPipeConfig.Port = "9091";
                dataPipeConfig.UseSecondary = false;
                dataPipeConfig.SecondaryHost = Environment.MachineName;
                dataPipeConfig.SecondaryPort = "9091";
            }

            // The SMTP and branding sections fall back to empty objects. The RSS section reads
            // rssFeed.FeedLink directly, so the feed manager must return a feed with a link.
            return new AppSettingCollection
            {
                DataPipeConfig = dataPipeConfig,
                SmtpConfig = smtpConfig ?? new SmtpConfig(),
                RssFeed = new RssConfigModel
                {
                    FeedLink = rssFeed.FeedLink.ToString(),
                    FeedTitle = rssFeed.FeedTitle,
                } ?? new RssConfigModel(),
                Branding = brandConfig ?? new Branding()
            };
        }

        /// <summary>
        /// Reads the whole upload into a byte array and disposes the upload's stream when done.
        /// </summary>
        private static byte[] ConvertUploadToByteArray(BrandConfigModel brandModel)
        {
            byte[] bytes;

            using (Stream inputStream = brandModel.BrandingLogoUpload.InputStream)
            {
                // A MemoryStream is used as it is, and ToArray returns its full contents whatever
                // its position. Any other stream is copied from its current position into a new
                // MemoryStream.
                MemoryStream memoryStream = inputStream as MemoryStream;
                if (memoryStream == null)
                {
                    memoryStream = new MemoryStream();
                    inputStream.CopyTo(memoryStream);
                }
                bytes = memoryStream.ToArray();
            }

            return bytes;
        }

        /// <summary>
        /// The name is a 32-digit hex GUID with no hyphens plus the lowercased original extension,
        /// so "Logo.PNG" becomes something like "3f2a…9c.png".
        /// </summary>
        private static string GenerateUploadedFileName(BrandConfigModel brandModel)
        {
            string filename = string.Format(
                                    "{0}{1}",
                                    Guid.NewGuid().ToString("N"),
                                    Path.GetExtension(brandModel.BrandingLogoUpload.FileName).ToLowerInvariant());

            return filename;
        }

        #endregion
    }
}

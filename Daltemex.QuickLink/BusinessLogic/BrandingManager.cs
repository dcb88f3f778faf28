/*
 * Reads and saves the site logo. The logo's file name is kept in the application settings and its
 * bytes in Content/Branding under the application's base folder. Saving writes the file first,
 * then records its name in the settings, then writes an audit entry from the previous name to the
 * new one. A failure while saving is logged with the request context and the branding, then
 * rethrown.
 */
using System;
using System.IO;
using System.Reflection;
using Daltemex.QuickLink.AuditLog.Interfaces;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Logging.Interfaces;

namespace Daltemex.QuickLink.BusinessLogic
{
    /// <summary>
    /// The site's logo: an image in the Content/Branding folder under the application's folder, named in
    /// the settings.
    /// </summary>
    public class BrandingManager : IBrandingManager
    {
        private readonly ILogService _logService;
        private readonly IAuditLogWriter _auditLog;
        private readonly IApplicationSettingRepository _applicationSettingRepository;

        /// <summary>
        /// Every dependency is required; a null one fails at construction rather than at first use.
        /// </summary>
        public BrandingManager(ILogService logService, IAuditLogWriter auditLog, IApplicationSettingRepository applicationSettingRepository)
        {
            if (logService == null) throw new ArgumentNullException("logService");
            if (auditLog == null) throw new ArgumentNullException("auditLog");
            if (applicationSettingRepository == null) throw new ArgumentNullException("applicationSettingRepository");

            _logService = logService;
            _auditLog = auditLog;
            _applicationSettingRepository = applicationSettingRepository;
        }

        public Branding GetBrandingLogo()
        {
            var branding = _applicationSettingRepository.GetBranding();
            // When no logo name is set, this returns null rather than a Branding with an empty
            // name, so callers must check for null.
            return string.IsNullOrEmpty(branding.LogoFileName) ? null : branding;
        }

        public bool SaveBrandingLogo(IRequestContext context, Branding branding, byte[] content)
        {
            if (context == null) throw new ArgumentNullException("context");
            if (branding == null) throw new ArgumentNullException("branding");
            if (content == null || content.Length == 0) throw new ArgumentException("The logo has no content.", "content");

            // Only the file-name part is kept, so "images/logo.png" becomes "logo.png" and the
            // file always lands directly in the Branding folder. A null or path-only name leaves
            // nothing and is rejected.
            var name = Path.GetFileName(branding.LogoFileName ?? string.Empty);
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("The logo must have a file name.", "branding");

            try
            {
                var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content", "Branding");
                // CreateDirectory does nothing when the folder already exists, so this is harmless
                // on every save after the first.
                Directory.CreateDirectory(folder);
                // A logo of the same name overwrites the existing file.
                File.WriteAllBytes(Path.Combine(folder, name), content);
                // The old name is read before the save so the audit entry can show the change from
                // old to new.
                var previous = _applicationSettingRepository.GetBranding().LogoFileName;
                // Only LogoFileName is set on the Branding that is saved. On false the method
                // returns without an audit entry.
                if (!_applicationSettingRepository.SaveBranding(new Branding { LogoFileName = name }))
                {
                    return false;
                }

                _auditLog.Write(context.UserName, AuditLogActionPerformed.Update, AuditLogSection.Options, "Branding", "Logo", previous, name);
                return true;
            }
            catch (Exception ex)
            {
                // The exception is logged with its inputs, and the bare throw keeps its original
                // stack trace for the caller.
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), context, branding);
                throw;
            }
        }
    }
}

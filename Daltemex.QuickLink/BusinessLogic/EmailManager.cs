/*
 * Reads and saves the site's SMTP settings through the application setting repository. A save
 * first reads the stored settings so that a blank password can carry over the stored value. It
 * then hands the settings to the repository and writes an audit entry only when the repository
 * reports success. Any exception is logged with the request context and rethrown.
 */
using System;
using Daltemex.QuickLink.AuditLog.Interfaces;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Logging.Interfaces;

namespace Daltemex.QuickLink.BusinessLogic
{
    /// <summary>
    /// The site's mail settings, as stored among the application settings; the password is stored
    /// encrypted, and an empty password keeps the stored one.
    /// </summary>
    public class EmailManager : ISmtpManager
    {
        private readonly ILogService _logService;
        private readonly IApplicationSettingRepository _applicationSettingRepository;
        private readonly IAuditLogWriter _auditLog;

        public EmailManager(ILogService logService, IApplicationSettingRepository applicationSettingRepository, IAuditLogWriter auditLog)
        {
            if (logService == null) throw new ArgumentNullException("logService");
            if (applicationSettingRepository == null) throw new ArgumentNullException("applicationSettingRepository");
            if (auditLog == null) throw new ArgumentNullException("auditLog");

            _logService = logService;
            _applicationSettingRepository = applicationSettingRepository;
            _auditLog = auditLog;
        }

        public SmtpConfig GetSmtpConfig()
        {
            return _applicationSettingRepository.GetSmtpConfig();
        }

        public bool SaveSmtpConfig(SmtpConfig smtpConfig, IRequestContext context)
        {
            if (smtpConfig == null) throw new ArgumentNullException("smtpConfig");
            if (context == null) throw new ArgumentNullException("context");

            try
            {
                // Read before the save: without it a blank password would overwrite the stored
                // one. When nothing is stored, the password becomes null.
                var stored = _applicationSettingRepository.GetSmtpConfig();
                // The caller's object is changed in place, so after the call its Password holds
                // the encrypted or stored value, not the text that was passed in.
                smtpConfig.Password = string.IsNullOrEmpty(smtpConfig.Password)
                    ? (stored == null ? null : stored.Password)
                    : new Cryptography.SmtpCryptoAdapter().Encrypt(smtpConfig.Password);

                // A refused save returns false with no audit entry.
                if (!_applicationSettingRepository.SaveSmtpConfig(smtpConfig))
                {
                    return false;
                }

                _auditLog.Write(context.UserName, AuditLogActionPerformed.Update, AuditLogSection.Options, "SMTP");
                return true;
            }
            catch (Exception ex)
            {
                _logService.LogError(ex, System.Reflection.MethodBase.GetCurrentMethod(), context);
                throw;
            }
        }
    }
}

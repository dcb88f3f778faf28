using System;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Logging.Interfaces;

namespace Daltemex.QuickLink.BusinessLogic
{
    /// <summary>
    /// The site's mail settings, as stored among the application settings.
    /// </summary>
    public class EmailManager : ISmtpManager
    {
        private readonly ILogService _logService;
        private readonly IApplicationSettingRepository _applicationSettingRepository;

        public EmailManager(ILogService logService, IApplicationSettingRepository applicationSettingRepository)
        {
            if (logService == null) throw new ArgumentNullException("logService");
            if (applicationSettingRepository == null) throw new ArgumentNullException("applicationSettingRepository");

            _logService = logService;
            _applicationSettingRepository = applicationSettingRepository;
        }

        public SmtpConfig GetSmtpConfig()
        {
            return _applicationSettingRepository.GetSmtpConfig();
        }
    }
}

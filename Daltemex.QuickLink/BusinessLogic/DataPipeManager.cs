/*
 * Reads and saves the data pipe settings, and applies the cell values of one zone.
 * AddContentDataPipe checks that the zone exists, that the user may update it and that every
 * value's mapping belongs to it. It then either stores all the values under one shared pending
 * approval and notifies the approvers, or passes them to Send. Send reads each cell's old value,
 * writes the new one and audits the change. GetFriendlyCellName gives the cell names shown in
 * notifications and audit entries.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Daltemex.QuickLink.AuditLog.Interfaces;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.DataPipe;
using Daltemex.QuickLink.DataPipe.Model;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.Notification;
using Daltemex.QuickLink.Permission.Interfaces;

namespace Daltemex.QuickLink.BusinessLogic
{
    /// <summary>
    /// The data pipe settings, and the cell values of the text zones. A user may change the cells of a zone
    /// the user may update; a contributor's values in a zone that requires approval wait for it, the others
    /// are sent to the data pipe at once.
    /// </summary>
    public class DataPipeManager : IDataPipeManager
    {
        private readonly ILogService _logService;
        private readonly IAuditLogWriter _auditLog;
        private readonly IApplicationSettingRepository _applicationSettingRepository;
        private readonly IDataPipeRepository _dataPipeRepository;
        private readonly IZoneRepository _zoneRepository;
        private readonly IPendingApprovalRepository _pendingApprovalRepository;
        private readonly IPendingApprovalNotificationRepository _pendingApprovalNotificationRepository;
        private readonly IZonePermissionService _zonePermissionService;
        private readonly INotificationManager _notificationManager;
        private readonly IDataPipeClient _dataPipeClient;

        /// <summary>
        /// Every dependency is required and is checked at construction.
        /// </summary>
        public DataPipeManager(ILogService logService, IAuditLogWriter auditLog, IApplicationSettingRepository applicationSettingRepository,
            IDataPipeRepository dataPipeRepository, IZoneRepository zoneRepository, IPendingApprovalRepository pendingApprovalRepository,
            IPendingApprovalNotificationRepository pendingApprovalNotificationRepository, IZonePermissionService zonePermissionService,
            INotificationManager notificationManager, IDataPipeClient dataPipeClient)
        {
            if (logService == null) throw new ArgumentNullException("logService");
            if (auditLog == null) throw new ArgumentNullException("auditLog");
            if (applicationSettingRepository == null) throw new ArgumentNullException("applicationSettingRepository");
            if (dataPipeRepository == null) throw new ArgumentNullException("dataPipeRepository");
            if (zoneRepository == null) throw new ArgumentNullException("zoneRepository");
            if (pendingApprovalRepository == null) throw new ArgumentNullException("pendingApprovalRepository");
            if (pendingApprovalNotificationRepository == null) throw new ArgumentNullException("pendingApprovalNotificationRepository");
            if (zonePermissionService == null) throw new ArgumentNullException("zonePermissionService");
            if (notificationManager == null) throw new ArgumentNullException("notificationManager");
            if (dataPipeClient == null) throw new ArgumentNullException("dataPipeClient");

            _logService = logService;
            _auditLog = auditLog;
            _applicationSettingRepository = applicationSettingRepository;
            _dataPipeRepository = dataPipeRepository;
            _zoneRepository = zoneRepository;
            _pendingApprovalRepository = pendingApprovalRepository;
            _pendingApprovalNotificationRepository = pendingApprovalNotificationRepository;
            _zonePermissionService = zonePermissionService;
            _notificationManager = notificationManager;
            _dataPipeClient = dataPipeClient;
        }

        public DataPipeConfig GetDataPipeConfig()
        {
            return _applicationSettingRepository.GetDataPipeConfig();
        }

        public bool SaveDataPipeConfig(DataPipeConfig dataPipeConfig, IRequestContext context)
        {
            if (dataPipeConfig == null) throw new ArgumentNullException("dataPipeConfig");
            if (context == null) throw new ArgumentNullException("context");

            if (!_applicationSettingRepository.SaveDataPipeConfig(dataPipeConfig))
            {
                return false;
            }

            // The audit entry's new value is host and port joined by a colon, for example
            // "localhost:9000"; its old value is null.
            _auditLog.Write(context.UserName, AuditLogActionPerformed.Update, AuditLogSection.Options, "Data pipe", "Host", null, dataPipeConfig.Host + ":" + dataPipeConfig.Port);
            return true;
        }

        /// <summary>The values must be for cells of one zone.</summary>
        public bool AddContentDataPipe(IRequestContext context, IEnumerable<ContentDataPipe> contentDataPipes, out bool needsApproval)
        {
            if (context == null) throw new ArgumentNullException("context");
            if (contentDataPipes == null) throw new ArgumentNullException("contentDataPipes");

            needsApproval = false;
            // The sequence is read once into an array, so later passes and index-based pairing see
            // the same values.
            var values = contentDataPipes.ToArray();
            if (values.Length == 0)
            {
                // An empty batch returns false without throwing or logging.
                return false;
            }

            try
            {
                // The zone comes from the first value; the check below makes every other value
                // agree with it.
                var zone = _zoneRepository.GetZoneById(values[0].ZoneId);
                if (zone == null)
                {
                    throw new LayoutNotFoundException(string.Format(CultureInfo.InvariantCulture, "Zone {0} does not exist.", values[0].ZoneId));
                }

                // The permission check comes before any mapping lookup or storage.
                if (!_zonePermissionService.HasAccess(context, GroupPermissionType.Update, zone))
                {
                    throw new UnauthorizedAccessException("The user may not change the cells of zone " + zone.Name + ".");
                }

                // One mapping lookup per value, kept in the same order, so mappings[i] pairs with
                // values[i] in Send.
                var mappings = values.Select(v => _dataPipeRepository.GetZoneDataPipeMappingById(v.ZoneDataPipeMappingId)).ToArray();
                // One unknown mapping, one mapping of another zone or one value of another zone
                // rejects the whole batch before anything is stored or sent.
                if (mappings.Any(m => m == null || m.ZoneId != zone.Id) || values.Any(v => v.ZoneId != zone.Id))
                {
                    throw new ArgumentException("The values must be for cells of one zone.", "contentDataPipes");
                }

                // The same rule that holds back a contributor's content changes in an approval
                // zone applies here.
                needsApproval = ContentManager.NeedsApproval(context, zone);
                if (needsApproval)
                {
                    // A single approval, with no content item, covers every value in the batch.
                    var pendingApproval = _pendingApprovalRepository.AddPendingApproval(new PendingApproval
                    {
                        ZoneId = zone.Id,
                        ActionPerformed = ActionPerformed.Update,
                        CreatedBy = context.UserName,
                        CreatedByUniqueIdentifier = context.UniqueIdentifier,
                        CreatedDateTimeUtc = DateTime.UtcNow
                    });
                    foreach (var value in values)
                    {
                        // Each value is stored carrying the shared approval and is not sent to the
                        // data pipe.
                        value.PendingApproval = pendingApproval;
                        _dataPipeRepository.AddContentDataPipe(value);
                    }

                    var notification = _pendingApprovalNotificationRepository.AddPendingApprovalNotification(new PendingApprovalNotification
                    {
                        ZoneId = zone.Id,
                        AssetName = string.Join(", ", mappings.Select(GetFriendlyCellName)),
                        ActionPerformed = ActionPerformed.Update,
                        EditorActionPerformed = ChangeApprovalType.PendingApproval,
                        PendingApprovalCreatedBy = context.UserName,
                        CreatedByUniqueIdentifier = context.UniqueIdentifier,
                        Created = pendingApproval.CreatedDateTimeUtc
                    });
                    _notificationManager.SendApprovalChange(context, notification.Id);
                    // Waiting values are audited with null old and new values and the comment
                    // "Waiting for approval"; true here means stored, not sent.
                    _auditLog.Write(context.UserName, AuditLogActionPerformed.Update, AuditLogSection.Content, zone.Name, notification.AssetName, null, null, "Waiting for approval");
                    return true;
                }

                // Each value's PendingValue is sent in the same order as the mappings.
                return Send(context, zone, mappings, values.Select(v => v.PendingValue).ToArray());
            }
            catch (Exception ex)
            {
                // Failures, including the not-found, permission and argument exceptions above, are
                // logged with the values and rethrown.
                _logService.LogError(ex, MethodBase.GetCurrentMethod(), context, values);
                throw;
            }
        }

        public IEnumerable<ContentDataPipe> GetContentDataPipeByZoneDataPipeMappingId(long zoneDataPipeMappingId)
        {
            return _dataPipeRepository.GetContentDataPipeByZoneDataPipeMappingId(zoneDataPipeMappingId);
        }

        public string GetFriendlyCellName(ZoneDataPipeMapping mapping)
        {
            if (mapping == null) throw new ArgumentNullException("mapping");

            // A mapping's own name is used unless it is empty or just repeats the raw cell
            // location.
            if (!string.IsNullOrEmpty(mapping.Name) && mapping.Name != mapping.CellLocation)
            {
                return mapping.Name;
            }

            // Otherwise the location is read in the data pipe's form and written out in the form
            // shown to users.
            var cell = new DataPipeCell(mapping.CellLocation, CellLocationType.DataPipeCellLocation);
            return cell.ToString(CellLocationType.UserInterfaceCellLocation);
        }

        /// <summary>Sends the values of the cells to the data pipe; false when one was not sent.</summary>
        internal bool Send(IRequestContext context, Zone zone, IList<ZoneDataPipeMapping> mappings, IList<string> values)
        {
            // Stops at the first cell that fails and returns false. For example, with three cells
            // where the second fails, the first stays updated and audited, and the third is never
            // tried.
            for (var i = 0; i < mappings.Count; i++)
            {
                // The old value is read before the update so the audit entry can show the change
                // from old to new.
                var old = _dataPipeClient.GetCellValue(mappings[i].CellLocation);
                if (!_dataPipeClient.UpdateCell(mappings[i].CellLocation, values[i]))
                {
                    return false;
                }

                _auditLog.Write(context.UserName, AuditLogActionPerformed.Update, AuditLogSection.Content, zone.Name, GetFriendlyCellName(mappings[i]), old, values[i]);
            }

            return true;
        }
    }
}

/*
 * Runs one notification by matching its NotificationType to a notifier interface resolved from the
 * Unity container, then calling that notifier's BuildEmail with arguments read by fixed key names
 * from the Parameters dictionary. The constructor stores the container, dictionary and type, and
 * PerformTaskAsync then picks one private Invoke method for that type. Each Invoke method resolves
 * its notifier when the task runs, not when it is built, so the container registrations only need
 * to exist at that point. All work is synchronous and its result comes back in an already
 * completed Task.
 */
using Daltemex.QuickLink.Notification.Interfaces;
using Daltemex.QuickLink.DataObjects;
using System;
using Unity;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Daltemex.QuickLink.Notification
{
    public class NotificationTask : INotificationTask
    {
        /// <summary>
        /// Set once in the constructor and used by every Invoke method to resolve its notifier.
        /// </summary>
        private IUnityContainer _container;

        public NotificationTask(IUnityContainer container,
            Dictionary<string, object> parameters,
            NotificationType notificationType)
        {
            // Both checks are needed because every Invoke path uses the container and reads from
            // the dictionary.
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            Parameters = parameters;
            NotificationType = notificationType;
            _container = container;
        }

        /// <summary>
        /// The expected keys depend on the type: for example, OptionChange reads "context" plus
        /// four bool flags, while ZoneChange reads seven entries. The private setter fixes which
        /// dictionary is used, but whoever holds it can still change its contents.
        /// </summary>
        public Dictionary<string, object> Parameters { get; private set; }

        public NotificationType NotificationType { get; private set; }

        /// <summary>
        /// The chosen notifier runs on the calling thread, and its bool result is wrapped with
        /// Task.FromResult. A type with no matching branch returns false without resolving
        /// anything.
        /// </summary>
        public Task<bool> PerformTaskAsync()
        {
            // Exceptions from resolving a notifier, reading parameters or building the email are
            // caught here, so the caller receives a completed task rather than a faulted one.
            try
            {
                if (NotificationType == NotificationType.AuditLogChange)
                {
                    return Task.FromResult(InvokeAuditLogChange());
                }
                else if (NotificationType == NotificationType.OptionChange)
                {
                    return Task.FromResult(InvokeOptionChange());
                }
                else if (NotificationType == NotificationType.ApprovalChange)
                {
                    return Task.FromResult(InvokeApprovalChange());
                }
                else if (NotificationType == NotificationType.ZoneChange)
                {
                    return Task.FromResult(InvokeZoneChange());
                }
                else if (NotificationType == NotificationType.LayoutChange)
                {
                    return Task.FromResult(InvokeLayoutChange());
                }
                else if (NotificationType == NotificationType.PermissionChange)
                {
                    return Task.FromResult(InvokePermissionChange());
                }

                return Task.FromResult(false);
            }
            catch (Exception ex)
            {
                return Task.FromResult(ex.Equals(""));
            }
        }

        private bool InvokeAuditLogChange()
        {
            // Whether this returns a new instance or a shared one depends on how the interface is
            // registered in the container.
            var auditLogNotifier = _container.Resolve<IAuditLogNotifier>();

            // The arguments must follow the notifier's BuildEmail parameter order; purgeAll and
            // the date range are passed on unchanged.
            return auditLogNotifier.BuildEmail(
                Parameters.Get<IRequestContext>("context"),
                Parameters.Get<bool>("purgeAll"),
                Parameters.Get<DateTime>("dateFrom"),
                Parameters.Get<DateTime>("dateTo"));
        }

        private bool InvokeOptionChange()
        {
            var optionChangeNotifier = _container.Resolve<IOptionChangeNotifier>();

            return optionChangeNotifier.BuildEmail(
                Parameters.Get<IRequestContext>("context"),
                Parameters.Get<bool>("dataPipeConfigModified"),
                Parameters.Get<bool>("smtpConfigModified"),
                Parameters.Get<bool>("rssFeedModified"),
                Parameters.Get<bool>("brandingModified"));
        }

        private bool InvokeApprovalChange()
        {
            var approvalChangeNotifier = _container.Resolve<IApprovalChangeNotifier>();

            return approvalChangeNotifier.BuildEmail(
                Parameters.Get<IRequestContext>("context"),
                Parameters.Get<long>("pendingApprovalNotificationId"));
        }

        private bool InvokeZoneChange()
        {
            var zoneChangeNotifier = _container.Resolve<IZoneChangeNotifier>();

            // The separate id and name values and the full "zone" object are all read, so whoever
            // builds the dictionary must supply all seven keys for this type.
            return zoneChangeNotifier.BuildEmail(
                Parameters.Get<IRequestContext>("context"),
                Parameters.Get<long>("zoneId"),
                Parameters.Get<string>("zoneName"),
                Parameters.Get<long>("layoutId"),
                Parameters.Get<string>("layoutName"),
                Parameters.Get<ActionPerformed>("actionPerformed"),
                Parameters.Get<Zone>("zone"));
        }

        private bool InvokeLayoutChange()
        { 
            var layoutChangeNotifier = _container.Resolve<ILayoutChangeNotifier>();

            return layoutChangeNotifier.BuildEmail(
                Parameters.Get<IRequestContext>("context"),
                Parameters.Get<long>("layoutId"),
                Parameters.Get<string>("layoutName"),
                Parameters.Get<ActionPerformed>("actionPerformed"));
        }

        private bool InvokePermissionChange()
        {
            var permissionChangeNotifier = _container.Resolve<IPermissionChangeNotifier>();

            // Two Zone values are passed, read from "currentZone" and "changedZone" in that order.
            return permissionChangeNotifier.BuildEmail(
                Parameters.Get<IRequestContext>("context"),
                Parameters.Get<Zone>("currentZone"),
                Parameters.Get<Zone>("changedZone"));
        }
    }
}

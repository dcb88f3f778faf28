/*
 * Creates or opens named system-wide wait handles: a semaphore with a single slot, or a mutex
 * requested as owned by the caller. Once the handle is obtained, the named object is opened a
 * second time to add a rule letting everyone Synchronize, and the resulting access rules are
 * traced. A failure while creating is traced and gives null, while a failure while adjusting
 * permissions is traced and ignored, so the handle is still returned.
 */
using System;
using System.Threading;

namespace Daltemex.Common.ApplicationSignaling
{
    public static class ApplicationSignalingFactory
    {
        public static Semaphore BuildApplicationCommandSignalingSemaphore(string applicationSignalingName)
        {
            try
            {
                bool createdNew;
                // With both counts at 1, a new semaphore starts with its one slot free; if the
                // name already exists, createdNew is false and the existing object keeps its
                // current count, since the counts apply only on creation.
                var held = new Semaphore(initialCount: 1, maximumCount: 1, name: applicationSignalingName, createdNew: out createdNew);
                if (createdNew)
                {
                    System.Diagnostics.Trace.TraceInformation("New Semaphore {0} was created", applicationSignalingName);
                }
                else
                {
                    System.Diagnostics.Trace.TraceInformation("Old Semaphore {0} was found", applicationSignalingName);
                }
                // Permissions are adjusted on every call, whether the semaphore was just created
                // or already existed.
                AdjustSemaphoreSecurityPermissions(applicationSignalingName);
                return held;
            }
            catch (WaitHandleCannotBeOpenedException ex)
            {
                // This is handled the same as the general case below: the exception is traced,
                // then null is returned.
                System.Diagnostics.Trace.TraceError("{0}", ex);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError("{0}", ex);
            }
            // Callers get null on any failure, so they must check it before waiting on or
            // releasing the handle.
            return null;
        }

        public static Mutex BuildApplicationCommandSignalingMutex(string applicationSignalingMutexName)
        {
            try
            {
                bool createdNew;
                // initiallyOwned gives this thread ownership only if the mutex is newly created;
                // if it already existed, a Mutex is still returned but is not owned, and
                // createdNew is the only sign of which case happened.
                var held = new Mutex(initiallyOwned: true, name: applicationSignalingMutexName, createdNew: out createdNew);
                if (createdNew)
                {
                    System.Diagnostics.Trace.TraceInformation("New mutex {0} was created", applicationSignalingMutexName);
                }
                else
                {
                    System.Diagnostics.Trace.TraceInformation("Old mutex {0} was found", applicationSignalingMutexName);
                }
                AdjustMutexSecurityPermissions(applicationSignalingMutexName);
                return held;
            }
            catch (WaitHandleCannotBeOpenedException ex)
            {
                System.Diagnostics.Trace.TraceError("{0}", ex);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError("{0}", ex);
            }
            return null;
        }

        /// <summary>
        /// If the mutex exists, adjust its security as required.
        /// </summary>
        /// <param name="applicationSignalingMutexName"></param>
        private static void AdjustMutexSecurityPermissions(string applicationSignalingMutexName)
        {
            try
            {
                // Only ReadPermissions and ChangePermissions are requested, the rights needed to
                // read and rewrite the access list; if opening fails, the exception is traced
                // below and nothing changes.
                var existingMutex = System.Threading.Mutex.OpenExisting(applicationSignalingMutexName, System.Security.AccessControl.MutexRights.ReadPermissions | System.Security.AccessControl.MutexRights.ChangePermissions);
                System.Security.AccessControl.MutexSecurity mutextSecurity = existingMutex.GetAccessControl();
                // WorldSid is the well-known Everyone group, so the added rule lets any account
                // wait on the mutex.
                System.Security.Principal.SecurityIdentifier world = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null);
                System.Security.AccessControl.MutexAccessRule accessRule = new System.Security.AccessControl.MutexAccessRule(world, System.Security.AccessControl.MutexRights.Synchronize, System.Security.AccessControl.AccessControlType.Allow);
                mutextSecurity.AddAccessRule(accessRule);
                // Until SetAccessControl writes it back, the added rule exists only in the
                // in-memory security copy.
                existingMutex.SetAccessControl(mutextSecurity);
                ShowSecurity(mutextSecurity);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError("{0}", ex);
            }
        }

        /// <summary>
        /// Show the access control (security) of a mutex.
        /// </summary>
        /// <param name="security"></param>
        private static void ShowSecurity(System.Security.AccessControl.MutexSecurity security)
        {
            System.Diagnostics.Trace.TraceInformation("Current access rules:");
            // The two true arguments include both explicit and inherited rules, and each identity
            // is translated to an account name for the log.
            foreach (System.Security.AccessControl.MutexAccessRule rule in security.GetAccessRules(true, true, typeof(System.Security.Principal.NTAccount)))
            {
                System.Diagnostics.Trace.TraceInformation("\tUser: {0}", rule.IdentityReference);
                System.Diagnostics.Trace.TraceInformation("\tType: {0}", rule.AccessControlType);
                System.Diagnostics.Trace.TraceInformation("\tRights: {0}", rule.MutexRights);
            }
        }

        /// <summary>
        /// If the semaphore exists, adjust its security as required.
        /// </summary>
        /// <param name="applicationSignalingMutexName"></param>
        private static void AdjustSemaphoreSecurityPermissions(string applicationSignalingMutexName)
        {
            try
            {
                // This mirrors the mutex routine: the same two rights are requested, and an
                // Everyone Synchronize rule is added and written back.
                var existingSemaphore = Semaphore.OpenExisting(applicationSignalingMutexName, System.Security.AccessControl.SemaphoreRights.ReadPermissions | System.Security.AccessControl.SemaphoreRights.ChangePermissions);
                System.Security.AccessControl.SemaphoreSecurity semaphoreSecurity = existingSemaphore.GetAccessControl();
                System.Security.Principal.SecurityIdentifier world = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null);
                System.Security.AccessControl.SemaphoreAccessRule accessRule = new System.Security.AccessControl.SemaphoreAccessRule(world, System.Security.AccessControl.SemaphoreRights.Synchronize, System.Security.AccessControl.AccessControlType.Allow);
                semaphoreSecurity.AddAccessRule(accessRule);
                existingSemaphore.SetAccessControl(semaphoreSecurity);
                ShowSecurity(semaphoreSecurity);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError("{0}", ex);
            }
        }

        /// <summary>
        /// Show the access control (security) of a semaphore.
        /// </summary>
        /// <param name="security"></param>
        private static void ShowSecurity(System.Security.AccessControl.SemaphoreSecurity security)
        {
            System.Diagnostics.Trace.TraceInformation("Current access rules:");
            // The listing matches the mutex overload but reports SemaphoreRights for each rule.
            foreach (System.Security.AccessControl.SemaphoreAccessRule rule in security.GetAccessRules(true, true, typeof(System.Security.Principal.NTAccount)))
            {
                System.Diagnostics.Trace.TraceInformation("\tUser: {0}", rule.IdentityReference);
                System.Diagnostics.Trace.TraceInformation("\tType: {0}", rule.AccessControlType);
                System.Diagnostics.Trace.TraceInformation("\tRights: {0}", rule.SemaphoreRights);
            }
        }
    }
}

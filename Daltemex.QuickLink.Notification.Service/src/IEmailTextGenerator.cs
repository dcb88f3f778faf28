/*
 * Declares the builders of notice texts. Every method hands back both subject and body through two
 * out parameters instead of a return value, so one call fills both. The inputs differ by notice:
 * names as strings, links as Uri or as a string, dates, flags and the action performed.
 */
using System;
using System.Collections.Generic;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.Notification.Service
{
    /// <summary>
    /// Subjects and HTML bodies of the notices.
    /// </summary>
    public interface IEmailTextGenerator
    {
        void GenerateAuditLogPurgeText(string userName, Uri url, bool purgeAll, DateTime fromDate, DateTime toDate, out string subject, out string body);

        /// <summary>
        /// The four flags tell apart which option groups the text is about; any mix of them may be
        /// passed.
        /// </summary>
        void GenerateOptionChangeText(string userName, Uri url, bool dataPipeConfigModified, bool smtpConfigModified, bool rssFeedModified, bool brandingModified, out string subject, out string body);

        /// <summary>
        /// Of the three approval texts only this one takes the action performed, and only the
        /// rejected text takes a reason.
        /// </summary>
        void GenerateApprovalRequiredText(string zoneName, string contributedBy, string assetName, string zoneLink, DateTime dateCreated, ActionPerformed actionPerformed, out string subject, out string body);

        void GenerateChangeAcceptedText(string zoneName, string acceptedBy, string assetName, string zoneLink, DateTime dateCreated, out string subject, out string body);

        void GenerateChangeRejectedText(string zoneName, string acceptedBy, string assetName, string zoneLink, DateTime dateCreated, string reason, out string subject, out string body);

        void GenerateZoneChangeText(string userName, string zoneName, string layoutName, ActionPerformed actionPerformed, Uri url, Zone zone, out string subject, out string body);

        void GenerateLayoutChangeText(string userName, string layoutName, ActionPerformed actionPerformed, out string subject, out string body);

        void GeneratePermissionPersonalTextForRevokedAccess(string userName, string zoneName, string layoutName, out string subject, out string body);

        void GeneratePermissionPersonalTextForGrantedAccess(string userName, Uri url, string zoneName, string layoutName, out string subject, out string body);

        /// <summary>
        /// The general permission text takes the added and removed user names as sequences, where
        /// the personal texts each take one user name.
        /// </summary>
        void GeneratePermissionGeneralText(string userName, Uri url, IEnumerable<string> addedUsers, IEnumerable<string> removedUsers, string zoneName, string layoutName, out string subject, out string body);

        /// <summary>
        /// The bool says whether upload access is held.
        /// </summary>
        void GeneratePermissionPersonalTextForZonePermissionChange(string userName, Uri url, bool hasUploadAccess, string zoneName, string layoutName, out string subject, out string body);
    }
}

using System;
using System.Globalization;
using System.Net;
using System.Text;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Resources;

namespace Daltemex.QuickLink.Notification.Service
{
    /// <summary>
    /// Email text provider.
    /// </summary>
    public class EmailTextGenerator : IEmailTextGenerator
    {
        /// <summary>
        /// Every date placed in a message uses this one format, always with the invariant culture,
        /// so the text does not change with the server's regional settings.
        /// </summary>
        private const string DATE_FORMAT = "yyyy-MM-dd HH:mm:sss";

        /// <summary>
        /// Generates audit log purge description for email.
        /// </summary>
        /// <param name="userName">The user name who made audit log purge.</param>
        /// <param name="url">AVS URL.</param>
        /// <param name="purgeAll">A value indicating whether all audit log was purged or not.</param>
        /// <param name="fromDate">Start date of log purge.</param>
        /// <param name="toDate">End date of log purge.</param>
        /// <param name="subject">Email subject.</param>
        /// <param name="body">Email body.</param>
        public void GenerateAuditLogPurgeText(string userName, Uri url, bool purgeAll, DateTime fromDate, DateTime toDate, out string subject, out string body)
        {
            // The URL is read through ToString below, so a null is rejected before any template
            // work starts.
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }

            StringBuilder sb;
            // The purge-all template carries no date range, so fromDate and toDate are only used
            // in the range branch and are ignored when purgeAll is true.
            if (purgeAll)
            {
                sb = new StringBuilder(ApprovalChangeEmail.AuditLogPurgeAllBody);
            }
            else
            {
                sb = new StringBuilder(ApprovalChangeEmail.AuditLogPurgeByRangeBody);
                sb.Replace("{DATEFROM}", fromDate.ToString(DATE_FORMAT, CultureInfo.InvariantCulture));
                sb.Replace("{DATETO}", toDate.ToString(DATE_FORMAT, CultureInfo.InvariantCulture));
            }

            // Caller values are HTML-encoded because the body is sent as HTML by the SMTP
            // provider. For example, a user name "A&B" ends up in the body as "A&amp;B".
            sb.Replace("{USERNAME}", WebUtility.HtmlEncode(userName));
            sb.Replace("{URL}", WebUtility.HtmlEncode(url.ToString()));
            // {DATE} is the moment the text is built, in UTC, not any of the supplied dates.
            sb.Replace("{DATE}", DateTime.UtcNow.ToString(DATE_FORMAT, CultureInfo.InvariantCulture));
            body = sb.ToString();
            subject = ApprovalChangeEmail.AuditLogPurgeSubject;
        }

        /// <summary>
        /// Generates admin options change description for email.
        /// </summary>
        /// <param name="userName">The user name who made admin options modication.</param>
        /// <param name="url">AVS URL.</param>
        /// <param name="dataPipeConfigModified">True value indicating that the datapipecofing was modified.</param>
        /// <param name="smtpConfigModified">True value indicating that the smtpconfig was modified.</param>
        /// <param name="rssFeedModified">True value indicating that the rssfeed was modified.</param>
        /// <param name="brandingModified">True value indicating that the branding was modified.</param>
        /// <param name="subject">Email subject.</param>
        /// <param name="body">Email body.</param>
        public void GenerateOptionChangeText(string userName, Uri url,
            bool dataPipeConfigModified, bool smtpConfigModified, bool rssFeedModified, bool brandingModified,
            out string subject, out string body)
        {
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }

            // The admin options template holds one placeholder for each section. Each one is
            // always replaced below, with either its section text or an empty string.
            var sb = new StringBuilder(ApprovalChangeEmail.OptionChangedBody);
            sb.Replace("{USERNAME}", WebUtility.HtmlEncode(userName));
            sb.Replace("{DATE}", DateTime.UtcNow.ToString(DATE_FORMAT, CultureInfo.InvariantCulture));
            sb.Replace("{URL}", WebUtility.HtmlEncode(url.ToString()));
            // A section that did not change is replaced with an empty string, so no raw token is
            // left in the body. Any mix of the four flags is allowed, including all false.
            sb.Replace("{DATAPIPE}", dataPipeConfigModified ? ApprovalChangeEmail.OptionChangedSectionDataPipe : string.Empty);
            sb.Replace("{SMTP}", smtpConfigModified ? ApprovalChangeEmail.OptionChangedSectionSmtp : string.Empty);
            sb.Replace("{RSS}", rssFeedModified ? ApprovalChangeEmail.OptionChangedSectionRss : string.Empty);
            sb.Replace("{BRANDING}", brandingModified ? ApprovalChangeEmail.OptionChangedSectionBrand : string.Empty);

            subject = ApprovalChangeEmail.OptionChangedSubject;
            body = sb.ToString();
        }

        /// <summary>
        /// Generates approval required mail body.
        /// </summary>
        /// <param name="zoneName">The zone name.</param>
        /// <param name="contributedBy">The user name who requested approval change.</param>
        /// <param name="assetName">Asset name.</param>
        /// <param name="zoneLink">Editor URL.</param>
        /// <param name="dateCreated">Date when approval was made.</param>
        /// <param name="actionPerformed">Indicates if it's add or delete action.</param>
        /// <param name="subject">Email subject.</param>
        /// <param name="body">Email body.</param>
        public void GenerateApprovalRequiredText(string zoneName, string contributedBy, string assetName, string zoneLink, DateTime dateCreated, ActionPerformed actionPerformed, out string subject, out string body)
        {
            // Null is checked before whitespace so callers get ArgumentNullException for a missing
            // value and ArgumentException for a blank one.
            if (zoneName == null)
            {
                throw new ArgumentNullException("zoneName");
            }

            if (String.IsNullOrWhiteSpace(zoneName))
            {
                throw new ArgumentException("Empty or whitespace.", "zoneName");
            }

            if (contributedBy == null)
            {
                throw new ArgumentNullException("contributedBy");
            }

            if (String.IsNullOrWhiteSpace(contributedBy))
            {
                throw new ArgumentException("Empty or whitespace.", "contributedBy");
            }

            if (assetName == null)
            {
                throw new ArgumentNullException("assetName");
            }

            if (String.IsNullOrWhiteSpace(assetName))
            {
                throw new ArgumentException("Empty or whitespace.", "assetName");
            }

            if (zoneLink == null)
            {
                throw new ArgumentNullException("zoneLink");
            }

            if (String.IsNullOrWhiteSpace(zoneLink))
            {
                throw new ArgumentException("Empty or whitespace.", "zoneLink");
            }

            // Out parameters must be set on every path. For any action other than Add or Delete,
            // such as Edit, subject and body stay empty, and the SMTP provider then logs and
            // returns false instead of sending.
            subject = String.Empty;
            body = String.Empty;

            // Only Add and Delete have approval templates.
            if (actionPerformed == ActionPerformed.Add)
            {
                GenerateAddApprovalRequiredText(zoneName, contributedBy, assetName, zoneLink, dateCreated, out subject, out body);
            }
            else if (actionPerformed == ActionPerformed.Delete)
            {
                GenerateDeleteApprovalRequiredText(zoneName, contributedBy, assetName, zoneLink, dateCreated, out subject, out body);
            }
        }

        /// <summary>
        /// Generates approval accepted notification mail body.
        /// </summary>
        /// <param name="zoneName">The zone name.</param>
        /// <param name="acceptedBy">The user name who accepted approval change.</param>
        /// <param name="assetName">Asset name.</param>
        /// <param name="zoneLink">Editor URL.</param>
        /// <param name="dateCreated">Date when approval was made.</param>
        /// <param name="subject">Email subject.</param>
        /// <param name="body">Email body.</param>
        public void GenerateChangeAcceptedText(string zoneName, string acceptedBy, string assetName, string zoneLink, DateTime dateCreated, out string subject, out string body)
        {
            // No argument checks here. dateCreated is the caller's approval date, unlike the
            // generators that stamp the current UTC time.
            var sb = new StringBuilder(ApprovalChangeEmail.ApprovedBody);
            sb.Replace("{ZONE-NAME}", WebUtility.HtmlEncode(zoneName));
            sb.Replace("{ACCEPTED-BY}", WebUtility.HtmlEncode(acceptedBy));
            sb.Replace("{ASSET-NAME}", WebUtility.HtmlEncode(assetName));
            sb.Replace("{URL}", WebUtility.HtmlEncode(zoneLink));
            sb.Replace("{DATE}", dateCreated.ToString(DATE_FORMAT, CultureInfo.InvariantCulture));

            body = sb.ToString();
            subject = ApprovalChangeEmail.ApprovedSubject;
        }

        /// <summary>
        /// Generates approval rejected notification mail body.
        /// </summary>
        /// <param name="zoneName">The zone name.</param>
        /// <param name="acceptedBy">The user name who rejected approval change.</param>
        /// <param name="assetName">Asset name.</param>
        /// <param name="zoneLink">Editor URL.</param>
        /// <param name="dateCreated">Date when approval was made.</param>
        /// <param name="reason">The reason why approval was rejected.</param>
        /// <param name="subject">Email subject.</param>
        /// <param name="body">Email body.</param>
        public void GenerateChangeRejectedText(string zoneName, string acceptedBy, string assetName, string zoneLink, DateTime dateCreated, string reason, out string subject, out string body)
        {
            var sb = new StringBuilder(ApprovalChangeEmail.RejectedBody);
            sb.Replace("{ZONE-NAME}", WebUtility.HtmlEncode(zoneName));
            // The rejected template reuses the {ACCEPTED-BY} placeholder, and the acceptedBy
            // argument is filled into it.
            sb.Replace("{ACCEPTED-BY}", WebUtility.HtmlEncode(acceptedBy));
            sb.Replace("{ASSET-NAME}", WebUtility.HtmlEncode(assetName));
            // The reason is free text from a user, so it is encoded like the names.
            sb.Replace("{REASON}", WebUtility.HtmlEncode(reason));
            sb.Replace("{URL}", WebUtility.HtmlEncode(zoneLink));
            sb.Replace("{DATE}", dateCreated.ToString(DATE_FORMAT, CultureInfo.InvariantCulture));

            body = sb.ToString();
            subject = ApprovalChangeEmail.RejectedSubject;
        }

        /// <summary>
        /// Generates zone change description for email.
        /// </summary>
        /// <param name="userName">The user name who made layout modification.</param>
        /// <param name="zoneName">The zone name.</param>
        /// <param name="layoutName">The name of layout.</param>
        /// <param name="actionPerformed">Indicates if it's add, edit or delete action.</param>
        /// <param name="url">Application URL.</param>
        /// <param name="zone">Zone object before modification.</param>
        /// <param name="subject">Email subject.</param>
        /// <param name="body">Email body.</param>
        public void GenerateZoneChangeText(string userName, string zoneName, string layoutName, ActionPerformed actionPerformed, Uri url, Zone zone, out string subject, out string body)
        {
            if (userName == null)
            {
                throw new ArgumentNullException("userName");
            }

            if (String.IsNullOrWhiteSpace(userName))
            {
                throw new ArgumentException("Empty or whitespace.", "userName");
            }

            if (zoneName == null)
            {
                throw new ArgumentNullException("zoneName");
            }

            if (String.IsNullOrWhiteSpace(zoneName))
            {
                throw new ArgumentException("Empty or whitespace.", "zoneName");
            }

            if (layoutName == null)
            {
                throw new ArgumentNullException("layoutName");
            }

            if (String.IsNullOrWhiteSpace(layoutName))
            {
                throw new ArgumentException("Empty or whitespace.", "layoutName");
            }

            if (url == null)
            {
                throw new ArgumentNullException("url");
            }

            // For Edit, zone must not be null, because its Name is read to detect a rename. For
            // any action outside Add, Edit and Delete, subject and body stay empty.
            subject = String.Empty;
            body = String.Empty;

            if (actionPerformed == ActionPerformed.Add)
            {
                GenerateAddZoneText(userName, layoutName, zoneName, url, out subject, out body);
            }
            else if (actionPerformed == ActionPerformed.Edit)
            {
                GenerateEditZoneText(userName, layoutName, zoneName, url, zone, out subject, out body);
            }
            else if (actionPerformed == ActionPerformed.Delete)
            {
                GenerateDeleteZoneText(userName, layoutName, zoneName, url, out subject, out body);
            }
        }

        /// <summary>
        /// Generates layout change description for email.
        /// </summary>
        /// <param name="userName">The user name who made layout modification.</param>
        /// <param name="layoutName">The name of layout.</param>
        /// <param name="actionPerformed">Indicates if it's add, edit or delete action.</param>
        /// <param name="subject">Email subject.</param>
        /// <param name="body">Email body.</param>
        public void GenerateLayoutChangeText(string userName, string layoutName, ActionPerformed actionPerformed, out string subject, out string body)
        {
            if (userName == null)
            {
                throw new ArgumentNullException("userName");
            }

            if (String.IsNullOrWhiteSpace(userName))
            {
                throw new ArgumentException("Empty or whitespace.", "userName");
            }

            if (layoutName == null)
            {
                throw new ArgumentNullException("layoutName");
            }

            if (String.IsNullOrWhiteSpace(layoutName))
            {
                throw new ArgumentException("Empty or whitespace.", "layoutName");
            }

            subject = String.Empty;
            body = String.Empty;

            if (actionPerformed == ActionPerformed.Add)
            {
                GenerateAddLayoutChangeText(userName, layoutName, out subject, out body);
            }
            else if (actionPerformed == ActionPerformed.Delete)
            {
                GenerateDeleteLayoutChangeText(userName, layoutName, out subject, out body);
            }
            else if (actionPerformed == ActionPerformed.Edit)
            {
                GenerateEditLayoutChangeText(userName, layoutName, out subject, out body);
            }
        }

        /// <summary>
        /// Generates approval required mail body.
        /// </summary>
        /// <param name="zoneName">The zone name.</param>
        /// <param name="contributedBy">The user name who requested approval change.</param>
        /// <param name="assetName">Asset name.</param>
        /// <param name="zoneLink">Editor URL.</param>
        /// <param name="dateCreated">Date when approval was made.</param>
        /// <param name="subject">Email subject.</param>
        /// <param name="body">Email body.</param>
        private void GenerateAddApprovalRequiredText(string zoneName, string contributedBy, string assetName, string zoneLink, DateTime dateCreated, out string subject, out string body)
        {
            var sb = new StringBuilder(ApprovalChangeEmail.ApprovalRequiredAddBody);
            sb.Replace("{ZONE-NAME}", WebUtility.HtmlEncode(zoneName));
            sb.Replace("{CONTRIBUTED-BY}", WebUtility.HtmlEncode(contributedBy));
            sb.Replace("{ASSET-NAME}", WebUtility.HtmlEncode(assetName));
            sb.Replace("{URL}", WebUtility.HtmlEncode(zoneLink));
            sb.Replace("{DATE}", dateCreated.ToString(DATE_FORMAT, CultureInfo.InvariantCulture));

            body = sb.ToString();
            subject = ApprovalChangeEmail.ApprovalRequiredAddSubject;
        }

        /// <summary>
        /// Generates approval required mail body.
        /// </summary>
        /// <param name="zoneName">The zone name.</param>
        /// <param name="contributedBy">The user name who requested approval change.</param>
        /// <param name="assetName">Asset name.</param>
        /// <param name="zoneLink">Editor URL.</param>
        /// <param name="dateCreated">Date when approval was made.</param>
        /// <param name="subject">Email subject.</param>
        /// <param name="body">Email body.</param>
        private void GenerateDeleteApprovalRequiredText(string zoneName, string contributedBy, string assetName, string zoneLink, DateTime dateCreated, out string subject, out string body)
        {
            var sb = new StringBuilder(ApprovalChangeEmail.ApprovalRequiredDeleteBody);
            sb.Replace("{ZONE-NAME}", WebUtility.HtmlEncode(zoneName));
            sb.Replace("{CONTRIBUTED-BY}", WebUtility.HtmlEncode(contributedBy));
            sb.Replace("{ASSET-NAME}", WebUtility.HtmlEncode(assetName));
            sb.Replace("{URL}", WebUtility.HtmlEncode(zoneLink));
            sb.Replace("{DATE}", dateCreated.ToString(DATE_FORMAT, CultureInfo.InvariantCulture));

            body = sb.ToString();
            subject = ApprovalChangeEmail.ApprovalRequiredDeleteSubject;
        }

        /// <summary>
        /// Generates zone add description for email.
        /// </summary>
        /// <param name="userName">The user name who made zone modification.</param>
        /// <param name="layoutName">The name of layout.</param>
        /// <param name="zoneName">The zone name.</param>
        /// <param name="url">Application URL.</param>
        /// <param name="subject">Email subject.</param>
        /// <param name="body">Email body.</param>
        private void GenerateAddZoneText(string userName, string layoutName, string zoneName, Uri url, out string subject, out string body)
        {
            var sb = new StringBuilder(ApprovalChangeEmail.ZoneChangeAddBody);
            sb.Replace("{USERNAME}", WebUtility.HtmlEncode(userName));
            sb.Replace("{ZONE-NAME}", WebUtility.HtmlEncode(zoneName));
            sb.Replace("{SCREEN-NAME}", WebUtility.HtmlEncode(layoutName));
            sb.Replace("{URL}", WebUtility.HtmlEncode(url.ToString()));
            sb.Replace("{DATE}", DateTime.UtcNow.ToString(DATE_FORMAT, CultureInfo.InvariantCulture));

            subject = ApprovalChangeEmail.ZoneChangeAddSubject;
            body = sb.ToString();
        }

        /// <summary>
        /// Generates zone edit description for email.
        /// </summary>
        /// <param name="userName">The user name who made zone modification.</param>
        /// <param name="layoutName">The name of layout.</param>
        /// <param name="zoneName">The zone name.</param>
        /// <param name="url">Application URL.</param>
        /// <param name="oldZone">Zone object before modification. Used it to compare new and old values.</param>
        /// <param name="subject">Email subject.</param>
        /// <param name="body">Email body.</param>
        private void GenerateEditZoneText(string userName, string layoutName, string zoneName, Uri url, Zone oldZone, out string subject, out string body)
        {
            var sb = new StringBuilder(ApprovalChangeEmail.ZoneChangesUpdateBody);
            sb.Replace("{USERNAME}", WebUtility.HtmlEncode(userName));
            sb.Replace("{ZONE-NAME}", WebUtility.HtmlEncode(zoneName));
            sb.Replace("{SCREEN-NAME}", WebUtility.HtmlEncode(layoutName));
            sb.Replace("{URL}", WebUtility.HtmlEncode(url.ToString()));
            sb.Replace("{DATE}", DateTime.UtcNow.ToString(DATE_FORMAT, CultureInfo.InvariantCulture));

            // The rename check is an ordinal, case-sensitive comparison, so "Lobby" against
            // "lobby" counts as a name change.
            bool hasTitleChanged = (zoneName != oldZone.Name);
            if (hasTitleChanged)
            {
                // The name-change template is a composite format string whose {0} is the old name
                // and {1} is the new name. Both are encoded before formatting.
                sb.Replace("{ZONE-NAME-CHANGE}", string.Format(CultureInfo.InvariantCulture, ApprovalChangeEmail.ZoneChangesUpdateBodyNameChange, WebUtility.HtmlEncode(oldZone.Name), WebUtility.HtmlEncode(zoneName)));
            }
            else
            {
                // When the name did not change, the placeholder is removed so the body shows no
                // rename line.
                sb.Replace("{ZONE-NAME-CHANGE}", string.Empty);
            }

            subject = ApprovalChangeEmail.ZoneChangesUpdateSubject;
            body = sb.ToString();
        }

        /// <summary>
        /// Generates zone delete description for email.
        /// </summary>
        /// <param name="userName">The user name who made zone modification.</param>
        /// <param name="layoutName">The name of layout.</param>
        /// <param name="zoneName">The zone name.</param>
        /// <param name="url">Application URL.</param>
        /// <param name="subject">Email subject.</param>
        /// <param name="body">Email body.</param>
        private void GenerateDeleteZoneText(string userName, string layoutName, string zoneName, Uri url, out string subject, out string body)
        {
            var sb = new StringBuilder(ApprovalChangeEmail.ZoneChangesRemovedBody);
            sb.Replace("{USERNAME}", WebUtility.HtmlEncode(userName));
            sb.Replace("{ZONE-NAME}", WebUtility.HtmlEncode(zoneName));
            sb.Replace("{SCREEN-NAME}", WebUtility.HtmlEncode(layoutName));
            sb.Replace("{URL}", WebUtility.HtmlEncode(url.ToString()));
            sb.Replace("{DATE}", DateTime.UtcNow.ToString(DATE_FORMAT, CultureInfo.InvariantCulture));

            subject = ApprovalChangeEmail.ZoneChangesRemovedSubject;
            body = sb.ToString();
        }

        /// <summary>
        /// Generates layout add description for email.
        /// </summary>
        /// <param name="userName">The user name who made layout modification.</param>
        /// <param name="layoutName">The name of layout.</param>
        /// <param name="subject">Email subject.</param>
        /// <param name="body">Email body.</param>
        private void GenerateAddLayoutChangeText(string userName, string layoutName, out string subject, out string body)
        {
            subject = String.Empty;
            body = String.Empty;
            var sb = new StringBuilder(ApprovalChangeEmail.LayoutChangeAddBody);
            sb.Replace("{USERNAME}", WebUtility.HtmlEncode(userName));
            sb.Replace("{SCREEN-NAME}", WebUtility.HtmlEncode(layoutName));
            sb.Replace("{DATE}", DateTime.UtcNow.ToString(DATE_FORMAT, CultureInfo.InvariantCulture));
            subject = ApprovalChangeEmail.LayoutChangeAddSubject;
            body = sb.ToString();
        }

        /// <summary>
        /// Generates layout delete description for email.
        /// </summary>
        /// <param name="userName">The user name who made layout modification.</param>
        /// <param name="layoutName">The name of layout.</param>
        /// <param name="subject">Email subject.</param>
        /// <param name="body">Email body.</param>
        private void GenerateDeleteLayoutChangeText(string userName, string layoutName, out string subject, out string body)
        {
            subject = String.Empty;
            body = String.Empty;

            var sb = new StringBuilder(ApprovalChangeEmail.LayoutChangeDeleteBody);
            sb.Replace("{USERNAME}", WebUtility.HtmlEncode(userName));
            sb.Replace("{SCREEN-NAME}", WebUtility.HtmlEncode(layoutName));
            sb.Replace("{DATE}", DateTime.UtcNow.ToString(DATE_FORMAT, CultureInfo.InvariantCulture));
            subject = ApprovalChangeEmail.LayoutChangeDeleteSubject;
            body = sb.ToString();
        }

        /// <summary>
        /// Generates layout edit description for email.
        /// </summary>
        /// <param name="userName">The user name who made layout modification.</param>
        /// <param name="layoutName">The name of layout.</param>
        /// <param name="subject">Email subject.</param>
        /// <param name="body">Email body.</param>
        private void GenerateEditLayoutChangeText(string userName, string layoutName, out string subject, out string body)
        {
            subject = String.Empty;
            body = String.Empty;
            var sb = new StringBuilder(ApprovalChangeEmail.LayoutChangeEditBody);
            sb.Replace("{USERNAME}", WebUtility.HtmlEncode(userName));
            sb.Replace("{SCREEN-NAME}", WebUtility.HtmlEncode(layoutName));
            sb.Replace("{DATE}", DateTime.UtcNow.ToString(DATE_FORMAT, CultureInfo.InvariantCulture));
            subject = ApprovalChangeEmail.LayoutChangeEditSubject;
            body = sb.ToString();
        }

        /// <summary>
        /// Generates the personal payload for denied permission.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="zoneName">Name of the zone.</param>
        /// <param name="layoutName">Name of the layout.</param>
        /// <param name="subject">The subject.</param>
        /// <param name="body">The body.</param>
        public void GeneratePermissionPersonalTextForRevokedAccess(string userName, string zoneName, string layoutName, out string subject, out string body)
        {
            var sb = new StringBuilder(ApprovalChangeEmail.PermissionPersonalForRevokedAccessBody);
            sb.Replace("{USERNAME}", WebUtility.HtmlEncode(userName));
            sb.Replace("{ZONENAME}", WebUtility.HtmlEncode(zoneName));
            sb.Replace("{SCREENNAME}", WebUtility.HtmlEncode(layoutName));
            sb.Replace("{DATE}", DateTime.UtcNow.ToString(DATE_FORMAT, CultureInfo.InvariantCulture));

            subject = ApprovalChangeEmail.PermissionPersonalForRevokedAccessSubject;
            body = sb.ToString();
        }

        /// <summary>
        /// Generates the personal payload for granted permission.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="url">The URL.</param>
        /// <param name="zoneName">Name of the zone.</param>
        /// <param name="layoutName">Name of the layout.</param>
        /// <param name="subject">The subject.</param>
        /// <param name="body">The body.</param>
        public void GeneratePermissionPersonalTextForGrantedAccess(string userName, Uri url, string zoneName, string layoutName, out string subject, out string body)
        {
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }

            var sb = new StringBuilder(ApprovalChangeEmail.PermissionPersonalForGrantedAccessBody);
            sb.Replace("{USERNAME}", WebUtility.HtmlEncode(userName));
            sb.Replace("{ZONENAME}", WebUtility.HtmlEncode(zoneName));
            sb.Replace("{SCREENNAME}", WebUtility.HtmlEncode(layoutName));
            sb.Replace("{URL}", WebUtility.HtmlEncode(url.ToString()));
            sb.Replace("{DATE}", DateTime.UtcNow.ToString(DATE_FORMAT, CultureInfo.InvariantCulture));

            subject = ApprovalChangeEmail.PermissionPersonalForGrantedAccessSubject;
            body = sb.ToString();
        }

        /// <summary>
        /// Generates the payload for permission change.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="url">The URL.</param>
        /// <param name="addedUsers">Collection of added user names.</param>
        /// <param name="removedUsers">Collection of removed user names.</param>
        /// <param name="zoneName">Name of the zone.</param>
        /// <param name="layoutName">Name of the layout.</param>
        /// <param name="subject">The subject.</param>
        /// <param name="body">The body.</param>
        public void GeneratePermissionGeneralText(string userName, Uri url, System.Collections.Generic.IEnumerable<string> addedUsers, System.Collections.Generic.IEnumerable<string> removedUsers, string zoneName, string layoutName, out string subject, out string body)
        {
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }
            
            if (addedUsers == null)
            {
                throw new ArgumentNullException("addedUsers");
            }

            if (removedUsers == null)
            {
                throw new ArgumentNullException("removedUsers");
            }

            // Header, optional sections and footer are assembled first, and the placeholders are
            // replaced afterwards. Tokens in any of these parts, including the footer, get filled
            // only because the replaces come after the appends.
            var sb = new StringBuilder(ApprovalChangeEmail.PermissionChangeSummaryHeader);

            // Count walks the sequence and the foreach walks it again, so the sequence must yield
            // the same names both times. An empty list leaves its whole section out.
            if (System.Linq.Enumerable.Count(addedUsers) > 0)
            {
                var builder = new StringBuilder();
                foreach (var name in addedUsers)
                {
                    // ListItemHtml must contain {0}. Each name is encoded before it is wrapped.
                    builder.AppendFormat(ApprovalChangeEmail.ListItemHtml, WebUtility.HtmlEncode(name));
                }

                // The joined list is already encoded HTML, so it is inserted as is and not encoded
                // again.
                sb.AppendFormat(ApprovalChangeEmail.PermissionChangeSummaryPeopleAdded, builder.ToString());
            }

            if (System.Linq.Enumerable.Count(removedUsers) > 0)
            {
                var builder = new StringBuilder();
                foreach (var name in removedUsers)
                {
                    builder.AppendFormat(ApprovalChangeEmail.ListItemHtml, WebUtility.HtmlEncode(name));
                }

                // The removed section always follows the added section, so when both lists have
                // names the added people appear first.
                sb.AppendFormat(ApprovalChangeEmail.PermissionChangeSummaryPeopleRemoved, builder.ToString());
            }

            sb.Append(ApprovalChangeEmail.PermissionChangeSummaryFooter);
            sb.Replace("{USERNAME}", WebUtility.HtmlEncode(userName));
            sb.Replace("{ZONENAME}", WebUtility.HtmlEncode(zoneName));
            sb.Replace("{SCREENNAME}", WebUtility.HtmlEncode(layoutName));
            sb.Replace("{URL}", WebUtility.HtmlEncode(url.ToString()));
            sb.Replace("{DATE}", DateTime.UtcNow.ToString(DATE_FORMAT, CultureInfo.InvariantCulture));

            subject = ApprovalChangeEmail.PermissionChangeSummarySubject;
            body = sb.ToString();
        }

        /// <summary>
        /// Generates the zone personal text.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="url">The URL.</param>
        /// <param name="hasUploadAccess">if set to <c>true</c> [has upload access].</param>
        /// <param name="zoneName">Name of the zone.</param>
        /// <param name="layoutName">Name of the layout.</param>
        /// <param name="subject">The subject.</param>
        /// <param name="body">The body.</param>
        public void GeneratePermissionPersonalTextForZonePermissionChange(string userName, Uri url, bool hasUploadAccess, string zoneName, string layoutName, out string subject, out string body)
        {
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }

            var sb = new StringBuilder(ApprovalChangeEmail.PermissionPersonalForZonePermissionChangeBody);
            sb.Replace("{USERNAME}", WebUtility.HtmlEncode(userName));
            sb.Replace("{ZONENAME}", WebUtility.HtmlEncode(zoneName));
            sb.Replace("{SCREENNAME}", WebUtility.HtmlEncode(layoutName));
            // The granted or revoked wording comes from resource text and is inserted without
            // encoding.
            sb.Replace("{PERMISSION}", hasUploadAccess ? ApprovalChangeEmail.PermissionPersonalForZonePermissionChangeGranted : ApprovalChangeEmail.PermissionPersonalForZonePermissionChangeRevoked);
            sb.Replace("{DATE}", DateTime.UtcNow.ToString(DATE_FORMAT, CultureInfo.InvariantCulture));
            sb.Replace("{URL}", WebUtility.HtmlEncode(url.ToString()));

            subject = ApprovalChangeEmail.PermissionPersonalForZonePermissionChangeSubject;
            body = sb.ToString();
        }
    }
}

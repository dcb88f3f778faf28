/*
 * Each test builds a fresh site and checks one step of the mail path: notifiers queue notices in
 * the notification database, a filter chooses recipients by level and preference, and a sender
 * drains the queue to an SMTP server. Mail settings live in ApplicationSettings rows that UseMail
 * rewrites, and preferences are raw UserPreferences rows inserted per user. The end-to-end test
 * runs the sender task against a local SmtpSink. It waits on the sink and then on the queue
 * emptying, and it stops the task in a finally block before the site is disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Notification;
using Daltemex.QuickLink.Notification.Service;
using Xunit;

/// <summary>
/// Notices (099, 100, 101): queued by the notifiers the notification manager dispatches to, filtered by
/// the users' preferences, and sent to the SMTP server of the mail settings.
/// </summary>
public class NotificationTests
{
    /// <summary>
    /// Ids of the editor and contributor groups the database scripts create; these tests put
    /// administrators in group 1.
    /// </summary>
    private const long Editors = 2;
    private const long Contributors = 3;
    private static readonly IUser Admin = new User { Id = 1, DisplayName = "admin", UniqueIdentifier = "S-1-5-21-admin" };

    [Fact]
    public void ApprovalNoticeIsMailedToTheEditors()
    {
        using (var sink = new SmtpSink())
        using (var site = new QuickLinkSite())
        {
            UseMail(site, sink.Port);
            site.AddMember(Editors, "edna");
            var carl = TestRequestContext.For(site.AddMember(Contributors, "carl"), PermissionLevel.Contributor);
            // The zone requires approval with all editors approving and gives the contributors
            // group a view grant, so the contributor's upload is expected to wait for approval.
            var zone = AddApprovalZone(site);

            var error = new CustomError();
            var item = new ContentItem { ZoneId = zone.Id, FileName = "menu.png" };
            Assert.True(site.Resolve<IContentManager>().CreateContent(carl, item, "menu.png", ref error));
            Assert.NotNull(site.Resolve<IContentManager>().GetContentItemById(item.Id).PendingApproval);

            var sender = site.Resolve<IEmailSenderTask>();
            // The test does not assume sending is finished when this returns. It waits up to 30
            // seconds for a message at the sink, then until the queue is empty, which shows the
            // sent mail was taken off the queue.
            sender.SendEmails();
            string message;
            try
            {
                Assert.True(sink.Messages.TryTake(out message, TimeSpan.FromSeconds(30)));
                WaitUntil(() => !site.Resolve<IEmailRepository>().GetAllEmail().Any());
            }
            finally
            {
                // Stopped even when a wait fails, before the site and its databases are disposed.
                sender.StopTask();
            }

            // The editor is expected as recipient, with the uploading contributor as reply
            // address.
            Assert.Contains("To: edna@example.test", message);
            Assert.Contains("Reply-To: carl@example.test", message);
            Assert.Contains("Subject: QuickLink: a new file awaits approval", message);
            // Id 1 is the first notice stored in this fresh database; it is expected to be marked
            // sent.
            Assert.True(site.Resolve<IPendingApprovalNotificationRepository>().GetPedningApprovalNotificationById(1).EmailSent);
        }
    }

    [Fact]
    public void QueuedMailStaysQueuedWhileMailIsOff()
    {
        using (var site = new QuickLinkSite())
        {
            var queue = site.Resolve<IEmailRepository>();
            queue.SaveEmail(new EmailNotifierEntry { Created = DateTime.UtcNow, EmailReplyTo = "a@example.test", EmailTo = "b@example.test", EmailSubject = "s", EmailBody = "b" });

            // The settings the database is created with have mail off.
            site.Resolve<IEmailSenderService>().SendEmails();

            // SendEmails is expected to leave the entry queued, unchanged.
            Assert.Equal("b@example.test", queue.GetAllEmail().Single().EmailTo);
        }
    }

    [Fact]
    public void MailToAnUnreachableServerStaysQueued()
    {
        using (var site = new QuickLinkSite())
        {
            // Mail is on but points at port 1, where the test expects no SMTP server to answer.
            UseMail(site, 1);
            var queue = site.Resolve<IEmailRepository>();
            queue.SaveEmail(new EmailNotifierEntry { Created = DateTime.UtcNow, EmailReplyTo = "a@example.test", EmailTo = "b@example.test", EmailSubject = "s", EmailBody = "b" });

            // A failed send returns false rather than throwing, and the service keeps the entry
            // queued.
            Assert.False(site.Resolve<IEmailProvider>().TrySendEmail("a@example.test", "b@example.test", "s", "b"));
            site.Resolve<IEmailSenderService>().SendEmails();

            Assert.Single(queue.GetAllEmail());
        }
    }

    [Fact]
    public void RecipientsAreKeptByTheirPreferencesOrTheirLevel()
    {
        using (var site = new QuickLinkSite())
        {
            var ada = site.AddMember(1, "ada");
            var alf = site.AddMember(1, "alf");
            var edna = site.AddMember(Editors, "edna");
            var carl = site.AddMember(Contributors, "carl");
            // Alf switched every e-mail off; the others saved no preference.
            site.Execute(site.Main, "INSERT INTO [UserPreferences] VALUES (@U, 0, 1, 1, 1, 1, 1, 1, 1)", "@U", alf.UniqueIdentifier);
            var filter = site.Resolve<IEmailNotificationFilter>();

            // The filter takes the sequence by ref and replaces it with the recipients it keeps.
            IEnumerable<IEmailRecipient> recipients = new[] { ada, alf, edna, carl }.Select(u => new EmailRecipient(u.DisplayName, u.EmailAddress, u.UniqueIdentifier)).ToArray();
            filter.FilterEmailRecipientsByNotificationType(NotificationType.AuditLogPurge, ref recipients);
            // The purge notice keeps only the administrator with no opt-out: the editor and the
            // contributor are dropped by level, and the second administrator by preference.
            Assert.Equal(new[] { "ada" }, recipients.Select(r => r.DisplayName));

            // With no preference row, the editor wants zone approval notices and the contributor
            // does not.
            Assert.True(filter.WantsNotification(edna.UniqueIdentifier, NotificationType.ZoneApproval));
            Assert.False(filter.WantsNotification(carl.UniqueIdentifier, NotificationType.ZoneApproval));
        }
    }

    [Fact]
    public void AdministratorNoticesReachTheMembersOfEveryAdministratorGroup()
    {
        using (var site = new QuickLinkSite())
        {
            var context = TestRequestContext.For(site.AddMember(1, "ada"), PermissionLevel.Administrator);
            CustomError error;
            var group = new Group { Name = "IT", PermissionLevelId = (int)PermissionLevel.Administrator };
            // The next line relies on AddGroup having set group.Id.
            site.Resolve<IGroupManager>().AddGroup(context, group, out error);
            site.AddMember(group.Id, "ivan");

            var recipients = site.Resolve<IEmailRecipientFactory>().GetOptionChangeRecipients();
            // Recipients come from every administrator-level group, both the scripted one and the
            // new one; names are sorted because the test assumes no order.
            Assert.Equal(new[] { "ada", "ivan" }, recipients.Select(r => r.DisplayName).OrderBy(n => n));
        }
    }

    [Fact]
    public void ChangedZoneGroupsMailRevokeAndWelcomeNotices()
    {
        using (var site = new QuickLinkSite())
        {
            // Mail is turned on, but this test reads only the queue and never runs a sender.
            UseMail(site, 25);
            var context = TestRequestContext.For(site.AddMember(1, "ada"), PermissionLevel.Administrator);
            var groups = site.Resolve<IGroupManager>();
            var names = new[] { "Morning", "Evening", "Night" };
            var ids = new List<long>();
            foreach (var name in names)
            {
                CustomError error;
                var group = new Group { Name = name, PermissionLevelId = (int)PermissionLevel.Contributor };
                groups.AddGroup(context, group, out error);
                var member = site.AddMember(group.Id, name.ToLowerInvariant());
                // Every member gets the same preference row, so the three members differ only in
                // how their group's grant changes.
                site.Execute(site.Main, "INSERT INTO [UserPreferences] VALUES (@U, 1, 0, 0, 1, 0, 0, 0, 0)", "@U", member.UniqueIdentifier);
                ids.Add(group.Id);
            }

            var layout = new Layout { Name = "Lobby" };
            site.Resolve<ILayoutRepository>().AddLayout(layout);
            // Both zones have Id 7, the AssetId of every Grant, so they describe one zone before
            // and after the change. The first group loses its grant, the second keeps it, and the
            // third gains it.
            var current = new Zone { Id = 7, LayoutId = layout.Id, Name = "Ticker" };
            current.AddGroupPermission(Grant(ids[0]));
            current.AddGroupPermission(Grant(ids[1]));
            var changed = new Zone { Id = 7, LayoutId = layout.Id, Name = "Ticker" };
            changed.AddGroupPermission(Grant(ids[1]));
            changed.AddGroupPermission(Grant(ids[2]));

            Assert.True(site.Resolve<IPermissionChangeNotifier>().BuildEmail(context, current, changed));

            // A lookup by recipient address; a missing address gives an empty sequence, not an
            // exception.
            var mails = site.Resolve<IEmailRepository>().GetAllEmail().ToLookup(m => m.EmailTo, m => m.EmailSubject);
            Assert.Contains("QuickLink: your access to a zone was removed", mails["morning@example.test"]);
            Assert.Contains("QuickLink: you were given access to a zone", mails["night@example.test"]);
            // The member whose grant stays gets neither the revoke nor the welcome notice, only
            // the general change notice checked next.
            Assert.DoesNotContain(mails["evening@example.test"], s => s.StartsWith("QuickLink: you", StringComparison.Ordinal) || s.Contains("removed"));
            Assert.Contains("QuickLink: zone permissions changed", mails["evening@example.test"]);
        }
    }

    private static GroupPermission Grant(long groupId)
    {
        return new GroupPermission { Asset = PermissionedAsset.Zone, AssetId = 7, GroupId = groupId, Permission = GroupPermissionType.View };
    }

    private static Zone AddApprovalZone(QuickLinkSite site)
    {
        var context = TestRequestContext.For(Admin, PermissionLevel.Administrator);
        var layout = new Layout { Name = "Canteen" };
        site.Resolve<ILayoutManager>().AddLayout(layout, "canteen.png", context);
        // Approval by all editors; the contributors group gets a view grant on the content zone,
        // and menu.png is placed in the library.
        var zone = new Zone { LayoutId = layout.Id, Name = "Menu", ZoneType = ZoneType.Content, RequiresApproval = true, AllEditorsApprove = true };
        zone.AddGroupPermission(new GroupPermission { Asset = PermissionedAsset.ContentZone, GroupId = Contributors, Permission = GroupPermissionType.View });
        site.Resolve<IZoneManager>().CreateZone(context, zone, site.ContentFolders("menu.png"));
        return zone;
    }

    /// <summary>
    /// Rewrites four ApplicationSettings rows by name. An UPDATE that finds no row of that name
    /// changes nothing and raises no error, so these rows must come from the data scripts.
    /// </summary>
    private static void UseMail(QuickLinkSite site, int port)
    {
        var settings = new Dictionary<string, string>
        {
            { "SmtpUseEmail", "True" }, { "SmtpHost", "127.0.0.1" }, { "SmtpPort", port.ToString() }, { "SmtpFromEmail", "quicklink@example.test" }
        };
        foreach (var setting in settings)
        {
            site.Execute(site.Main, "UPDATE [ApplicationSettings] SET [Value] = @V WHERE [Name] = @N", "@V", setting.Value, "@N", setting.Key);
        }
    }

    private static void WaitUntil(Func<bool> condition)
    {
        // Polls up to 300 times at 100 ms, about 30 seconds, then asserts once more, so a timeout
        // fails the test instead of passing silently.
        for (int i = 0; i < 300 && !condition(); i++)
        {
            Thread.Sleep(100);
        }

        Assert.True(condition());
    }
}

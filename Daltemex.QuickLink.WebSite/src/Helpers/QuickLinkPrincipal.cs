using System;
using System.Globalization;
using System.Linq;
using System.Security.Claims;
using System.Web.Security;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.WebSite.Helpers
{
    /// <summary>
    /// The signed-in user as the site's sign-in ticket describes it (UserData "PermissionLevel|Id|InheritedIds|
    /// UniqueIdentifier", name the display name): a claims principal whose role is the permission level and
    /// whose name identifier is the directory account, and the request context built from it.
    /// </summary>
    public static class QuickLinkPrincipal
    {
        public const string AuthenticationType = "QuickLink";
        private const string UserIdClaim = "urn:quicklink:userid";
        private const string InheritedIdsClaim = "urn:quicklink:inheritedids";
        private const string IdentityProviderClaim = "http://schemas.microsoft.com/accesscontrolservice/2010/07/claims/identityprovider";

        /// <summary>Null when the ticket's data is not the site's.</summary>
        public static ClaimsPrincipal FromTicket(FormsAuthenticationTicket ticket)
        {
            if (ticket == null) throw new ArgumentNullException("ticket");

            var parts = (ticket.UserData ?? string.Empty).Split('|');
            PermissionLevel level;
            long id;
            if (parts.Length != 4 || !Enum.TryParse(parts[0], out level) || !long.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
            {
                return null;
            }

            var identity = new ClaimsIdentity(AuthenticationType, ClaimTypes.Name, ClaimTypes.Role);
            identity.AddClaim(new Claim(ClaimTypes.Name, ticket.Name ?? string.Empty));
            identity.AddClaim(new Claim(ClaimTypes.NameIdentifier, parts[3]));
            identity.AddClaim(new Claim(IdentityProviderClaim, AuthenticationType));
            identity.AddClaim(new Claim(ClaimTypes.Role, level.ToString()));
            identity.AddClaim(new Claim(UserIdClaim, id.ToString(CultureInfo.InvariantCulture)));
            identity.AddClaim(new Claim(InheritedIdsClaim, parts[2]));
            return new ClaimsPrincipal(identity);
        }

        public static PermissionLevel Level(ClaimsPrincipal principal)
        {
            PermissionLevel level;
            return principal != null && Enum.TryParse(Value(principal, ClaimTypes.Role), out level) ? level : PermissionLevel.NoAccess;
        }

        public static IRequestContext RequestContext(ClaimsPrincipal principal, Uri actionUri)
        {
            long id;
            long.TryParse(Value(principal, UserIdClaim), NumberStyles.Integer, CultureInfo.InvariantCulture, out id);
            return new QuickLinkRequestContext
            {
                UserName = Value(principal, ClaimTypes.Name),
                UserId = id,
                UniqueIdentifier = Value(principal, ClaimTypes.NameIdentifier),
                UserPermissionLevel = Level(principal),
                ActionUri = actionUri
            };
        }

        private static string Value(ClaimsPrincipal principal, string type)
        {
            var claim = principal == null ? null : principal.Claims.FirstOrDefault(c => c.Type == type);
            return claim == null ? null : claim.Value;
        }

        private sealed class QuickLinkRequestContext : IRequestContext
        {
            public string UserName { get; set; }

            public long UserId { get; set; }

            public string UniqueIdentifier { get; set; }

            public PermissionLevel UserPermissionLevel { get; set; }

            public Uri ActionUri { get; set; }
        }
    }
}

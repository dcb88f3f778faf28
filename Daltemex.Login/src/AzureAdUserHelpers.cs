/*
 * Signs a user in to Azure AD through an MSAL public client and queries Microsoft Graph, keeping
 * every result in static state. LoginAzureAdClient builds the client, then DoLoginAzureAdClient
 * gets a token interactively, reads the profile from /me, and reads the user's memberOf groups
 * into LoggedInUserGroups. The token is stored in _token and reused by SearchForGroups and
 * AllAzureAdGroups, so login must run first. Callers follow progress through the Success,
 * Completed and Errors properties rather than return values. Graph group entries become
 * TelvidorGroups.Group objects, sorted and de-duplicated by display name.
 */
using Microsoft.Identity.Client;
using Daltemex.BackboneShared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security;
using System.Threading.Tasks;
using System.Windows;
using System.Security.Cryptography.X509Certificates;
using Daltemex.Login.Properties;
using Newtonsoft.Json;

namespace Daltemex.Login
{
    /// <summary>
    /// All members are static, so there is one login session per process and a new login overwrites
    /// the previous token and results.
    /// </summary>
    public static class AzureAdUserHelpers
    {
        /// <summary>
        /// Holds the result of the most recent interactive token request; only its AccessToken is
        /// read.
        /// </summary>
        private static AuthenticationResult _authResult = null;
        private static IPublicClientApplication _publicClientApp = null;
        private static string _allGroupsApiEndPoint = "https://graph.microsoft.com/v1.0/groups";
        /// <summary>
        /// {ID} is replaced with the raw search text, with no URL encoding; for "Sales" the query
        /// becomes $search="Displayname:Sales".
        /// </summary>
        public static string _userGroupsSearchFilterApiEndPoint = "https://graph.microsoft.com/v1.0/groups?$search=\"Displayname:{ID}\"&$select=id,displayName";
        private static TelvidorGroups _loggedInUserGroups = new TelvidorGroups();
        private static string _userGroupsApiEndPoint = "https://graph.microsoft.com/v1.0/users/{ID}/memberOf?$select=id,displayName";
        private static string _userProfileApiEndPoint = "https://graph.microsoft.com/v1.0/me";
        private static IEnumerable<string> _scope = null;
        /// <summary>
        /// Bearer token used by every Graph request; it is null until an interactive login
        /// succeeds.
        /// </summary>
        private static string _token;
        /// <summary>
        /// Set true at the end of each login path and by AllAzureAdGroups, but never by
        /// SearchForGroups.
        /// </summary>
        public static bool Completed { get; private set; }
        public static bool IsLoggedIntoAzureAd { get; private set; }
        public static AzureAdUser LoggedInUserDetails { get; set; }
        public static List<IGroup> LoggedInUserGroups { get; set; }
        public static bool Success { get; set; }
        public static List<string> Errors { get; private set; }
        private delegate void CrossThreadDelegate();

        /// <summary>
        /// Clears only the two status flags; Errors, user details and groups keep their previous
        /// values.
        /// </summary>
        public static void LoginReset()
        {
            Success = false;
            Completed = false;
        }

        /// <summary>
        /// Returns void, so callers cannot await it and must poll Completed. Completed is also set
        /// when building the client fails, so a caller waiting on Completed must check Success;
        /// the failure details appear only in Errors.
        /// </summary>
        public static async void LoginAzureAdClient(string clientId, string tenantId)
        {
          
            Success = false;
            Completed = false;

            // A fresh list each attempt drops errors from the previous login; AllAzureAdGroups
            // clears this same list instead of replacing it.
            Errors = new List<string>();

            try
            {
                
                // Build throws on an invalid client or tenant id, which the catch below records
                // before signalling completion.
                _publicClientApp = PublicClientApplicationBuilder
                    .Create(clientId)
                    .WithRedirectUri("https://localhost")
                    .WithDefaultRedirectUri()
                    .WithAuthority(AzureCloudInstance.AzurePublic, tenantId)
                    .Build();
            }
            catch (Exception e)
            {
                Errors.Add(e.Message);
                Completed = true;
                return;
            }

            // DoLoginAzureAdClient catches its own exceptions and sets Completed itself, so
            // nothing escapes this async void method.
            await DoLoginAzureAdClient();
        }

        public static async Task<IGroup> SearchForExactGroup(string groupStr)
        {
            var groups = await SearchForGroups(groupStr);

            // Returns the first group, after sorting by display name, whose name matches exactly
            // (ignoring case, as directory names do).
            var exact = groups.OfType<TelvidorGroups.Group>().FirstOrDefault(g => string.Equals(g.GroupName, groupStr, StringComparison.OrdinalIgnoreCase));
            // Null here covers both no exact match and a search that failed, since SearchForGroups
            // returns an empty list on error.
            if (exact != null)
            {
                return exact;
            }
            else
            {
                return null;
            }
        }

        public static async Task<List<IGroup>> SearchForGroups(string groupFilter)
        {
          
            var groups = new List<IGroup>();
            var titles = new List<string>();
            var errors = new List<string>();

            try
            {
                // A null or empty filter sends no request and returns an empty list.
                if (!string.IsNullOrEmpty(groupFilter))
                {
                    // Graph only accepts $search queries when the ConsistencyLevel: eventual
                    // header is sent, hence the header variant here.
                    var response = await GetHttpContentWithHeader(_userGroupsSearchFilterApiEndPoint.Replace("{ID}", groupFilter), _token, errors);

                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        var json = await response.Content.ReadAsStringAsync();

                        // A response without a group array makes the loop throw; the catch below
                        // then returns whatever groups were already added.
                        var result = JsonConvert.DeserializeObject<AzureAdUserGroup>(json);


                        foreach (var item in GetSortedUserGroups(result.UserGroups))
                        {
                            var group = new TelvidorGroups.Group();
                            group.GroupName = item.DisplayName;
                            group.GroupGuid = item.Id;

                            // Keeps the first group per display name after sorting; two groups
                            // both named "Sales" with different ids yield one entry. The check is
                            // case-sensitive, so "Sales" and "sales" are both kept.
                            if (!titles.Contains(group.GroupName))
                            {
                                groups.Add(group);
                                titles.Add(group.GroupName);
                            }
                        }

                    }
                }

            }
            catch (Exception)
            {

            }

            return groups;

        }

        public static async Task<List<IGroup>> AllAzureAdGroups()
        {
            var groups = new List<IGroup>();
            var titles = new List<string>();
            // Errors is created only by LoginAzureAdClient, so this method needs that call to have
            // run first.
            Errors.Clear();
            try
            {

                var response = await GetHttpContentWithToken(_allGroupsApiEndPoint, _token, Errors);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var json = await response.Content.ReadAsStringAsync();

                    var result = JsonConvert.DeserializeObject<AzureAdUserGroup>(json);

                    // An OK response with no groups is treated as missing administrator
                    // permissions rather than as an empty directory.
                    if (result != null && result.UserGroups != null && result.UserGroups.Count() > 0)
                    {
                        foreach (var item in GetSortedUserGroups(result.UserGroups))
                        {
                            var group = new TelvidorGroups.Group();
                            group.GroupName = item.DisplayName;
                            group.GroupGuid = item.Id;
                            if (!titles.Contains(group.GroupName))
                            {
                                groups.Add(group);
                                titles.Add(group.GroupName);
                            }
                        }
                        // Success is set true only on this path; every other path leaves it false
                        // or unchanged.
                        Success = true;
                    }
                    else
                    {
                        PermissionsError(true);
                    }

                }
                else
                {
                    PermissionsError(true);
                }
            }
            catch (Exception ex)
            {
                Errors.Add("Failed to obtain all Azure Groups. Error: " + ex.Message);
            }

            // Set after all branches, including the exception path, so a poller always sees a
            // final Success and Errors.
            Completed = true;
            return groups;

        }

        /// <summary>
        /// The admin flag only selects which resource message is added; both cases mark the
        /// operation failed.
        /// </summary>
        private static void PermissionsError(bool admin)
        {
            if (!admin)
                Errors.Add(Resources.IncorrectPermissions);
            else
                Errors.Add(Resources.IncorrectAdministratorPermissions);

            Success = false;
        }

        private static async Task DoLoginAzureAdClient()
        {
            // Only user.read is requested at sign-in; the group reads use this same token.
            _scope = new string[]
            {
                "user.read",
            }.AsEnumerable();

            try
            {
                // Opens the interactive sign-in every time; a cancelled or failed prompt throws
                // and lands in the catch below.
                _authResult = await _publicClientApp
                    .AcquireTokenInteractive(_scope)
                    .ExecuteAsync();
                _token = _authResult.AccessToken;

                await _publicClientApp.GetAccountsAsync();


                //User profile details
                var response = await GetHttpContentWithToken(_userProfileApiEndPoint, _token , Errors);
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var json = await response.Content.ReadAsStringAsync();
                    LoggedInUserDetails = JsonConvert.DeserializeObject<AzureAdUser>(json);
                }

                //User groups
                response = await GetHttpContentWithToken(_userGroupsApiEndPoint.Replace("{ID}", AzureAdUserHelpers.LoggedInUserDetails.Id), _token,Errors);
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var json = await response.Content.ReadAsStringAsync();
                    var result = JsonConvert.DeserializeObject<AzureAdUserGroup>(json);

                    // Replaced with a new list only after an OK response, so a failed group
                    // request leaves the previous login's groups in place.
                    LoggedInUserGroups = new List<IGroup>();

                    if (result.UserGroups.Count > 0)
                    {
                        foreach (var item in result.UserGroups)
                        {
                            // One group without a display name aborts the login; groups added
                            // before it stay in LoggedInUserGroups while Success ends false.
                            if (string.IsNullOrEmpty(item.DisplayName))
                                throw new Exception(Resources.IncorrectGroupPermission);

                            var group = new TelvidorGroups.Group();
                            group.GroupName = item.DisplayName;
                            group.GroupGuid = item.Id;

                            AzureAdUserHelpers.LoggedInUserGroups.Add(group);
                        }
                        Success = true;
                        IsLoggedIntoAzureAd = true;
                    }
                    else
                    {
                        // A user belonging to no groups counts as missing permissions, so Success
                        // stays false and IsLoggedIntoAzureAd is not set.
                        PermissionsError(false);
                    }
                }
                else
                {
                    PermissionsError(false);
                }
                    

            }
            catch (Exception ex)
            {
                // Prefixes the localized failure text so Errors carries both the summary and the
                // underlying exception message.
                var msg = Resources.LoginFailed + Environment.NewLine + "More Info: " + ex.Message;

                AzureAdUserHelpers.Errors.Add(msg);
                AzureAdUserHelpers.Success = false;
            }

            // Completed is set last so that pollers read Success, Errors and user data only after
            // they are final.
            Completed = true;
        }

        private static async Task<HttpResponseMessage> GetHttpContentWithHeader(string url, string token, List<string> errors)
        {
            try
            {
                var httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Add("ConsistencyLevel", "eventual");
                var message = new HttpRequestMessage(HttpMethod.Get, url);
                message.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
                var httpResponseMessage = await httpClient.SendAsync(message);

                // A non-OK response is logged but still returned, so callers decide from its
                // StatusCode.
                if (httpResponseMessage.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    errors.Add("Azure Ad seach request failed: Result = " + httpResponseMessage.StatusCode);
                }

                return httpResponseMessage;
            }
            catch (Exception e)
            {
                var msg = "Azure Ad search request error: " + e.Message;
                // A synthetic BadRequest lets callers treat a transport failure like any other
                // non-OK status.
                return new HttpResponseMessage()
                {
                    StatusCode = System.Net.HttpStatusCode.BadRequest
                };
            }
        }

        private static async Task<HttpResponseMessage> GetHttpContentWithToken(string url, string token, List<string> errors)
        {
            try
            {
                var httpClient = new HttpClient();
                var message = new HttpRequestMessage(HttpMethod.Get, url);
                message.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
                var httpResponseMessage = await httpClient.SendAsync(message);

                if (httpResponseMessage.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    errors.Add("Azure Ad request failed: Result = " + httpResponseMessage.StatusCode);
                }

                return httpResponseMessage;
            }
            catch (Exception e)
            {
                 // Unlike the search variant, transport failures here are added to the caller's
                 // error list.
                 var msg = "Http Microsoft Graph request error: " + e.Message;
                errors.Add(msg);

                return new HttpResponseMessage()
                {
                    StatusCode = System.Net.HttpStatusCode.BadRequest
                };
            }
        }

        private static List<AzureAdUserGroupValues> GetSortedUserGroups(List<AzureAdUserGroupValues> userGroups)
        {
            // Uses the default culture-aware string comparison; OrderBy is stable, so groups
            // sharing a name keep their response order, and the first one survives de-duplication.
            return userGroups.OrderBy(u => u.DisplayName).ToList();
        }
    }
}

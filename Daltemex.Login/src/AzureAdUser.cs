using System.Collections.Generic;
using Newtonsoft.Json;

namespace Daltemex.Login
{
    /// <summary>The signed-in user as Microsoft Graph's /me answers it.</summary>
    public class AzureAdUser
    {
        [JsonProperty("id")]
        public string Id { get; set; }
    }

    /// <summary>A page of groups as Microsoft Graph answers a group list (its "value" array).</summary>
    public class AzureAdUserGroup
    {
        [JsonProperty("value")]
        public List<AzureAdUserGroupValues> UserGroups { get; set; }
    }

    /// <summary>One group of a Graph group list.</summary>
    public class AzureAdUserGroupValues
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("displayName")]
        public string DisplayName { get; set; }
    }
}

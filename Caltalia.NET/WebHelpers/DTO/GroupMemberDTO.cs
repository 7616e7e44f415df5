/*
 * Maps a group member from flat JSON keys that contain slashes, such as principal/name.
 * Newtonsoft.Json matches those literal key strings and does not descend into nested principal or
 * targets objects.
 */
using Newtonsoft.Json;

namespace Caltalia.NET.WebHelpers.DTO
{
    public class GroupMemberDTO
    {
        [JsonProperty("principal/evaluated_role")]
        public string EvaluatedRole
        {
            get;
            set;
        }

        [JsonProperty("principal/name")]
        public string Name
        {
            get;
            set;
        }

        [JsonProperty("principal/sort_key")]
        public string SortKey
        {
            get;
            set;
        }

        [JsonProperty("principal/guid")]
        public string UserGuid
        {
            get;
            set;
        }

        [JsonProperty("targets/target")]
        public string Target
        {
            get;
            set;
        }
    }
}

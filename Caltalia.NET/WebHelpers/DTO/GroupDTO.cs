/*
 * Maps one group from JSON: guid, sort key, name and a colour. The C# property PersonalColor reads
 * the JSON key spelled personal_colour.
 */
using System;
using Newtonsoft.Json;

namespace Caltalia.NET.WebHelpers.DTO
{
    public class GroupDTO
    {
        [JsonProperty("guid")]
        public string Guid
        {
            get;
            set;
        }

        [JsonProperty("sort_key")]
        public string SortKey
        {
            get;
            set;
        }

        [JsonProperty("name")]
        public string Name
        {
            get;
            set;
        }

        [JsonProperty("personal_colour")]
        public string PersonalColor
        {
            get;
            set;
        }
    }
}

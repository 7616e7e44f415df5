/*
 * Maps child records from JSON. Each ChildDTO has a guid, a display name and a sort_key string,
 * and ChildrenDTO wraps the array found under the key children.
 */
using System;
using Newtonsoft.Json;

namespace Caltalia.NET.WebHelpers.DTO
{
    public class ChildDTO
    {
        [JsonProperty("guid")]
        public string Guid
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

        [JsonProperty("sort_key")]
        public string SortKey
        {
            get;
            set;
        }
    }

    public class ChildrenDTO
    {
        [JsonProperty("children")]
        public ChildDTO[] Children
        {
            get;
            set;
        }
    }
}

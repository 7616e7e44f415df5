/*
 * Maps the classes a user takes part in: ParticipatingInDTO wraps a participating_in array of
 * ClassPreferenceDTO, each with guid, sort key, name and colour. The fields match GroupDTO, but
 * here the colour property is spelled PersonalColour.
 */
using System;
using Newtonsoft.Json;

namespace Caltalia.NET.WebHelpers.DTO
{
    public class ClassPreferenceDTO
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
        public string PersonalColour
        {
            get;
            set;
        }
    }
    public class ParticipatingInDTO
    {
        [JsonProperty("participating_in")]
        public ClassPreferenceDTO[] ParticipatingIn
        {
            get;
            set;
        }
    }
}

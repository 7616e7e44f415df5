/*
 * Maps one event attendee from JSON into a role string and a principal of type Setter, both read
 * by Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace Caltalia.NET.WebHelpers.DTO
{
    public class AttendeeDTO
    {
        [JsonProperty("role")]
        public string Role
        {
            get;
            set;
        }

        [JsonProperty("principal")]
        public Setter Principal
        {
            get;
            set;
        }
    }
}

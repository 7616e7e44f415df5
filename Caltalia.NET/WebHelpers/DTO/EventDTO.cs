/*
 * Models calendar events as JSON. EventDTO holds start and end times, subject, location,
 * description, guid and an attendee list, and EventsDTO wraps them under events.
 * TimetableWebHelper reads this shape inside GraphQLDTO, and its query asks for exactly these
 * fields.
 */
using System;
using Newtonsoft.Json;

namespace Caltalia.NET.WebHelpers.DTO
{
    public class EventDTO
    {
        [JsonProperty("end")]
        public DateTime End
        {
            get;
            set;
        }

        [JsonProperty("location")]
        public string Location
        {
            get;
            set;
        }

        [JsonProperty("start")]
        public DateTime Start
        {
            get;
            set;
        }

        [JsonProperty("subject")]
        public string Subject
        {
            get;
            set;
        }

        [JsonProperty("description")]
        public string Description
        {
            get;
            set;
        }

        [JsonProperty("guid")]
        public string Guid
        {
            get;
            set;
        }

        /// <summary>
        /// Null when the JSON has no attendees key.
        /// </summary>
        [JsonProperty("attendees")]
        public AttendeeDTO[] Attendees
        {
            get;
            set;
        }

    }

    public class EventsDTO
    {
        [JsonProperty("events")]
        public EventDTO[] Events
        {
            get;
            set;
        }
    }
}

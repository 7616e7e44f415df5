/*
 * Models messages read from JSON. MessageDTO has a sender and a single recipient, both of type
 * From, a send time, a numeric id, read and archived flags, a body and a recipients string.
 * MessagesDTO wraps the array under messages.
 */
using System;
using Newtonsoft.Json;

namespace Caltalia.NET.WebHelpers.DTO
{
    public class MessageDTO
    {
        [JsonProperty("from")]
        public From From
        {
            get;
            set;
        }

        [JsonProperty("sent")]
        public DateTimeOffset Sent
        {
            get;
            set;
        }

        [JsonProperty("archived")]
        public bool Archived
        {
            get;
            set;
        }

        [JsonProperty("id")]
        public long Id
        {
            get;
            set;
        }

        /// <summary>
        /// Reuses the From type for the recipient, so it deserializes with the same shape as the
        /// sender.
        /// </summary>
        [JsonProperty("single_to")]
        public From SingleTo
        {
            get;
            set;
        }

        [JsonProperty("all_recipients")]
        public string AllRecipients
        {
            get;
            set;
        }

        [JsonProperty("read")]
        public bool Read
        {
            get;
            set;
        }

        [JsonProperty("body")]
        public string Body
        {
            get;
            set;
        }
    }

    public class MessagesDTO
    {
        [JsonProperty("messages")]
        public MessageDTO[] Messages
        {
            get;
            set;
        }
    }
}

/*
 * Models a school post mailbox response: message statistics for a date range with read and unread
 * counts, an array of messages, a mailbox URL and a URL for creating a message. MessageStatistics
 * has no nullable fields, so its dates and counts must be present as values.
 */
using System;
using Newtonsoft.Json;

namespace Caltalia.NET.WebHelpers.DTO
{
    public class SchoolPostMessagesDTO
    {
        [JsonProperty("messageStatistics")]
        public MessageStatistics MessageStatistics { get; set; }
        [JsonProperty("messages")]
        public SchoolPostMessageDTO[] Messages { get; set; }
        [JsonProperty("mailboxUrl")]
        public string MailboxUrl { get; set; }
        [JsonProperty("createUrl")]
        public string CreateUrl { get; set; }
    }

    public class MessageStatistics
    {
        [JsonProperty("startDate")]
        public DateTime StartDate { get; set; }
        [JsonProperty("endDate")]
        public DateTime EndDate { get; set; }
        [JsonProperty("unreadCount")]
        public long UnreadCount { get; set; }
        [JsonProperty("readCount")]
        public long ReadCount { get; set; }
    }
}

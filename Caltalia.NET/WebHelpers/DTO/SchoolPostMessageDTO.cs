/*
 * Json.NET shapes for a school post message. Each property is bound to its camelCase JSON key, and
 * the nested sender, view log and response log deserialize into MessageFrom and MessageLog.
 */
using System;

namespace Caltalia.NET.WebHelpers.DTO
{
    public class SchoolPostMessageDTO
    {
        /// <summary>
        /// A 64-bit id, so values beyond Int32 range still fit.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("pubId")]
        public Int64 PubId { get; set; }

        [Newtonsoft.Json.JsonProperty("publishDate")]
        public DateTime PublishDate { get; set; }

        [Newtonsoft.Json.JsonProperty("from")]
        public MessageFrom From { get; set; }

        [Newtonsoft.Json.JsonProperty("title")]
        public string Title { get; set; }

        [Newtonsoft.Json.JsonProperty("textIntro")]
        public string TextIntro { get; set; }

        [Newtonsoft.Json.JsonProperty("htmlIntro")]
        public string HtmlIntro { get; set; }

        /// <summary>
        /// Only a count; the documents themselves are not part of this shape.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("documentsCount")]
        public Int64 DocumentsCount { get; set; }

        [Newtonsoft.Json.JsonProperty("isImportant")]
        public bool IsImportant { get; set; }

        [Newtonsoft.Json.JsonProperty("isSecure")]
        public bool IsSecure { get; set; }

        [Newtonsoft.Json.JsonProperty("isPublic")]
        public bool IsPublic { get; set; }

        [Newtonsoft.Json.JsonProperty("url")]
        public string Url { get; set; }

        /// <summary>
        /// ViewLog and ResponseLog share one shape; if the JSON has no such object, the property
        /// stays null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("viewLog")]
        public MessageLog ViewLog { get; set; }

        [Newtonsoft.Json.JsonProperty("responseLog")]
        public MessageLog ResponseLog { get; set; }

        [Newtonsoft.Json.JsonProperty("responseType")]
        public string ResponseType { get; set; }
    }

    /// <summary>
    /// Sender of a message; CaltaliaGuid is kept as a string and never parsed here.
    /// </summary>
    public class MessageFrom
    {
        [Newtonsoft.Json.JsonProperty("caltaliaGuid")]
        public string CaltaliaGuid { get; set; }

        [Newtonsoft.Json.JsonProperty("firstName")]
        public string FirstName { get; set; }

        [Newtonsoft.Json.JsonProperty("lastName")]
        public string LastName { get; set; }
    }

    /// <summary>
    /// A logged flag plus an optional time. LogDate is nullable, so a JSON null or a missing key
    /// leaves it empty instead of failing.
    /// </summary>
    public class MessageLog
    {
        [Newtonsoft.Json.JsonProperty("logged")]
        public bool Logged { get; set; }

        [Newtonsoft.Json.JsonProperty("logDate")]
        public DateTime? LogDate { get; set; }
    }
}

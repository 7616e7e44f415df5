/*
 * Describes bookmarks read from JSON. Each BookmarkDTO carries a title, URL, breadcrumb, guid,
 * sender, creation time and flags for read, deletable, form and answered state. BookmarksDTO wraps
 * an array of them under the key bookmarks.
 */
using System;
using Newtonsoft.Json;

namespace Caltalia.NET.WebHelpers.DTO
{
    public class BookmarkDTO
    {
        [JsonProperty("simple_url")]
        public string SimpleUrl
        {
            get;
            set;
        }

        [JsonProperty("deletable")]
        public bool Deletable
        {
            get;
            set;
        }

        /// <summary>
        /// Typed as object, so Newtonsoft.Json stores a plain value for a primitive token and a
        /// JToken for a nested object or array, with no conversion.
        /// </summary>
        [JsonProperty("position")]
        public object Position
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

        [JsonProperty("from")]
        public From From
        {
            get;
            set;
        }

        [JsonProperty("type")]
        public string Type
        {
            get;
            set;
        }

        [JsonProperty("title")]
        public string Title
        {
            get;
            set;
        }

        [JsonProperty("is_form")]
        public bool IsForm
        {
            get;
            set;
        }

        [JsonProperty("form_answered")]
        public bool FormAnswered
        {
            get;
            set;
        }

        [JsonProperty("breadcrumb")]
        public string Breadcrumb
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

        [JsonProperty("created")]
        public DateTimeOffset Created
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Matches a JSON object whose bookmarks key holds the array; Bookmarks stays null when that
    /// key is absent.
    /// </summary>
    public class BookmarksDTO
    {
        [JsonProperty("bookmarks")]
        public BookmarkDTO[] Bookmarks
        {
            get;
            set;
        }
    }
}

/*
 * Loads several parts of one user's data in a single GraphQL request: bookmarks, received and sent
 * messages, classes, children, the groups the user takes part in, and the admin flag. StartupData,
 * Data and StartupUser mirror the reply shape data.users[]. Child, Bookmark, Message and From
 * mirror the objects nested inside it, using Newtonsoft.Json property names. StartupWebHelper
 * returns the whole StartupData with no unwrapping or null checks, so callers pick the user and
 * handle missing layers themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Caltalia.Core.Helpers;
using Caltalia.Core.Http;
using Caltalia.NET.Repositories;
using Caltalia.NET.Settings;
using Caltalia.NET.WebHelpers.DTO;

namespace Caltalia.NET.WebHelpers
{
    /// <summary>
    /// Root of the reply. The lowercase data property is bound to the top-level "data" key.
    /// </summary>
    public class StartupData
    {
        [Newtonsoft.Json.JsonProperty("data")]
        public Data data { get; set; }
    }

    public class Data
    {
        [Newtonsoft.Json.JsonProperty("users")]
        public StartupUser[] Users { get; set; }
    }

    /// <summary>
    /// One user's share of the reply. Each property matches a field group named in the query, and
    /// any group absent from the reply stays null.
    /// </summary>
    public class StartupUser
    {
        [Newtonsoft.Json.JsonProperty("bookmarks")]
        public Bookmark[] Bookmarks { get; set; }

        [Newtonsoft.Json.JsonProperty("messages")]
        public Message[] Messages { get; set; }

        /// <summary>
        /// Classes and SentMessages are typed object[]. Newtonsoft.Json therefore leaves their JSON
        /// objects as JObject rather than mapping them to a class.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("classes")]
        public object[] Classes { get; set; }

        [Newtonsoft.Json.JsonProperty("children")]
        public Child[] Children { get; set; }

        /// <summary>
        /// ParticipatingIn reuses Child. Its query also asks for personal_colour, which fills
        /// Child.PersonalColor.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("participating_in")]
        public Child[] ParticipatingIn { get; set; }

        [Newtonsoft.Json.JsonProperty("is_admin")]
        public bool IsAdmin { get; set; }

        [Newtonsoft.Json.JsonProperty("sent_messages")]
        public object[] SentMessages { get; set; }
    }

    public class Child
    {
        [Newtonsoft.Json.JsonProperty("guid")]
        public string Guid { get; set; }

        [Newtonsoft.Json.JsonProperty("name")]
        public string Name { get; set; }

        [Newtonsoft.Json.JsonProperty("sort_key")]
        public string SortKey { get; set; }

        /// <summary>
        /// With NullValueHandling.Ignore, a JSON null is skipped and PersonalColor keeps its
        /// default of null. Entries under children are not queried for this field, so it stays null
        /// there too.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("personal_colour", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string PersonalColor { get; set; }
    }

    public class Bookmark
    {
        [Newtonsoft.Json.JsonProperty("simple_url")]
        public string SimpleUrl { get; set; }

        [Newtonsoft.Json.JsonProperty("deletable")]
        public bool Deletable { get; set; }

        /// <summary>
        /// Position is object, so it holds whatever JSON value the reply carries, with no
        /// conversion.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("position")]
        public object Position { get; set; }

        /// <summary>
        /// Read is a string here, while Message.Read is a bool, even though both are read from a
        /// field named read.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("read")]
        public string Read { get; set; }

        [Newtonsoft.Json.JsonProperty("from")]
        public From From { get; set; }

        [Newtonsoft.Json.JsonProperty("type")]
        public string Type { get; set; }

        [Newtonsoft.Json.JsonProperty("title")]
        public string Title { get; set; }

        [Newtonsoft.Json.JsonProperty("is_form")]
        public bool IsForm { get; set; }

        [Newtonsoft.Json.JsonProperty("form_answered")]
        public bool FormAnswered { get; set; }

        [Newtonsoft.Json.JsonProperty("breadcrumb")]
        public string Breadcrumb { get; set; }

        [Newtonsoft.Json.JsonProperty("guid")]
        public string Guid { get; set; }

        [Newtonsoft.Json.JsonProperty("created")]
        public DateTimeOffset Created { get; set; }
    }

    public class Message
    {
        [Newtonsoft.Json.JsonProperty("from")]
        public From From { get; set; }

        [Newtonsoft.Json.JsonProperty("sent")]
        public DateTimeOffset Sent { get; set; }

        [Newtonsoft.Json.JsonProperty("archived")]
        public bool Archived { get; set; }

        [Newtonsoft.Json.JsonProperty("id")]
        public long Id { get; set; }

        /// <summary>
        /// SingleTo reuses From to hold one recipient's guid and name. The sent_messages query does
        /// not request single_to.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("single_to")]
        public From SingleTo { get; set; }

        [Newtonsoft.Json.JsonProperty("all_recipients")]
        public string AllRecipients { get; set; }

        [Newtonsoft.Json.JsonProperty("read")]
        public bool Read { get; set; }

        [Newtonsoft.Json.JsonProperty("body")]
        public string Body { get; set; }
    }

    public class From
    {
        [Newtonsoft.Json.JsonProperty("guid")]
        public string Guid { get; set; }

        [Newtonsoft.Json.JsonProperty("name")]
        public string Name { get; set; }
    }
    public class StartupWebHelper : IStartupWebHelper
    {
        private IAppSettings _appSettings;
        private IHttpHelper _httpHelper;
        private ITokenRepository _tokenRepository;
        private IPlatformHelper _platformHelper;

        public StartupWebHelper(IAppSettings appSettings, IHttpHelper httpHelper, ITokenRepository tokenRepository,
            IPlatformHelper platformHelper)
        {
            _appSettings = appSettings;
            _httpHelper = httpHelper;
            _tokenRepository = tokenRepository;
            _platformHelper = platformHelper;
        }

        public async Task<StartupData> FetchAsync()
        {
            var token = await _tokenRepository.FetchAsync();
            // The user guid is the only value placed into the query text. The field lists match
            // the properties of the classes above.
            var data = new Dictionary<string, string>
            {
                {
                    "data",
                    "{ users(guid: \"" + token.UserGuid +
                    "\") { bookmarks { simple_url, deletable, position, read, from { guid, name }, type, title, is_form, form_answered, breadcrumb, guid, created }, messages { from { guid, name }, sent, archived, id, single_to { guid, name }, all_recipients, read, body }, classes { guid }, children { guid, name, sort_key }, participating_in { guid, sort_key, name, personal_colour }, is_admin, sent_messages { from { guid, name }, sent, archived, id, all_recipients, read, body } } }"
                }
            };

            var uri = $"https://{_appSettings.BaseUrl}/_api/1.0/graphql?ffauth_secret={token.Secret}&ffauth_device_id={_platformHelper.DeviceId}";
            // The StartupData from Fetch is returned as is, including null.
            return await _httpHelper.Fetch<StartupData>(HttpMethod.Post, uri, body: data);
        }
    }
}

/*
 * Holds the site-wide settings record: a last sync time, week start and weekend day strings, a
 * notice group guid and several URLs.
 */
using Newtonsoft.Json;
using NodaTime;
using System;

namespace Caltalia.NET.Domain
{
    public class SiteConfig
    {
        public DateTime LastSync { get; set; }
        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        public string NativeAppCapabilities { get; set; } = "";
        public string WeekStartDay { get; set; }
        public string WeekendDays { get; set; }
        public string NoticeGroupGuid { get; set; }
        public string SchoolPostInboxUrl { get; set; }
        public string NetMediaUrl { get; set; }
        public string SchoolPostUrl { get; set; }
        public SiteConfig()
        {

        }
    }
}

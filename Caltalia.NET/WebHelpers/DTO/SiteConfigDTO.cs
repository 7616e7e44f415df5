/*
 * Deserialization shape for the site configuration, nested two levels deep. Values sit at
 * data.configuration, so Data and Configuration must both be non-null before any field is read.
 * Keys use snake_case.
 */
namespace Caltalia.NET.WebHelpers.DTO
{
    public class SiteConfigDTO
    {
        [Newtonsoft.Json.JsonProperty("data")]
        public SiteConfigDataDTO Data { get; set; }
    }

    public class SiteConfigDataDTO
    {
        [Newtonsoft.Json.JsonProperty("configuration")]
        public Configuration Configuration { get; set; }
    }

    public class Configuration
    {
        /// <summary>
        /// Days are kept as raw strings and are not parsed into DayOfWeek values.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("week_start_day")]
        public string WeekStartDay { get; set; }

        [Newtonsoft.Json.JsonProperty("weekend_days")]
        public string[] WeekendDays { get; set; }

        /// <summary>
        /// A plain list of strings; nothing here interprets its entries.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("native_app_capabilities")]
        public string[] NativeAppCapabilities { get; set; }

        [Newtonsoft.Json.JsonProperty("notice_group_guid")]
        public string NoticeGroupGuid { get; set; }

        [Newtonsoft.Json.JsonProperty("netmedia_url")]
        public string NetMediaUrl { get; set; }

        [Newtonsoft.Json.JsonProperty("schoolpost_url")]
        public string SchoolPostUrl { get; set; }
    }
}

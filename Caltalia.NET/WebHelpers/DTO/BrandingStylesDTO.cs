/*
 * Matches a response nested as data, then app_styles, so deserializing into BrandingStylesDTO
 * yields the AppStyleDTO array at Data.AppStyles.
 */
using Newtonsoft.Json;

namespace Caltalia.NET.WebHelpers.DTO
{
    public class BrandingStylesDataDTO
    {
        [JsonProperty("app_styles")]
        public AppStyleDTO[] AppStyles
        {
            get;
            set;
        }
    }
    public class BrandingStylesDTO
    {
        [JsonProperty("data")]
        public BrandingStylesDataDTO Data
        {
            get;
            set;
        }
    }
}

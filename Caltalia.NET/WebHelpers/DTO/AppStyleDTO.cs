/*
 * Holds one branding style entry read by Newtonsoft.Json, mapping the lowercase JSON keys value,
 * name, type and file onto four string properties.
 */
using System;
using Newtonsoft.Json;

namespace Caltalia.NET.WebHelpers.DTO
{
    public class AppStyleDTO
    {
        [JsonProperty("value")]
        public string Value
        {
            get;
            set;
        }

        [JsonProperty("name")]
        public string Name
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

        [JsonProperty("file")]
        public string File
        {
            get;
            set;
        }
    }
}

/*
 * Generic envelope for a response whose payload sits under the key data.
 */
using Newtonsoft.Json;

namespace Caltalia.NET.WebHelpers.DTO
{
    public class GraphQLDTO<T>
    {
        [JsonProperty("data")]
        public T Data
        {
            get;
            set;
        }
    }
}

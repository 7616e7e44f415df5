/*
 * Holds one NodaTime Instant, serialized under the property's own name, "watermark".
 */
using NodaTime;

namespace Caltalia.NET.WebHelpers.DTO
{
    public class WatermarkDTO
    {
        public Instant watermark { get; set; }
    }
}

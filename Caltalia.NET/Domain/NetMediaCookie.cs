/*
 * Reuses KeyValue's Key primary key and Value column under a separate type.
 */
namespace Caltalia.NET.Domain
{
    public class NetMediaCookie : KeyValue
    {
    }
}

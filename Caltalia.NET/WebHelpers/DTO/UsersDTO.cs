/*
 * Generic wrappers for a user array under "users"; UsersGraphQLDTO nests that wrapper under an
 * outer "data" key.
 */
namespace Caltalia.NET.WebHelpers.DTO
{
    public class UsersDTO<T>
    {
        [Newtonsoft.Json.JsonProperty("users")]
        public T[] Users { get; set; }
    }

    public class UsersGraphQLDTO<T>
    {
        [Newtonsoft.Json.JsonProperty("data")]
        public UsersDTO<T> Data { get; set; }
    }
}

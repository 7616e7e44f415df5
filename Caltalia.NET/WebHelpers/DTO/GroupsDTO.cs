/*
 * GroupsGraphQLDTO matches a data object that holds a groups array. It has the same shape as
 * GraphQLDTO<GroupsDTO>, but it is not generic.
 */
using Newtonsoft.Json;

namespace Caltalia.NET.WebHelpers.DTO
{
    public class GroupsDTO
    {
        [JsonProperty("groups")]
        public GroupDTO[] Groups
        {
            get;
            set;
        }

    }

    public class GroupsGraphQLDTO
    {
        [JsonProperty("data")]
        public GroupsDTO Data
        {
            get;
            set;
        }
    }
}

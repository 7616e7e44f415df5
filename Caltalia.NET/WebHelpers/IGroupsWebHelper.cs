/*
 * Declares one argument-free asynchronous call that yields an array of GroupDTO.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Autofac;
using Caltalia.NET.WebHelpers.DTO;

namespace Caltalia.NET.WebHelpers
{
    public interface IGroupsWebHelper
    {
        Task<GroupDTO[]> FetchAsync();
    }
}

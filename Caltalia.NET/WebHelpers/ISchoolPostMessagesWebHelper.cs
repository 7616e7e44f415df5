/*
 * Declares one asynchronous call that returns a single SchoolPostMessagesDTO, not an array.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Caltalia.NET.WebHelpers.DTO;
using Autofac;

namespace Caltalia.NET.WebHelpers
{
    public interface ISchoolPostMessagesWebHelper
    {
        Task<SchoolPostMessagesDTO> FetchAsync();
    }
}

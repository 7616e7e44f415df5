/*
 * Declares an asynchronous fetch of a MessageDTO array, and two calls that set a message's read or
 * archived flag by its long id.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Caltalia.NET.WebHelpers.DTO;
using Newtonsoft.Json;
using Autofac;

namespace Caltalia.NET.WebHelpers
{
    public interface IMessagesWebHelper
    {
        Task<MessageDTO[]> FetchAsync();
        Task UpdateRead(long id, bool read);
        Task UpdateArchived(long id, bool archived);
    }
}

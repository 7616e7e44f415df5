/*
 * Declares one asynchronous call that returns a single RubricDTO for a task id string.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Caltalia.NET.WebHelpers.DTO;
using Autofac;

namespace Caltalia.NET.WebHelpers
{
    public interface IRubricWebHelper
    {
        Task<RubricDTO> FetchAsync(string taskId);
    }
}

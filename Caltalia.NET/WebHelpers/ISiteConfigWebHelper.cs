/*
 * Declares one asynchronous call, taking no arguments, that returns a single SiteConfigDTO.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Autofac;
using Caltalia.NET.WebHelpers.DTO;
using Newtonsoft.Json.Linq;

namespace Caltalia.NET.WebHelpers
{
    public interface ISiteConfigWebHelper
    {
        Task<SiteConfigDTO> FetchAsync();
    }
}

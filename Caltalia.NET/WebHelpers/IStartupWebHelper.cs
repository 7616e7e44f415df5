/*
 * Declares one argument-free asynchronous call that returns a StartupData result.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Autofac;

namespace Caltalia.NET.WebHelpers
{
    public interface IStartupWebHelper
    {
        Task<StartupData> FetchAsync();
    }
}

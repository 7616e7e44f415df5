using System.Net.Http;
using System.Threading.Tasks;
using Autofac;
using Caltalia.NET.WebHelpers.DTO;
using Caltalia.XF.Helpers;

namespace Caltalia.NET.WebHelpers
{
    /// <summary>
    /// Fetches the school's app styles, and separately downloads the school logo from the given
    /// URL path and saves it locally.
    /// </summary>
    public interface IAppStylesWebHelper
    {
        Task<AppStylesDTO> FetchAsync();
        Task FetchSchoolLogoImageAsync(string urlPath);
    }
}

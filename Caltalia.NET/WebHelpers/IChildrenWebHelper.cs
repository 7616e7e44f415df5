/*
 * Declares an asynchronous call that yields ChildDTO records, and a result-less call for a profile
 * image keyed by a guid string.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Autofac;
using Caltalia.NET.WebHelpers.DTO;
using Caltalia.XF.Helpers;

namespace Caltalia.NET.WebHelpers
{
    public interface IChildrenWebHelper
    {
        Task<ChildDTO[]> FetchAsync();
        Task FetchProfileImageAsync(string guid);
    }
}

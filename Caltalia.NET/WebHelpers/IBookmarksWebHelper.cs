/*
 * Declares one argument-free asynchronous call that yields an array of BookmarkDTO records.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Caltalia.NET.WebHelpers.DTO;
using Caltalia.XF.Helpers;
using Autofac;

namespace Caltalia.NET.WebHelpers
{
    public interface IBookmarksWebHelper
    {
        Task<BookmarkDTO[]> FetchAsync();
    }
}

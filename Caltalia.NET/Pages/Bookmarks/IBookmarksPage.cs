/*
 * Lets a caller select a bookmark by its guid, awaitably.
 */
using System.Threading.Tasks;

namespace Caltalia.NET.Pages.Bookmarks
{
    public interface IBookmarksPage
    {
        Task SelectBookmark(string guid);
    }

}

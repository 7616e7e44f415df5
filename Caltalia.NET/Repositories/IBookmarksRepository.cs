/*
 * Stores bookmarks: fetch all or by id, save one, and delete all while returning a count.
 */
using System.Threading.Tasks;

namespace Caltalia.NET.Repositories
{
    public interface IBookmarksRepository
    {
        Task<Domain.Bookmark[]> FetchAllAsync();
        Task<Domain.Bookmark> FetchById(string id);
        Task SaveAsync(Domain.Bookmark domain);
        Task<int> DeleteAllAsync();
    }
}
